/*
 * Serves as a central lookup for board tile, item, skill, reward, stage, mission and character
 * sprites and textures. Most sprites are assigned in the Unity inspector as public fields.
 * SetSprites copies them once into keyed dictionaries: board tiles by clear-condition key, items
 * by enum, skills and missions by name, and stage icons by names read from the stage map data. The
 * getters read those dictionaries and usually fall back to a default sprite or null on a miss.
 * Character prefabs and sprites are loaded by path instead, and a fixed default character is used
 * when a load returns null or an id is unknown.
 */
using BPProtocol;
using ProtoBufClientData;
using PelbeLor.Library;
using System;
using System.Collections.Generic;
using UnityEngine;
using CharacterType = TileColorInfo;

/// <summary>
/// Subclasses TMonoSingleton&lt;SpriteManager&gt;; its Initialize and Destroy overrides below do no
/// work, so all setup happens in SetSprites and ResetNpcProfileTexture.
/// </summary>
public class SpriteManager : TMonoSingleton<SpriteManager>
{
    /// <summary>
    /// Loads join a folder and a name with '/', so CharacterPrefabFolder and DefaultCharacter give
    /// "CharacterData/Prefabs/Kitty". DefaultCharacter is the fallback file name in both folders.
    /// </summary>
    const string CharacterPrefabFolder = "CharacterData/Prefabs";
    const string CharacterSpriteFolder = "CharacterData/Sprites";
    const string DefaultCharacter = "Kitty";

    public Sprite EditorTileNone;

    //=========================================
    // 유저
    //=========================================
    public Sprite DefaultUserSprite;
    /// <summary>
    /// Fallback texture returned by both NPC profile getters when no entry is found.
    /// </summary>
    public Texture2D DefaultUserTexture;


    //=========================================
    // 재화
    //=========================================
    public Sprite RewardGold;
    public Sprite RewardCash;
    public Sprite Life;
    /// <summary>
    /// The large variants are chosen by the needLargeIcon flag of GetRewardSprite and GetCurrency.
    /// </summary>
    public Sprite RewardGoldLarge;
    public Sprite RewardCashLarge;


    //=========================================
    // 아이템/보드타일 등 EditorTiles 에서 할당 필요
    //=========================================

    public Sprite NormalLightObject;
    public Sprite SpecialBomb;
    public Sprite MultilayeredHeavyObject;
    public Sprite MultilayeredHeavyObjectTuxedoSam;
    public Sprite MultilayeredHeavyObjectKeroppi;
    public Sprite MultilayeredHeavyObjectXO;
    public Sprite MultilayeredHeavyObjectKitty;
    public Sprite MultilayeredHeavyObjectRandom;
    public Sprite MultilayeredHeavyObjectMyMelody;
    public Sprite MultilayeredHeavyObjectPurin;
    public Sprite UpperlayerWrap;
    public Sprite SpecialOrbRandom;
    public Sprite MergeObjectResult;
    public Sprite Ice;
    public Sprite Fence;
    public Sprite MagicBoxNormal;
    public Sprite MagicBoxRandom;
    public Sprite MagicBoxMyMelody;
    public Sprite MagicBoxKeroppi;
    public Sprite MagicBoxTuxedoSam;
    public Sprite MagicBoxXO;
    public Sprite MagicBoxPurin;
    public Sprite MagicBoxKitty;
    public Sprite SpecialMissile;
    public Sprite DurableLightObject;
    public Sprite CharacterTuxedoSam;
    public Sprite CharacterKeroppi;
    public Sprite CharacterXO;
    public Sprite CharacterKitty;
    public Sprite CharacterMyMelody;
    public Sprite CharacterPurin;
    public Sprite DropObject;
    public Sprite DropObject1;
    public Sprite DropObject2;
    public Sprite DropObject3;
    public Sprite DropObject4;
    public Sprite DropObject5;
    public Sprite DropObject6;
    public Sprite ColorLightObjectRandom;
    public Sprite ColorLightObjectMyMelody;
    public Sprite ColorLightObjectKeroppi;
    public Sprite ColorLightObjectTuxedoSam;
    public Sprite ColorLightObjectXO;
    public Sprite ColorLightObjectPurin;
    public Sprite ColorLightObjectKitty;
    public Sprite MultilayeredLightObject;
    public Sprite ObjectMakerTarget;
    /// <summary>
    /// Follows the order of the non-zero IngameItemType values. SetSprites gives element 0 to the
    /// first non-zero value and element 1 to the next, and stops after 11 entries, so the array
    /// order must match the enum order.
    /// </summary>
    public Sprite[] ItemSprites;
    public Sprite ColorChangerRandom;
    public Sprite ColorChangerMyMelody;
    public Sprite ColorChangerKeroppi;
    public Sprite ColorChangerTuxedoSam;
    public Sprite ColorChangerXO;
    public Sprite ColorChangerPurin;
    public Sprite ColorChangerKitty;
    public Sprite TimebombMyMelody;
    public Sprite TimebombKeroppi;
    public Sprite TimebombTuxedoSam;
    public Sprite TimebombXO;
    public Sprite TimebombPurin;
    public Sprite TimebombKitty;
    public Sprite TimebombRandom;
    public Sprite BigMultilayeredObject;
    public Sprite BigMultilayeredObjectRandom;

    //====================
    // 스킬 아이콘
    public Sprite NoSkillIcon;
    public Sprite AddMoveSkillIcon;
    public Sprite RandomSpecialSkillIcon;
    public Sprite MissileSkillIcon;
    public Sprite BombSkillIcon;
    public Sprite StarSkillIcon;
    public Sprite RemoveNormalSkillIcon;
    public Sprite RemoveObstacleSkillIcon;

    // 언더레이어
    public Sprite UnderlayerBoard;
    public Sprite UnderlayerObject;
    public Sprite NormalLocationChanger;
    public Sprite ColorLocationChangerRandom;
    public Sprite ColorLocationChangerMyMelody;
    public Sprite ColorLocationChangerKeroppi;
    public Sprite ColorLocationChangerTuxedoSam;
    public Sprite ColorLocationChangerXO;
    public Sprite ColorLocationChangerPurin;
    public Sprite ColorLocationChangerKitty;
    public Sprite SinglelayeredHeavyObject;
    public Sprite SinglelayeredHeavyObjectRandom;
    public Sprite SinglelayeredHeavyObjectMyMelody;
    public Sprite SinglelayeredHeavyObjectKeroppi;
    public Sprite SinglelayeredHeavyObjectTuxedoSam;
    public Sprite SinglelayeredHeavyObjectXO;
    public Sprite SinglelayeredHeavyObjectPurin;
    public Sprite SinglelayeredHeavyObjectKitty;

    /// <summary>
    /// Searched by sprite name when SetSprites fills StageIconSpriteDictionary. A name used by the
    /// stage map data but missing here is stored with a null sprite.
    /// </summary>
    public List<Sprite> StageIconList;
    public Dictionary<string, Sprite> StageIconSpriteDictionary = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by ClearCondition.GetKey(tile type, variant). In SetSprites, variant 0 marks the plain
    /// sprite, 1 the Random sprite, and a CharacterType value a colored one. BoardTileType and
    /// BigServerCommon.eBoardTileType values are both cast to int and share this one key space.
    /// </summary>
    public Dictionary<int, Sprite> ClearTileDictionary = new Dictionary<int, Sprite>();

    // 맵
    public Dictionary<int, Sprite> StageMapBgDictinary = new Dictionary<int, Sprite>();

    // 등급 아이콘 스프라이트
    public Sprite[] GradeIconSprites;

    // 스킬 인터페이스
    public Dictionary<string, Sprite> SkillSpriteDictionary = new Dictionary<string, Sprite>();
    /// <summary>
    /// Registered in SkillSpriteDictionary under its own field name and read back through that key
    /// by GetSkillBGSprite, like the five backgrounds after it.
    /// </summary>
    public Sprite NoSkillBGSmall;
    public Sprite ManualSkillBGSmall;
    public Sprite PassiveSkillBGSmall;
    public Sprite NoSkillBGLarge;
    public Sprite ManualSkillBGLarge;
    public Sprite PassiveSkillBGLarge;

    // 플랫폼 이미지
    public Sprite GameCenterIcon;
    public Sprite GooglePlayIcon;

    /// <summary>
    /// The daily reward sprites are read only by GetRouletteRewardSprite.
    /// </summary>
    public Sprite DailyRewardItemApple;
    public Sprite DailyRewardItemDiamond;
    public Sprite DailyRewardItemGold;
    public Sprite DailyRewardItemSpinNormal;
    public Sprite DailyRewardItemSpinPremium;

    /// <summary>
    /// Shown for kFreezeTime rewards in GetRouletteRewardSprite.
    /// </summary>
    public Sprite RewardUnlimitedLife;

    // NPC Profile
    public Texture2D[] NPCTextures;
    /// <summary>
    /// Filled only by ResetNpcProfileTexture, keyed by localized character names; it stays empty
    /// until that method runs.
    /// </summary>
    public Dictionary<string, Texture2D> NPCProfileTextureDictionary = new Dictionary<string, Texture2D>();

    public Sprite ShopHighlightHot;
    public Sprite ShopHighlightBest;
    public Sprite ShopHighlightEvent;
    public Sprite ShopHighlightBeltHot;
    public Sprite ShopHighlightBeltBest;
    public Sprite ShopHighlightBeltEvent;

    public Sprite GachaNormalButtonBG;
    public Sprite GachaPremiumButtonBG;
    public Sprite GachaNormalCoupon;
    public Sprite GachaPremiumCoupon;

    public Sprite[] MissionSprites;
    /// <summary>
    /// Keyed by each sprite's asset name. Two MissionSprites with the same name make Dictionary.Add
    /// throw inside SetSprites.
    /// </summary>
    public Dictionary<string, Sprite> MissionSpriteDict = new Dictionary<string, Sprite>();

    /// <summary>
    /// Filled from ItemSprites in SetSprites. It is read by GetItemSprite and by the inventory case
    /// of both reward getters.
    /// </summary>
    Dictionary<IngameItemType, Sprite> m_inGameItemSpriteDict = new Dictionary<IngameItemType, Sprite>();

    /// <summary>
    /// Guards SetSprites so that its Add calls, which throw on a repeated key, run only once per
    /// instance.
    /// </summary>
    bool m_isSetSprites = false;

    /// <summary>
    /// Returned by GetSkillTargetSprite for character types 7 and 8; CinnamorollSkillTargetSprite
    /// below serves type 9.
    /// </summary>
    public Sprite GudetamaSkillTargetSprite;
    public Sprite UnderlayerHoney;
    public Sprite CinnamorollSkillTargetSprite;



    /// <summary>
    /// Does no work, so every lookup dictionary stays empty until SetSprites is called.
    /// </summary>
    public override void Initialize()
    {
        // nothing...
    }


    /// <summary>
    /// Copies the inspector sprites into the keyed dictionaries. It must run before any getter that
    /// reads a dictionary through its indexer (GetSkillTargetSprite, GetSkillBGSprite), or those
    /// throw KeyNotFoundException. Stage icons are only collected if LogicDataManager already
    /// exists when it runs.
    /// </summary>
    public void SetSprites()
    {
        if (m_isSetSprites) {
            return;
        }

        // The flag is raised before the first Add, so any later call returns immediately
        // regardless of how the first call ended.
        m_isSetSprites = true;

        // 보드타일
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.MyMelody), CharacterMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.Keroppi), CharacterKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.TuxedoSam), CharacterTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.XO), CharacterXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.Purin), CharacterPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.Kitty), CharacterKitty);

        // Special Tile
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.BombTile, 0), SpecialBomb);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.RocketTile, 0), SpecialMissile);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.OrbTile, 0), SpecialOrbRandom);

        // Normal
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.NormalLightObject, 0), NormalLightObject);

        // Heavy
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, 0), MultilayeredHeavyObject);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, (int)CharacterType.MyMelody), MultilayeredHeavyObjectMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, (int)CharacterType.Keroppi), MultilayeredHeavyObjectKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, (int)CharacterType.TuxedoSam), MultilayeredHeavyObjectTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, (int)CharacterType.XO), MultilayeredHeavyObjectXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, (int)CharacterType.Purin), MultilayeredHeavyObjectPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, (int)CharacterType.Kitty), MultilayeredHeavyObjectKitty);
        // Heavy objects have all three kinds of key: plain variant 0, the six color variants and
        // Random variant 1.
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredHeavyObject, 1), MultilayeredHeavyObjectRandom);

        // Drop
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.DropObject, (int)CharacterType.MyMelody), DropObject1);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.DropObject, (int)CharacterType.Keroppi), DropObject2);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.DropObject, (int)CharacterType.TuxedoSam), DropObject3);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.DropObject, (int)CharacterType.XO), DropObject4);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.DropObject, (int)CharacterType.Purin), DropObject5);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.DropObject, (int)CharacterType.Kitty), DropObject6);

        // Obstacle
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Ice, 0), Ice);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.IronHeavyObject, 0), DurableLightObject);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, 0), MagicBoxNormal);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, 1), MagicBoxRandom);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, (int)CharacterType.MyMelody), MagicBoxMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, (int)CharacterType.Keroppi), MagicBoxKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, (int)CharacterType.TuxedoSam), MagicBoxTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, (int)CharacterType.XO), MagicBoxXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, (int)CharacterType.Purin), MagicBoxPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MagicalLightObject, (int)CharacterType.Kitty), MagicBoxKitty);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MergeObject, 0), MergeObjectResult);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.UpperlayerWrap, 0), UpperlayerWrap);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Fence, 0), Fence);

        // Color
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Color, 1), ColorLightObjectRandom);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Color, (int)CharacterType.MyMelody), ColorLightObjectMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Color, (int)CharacterType.Keroppi), ColorLightObjectKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Color, (int)CharacterType.TuxedoSam), ColorLightObjectTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Color, (int)CharacterType.Purin), ColorLightObjectPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Color, (int)CharacterType.XO), ColorLightObjectXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.Color, (int)CharacterType.Kitty), ColorLightObjectKitty);

        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.MultilayeredLightObject, 0), MultilayeredLightObject);

        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ObjectMaker, 0), ObjectMakerTarget);

        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorChangingTile, 1), ColorChangerRandom);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorChangingTile, (int)CharacterType.MyMelody), ColorChangerMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorChangingTile, (int)CharacterType.Keroppi), ColorChangerKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorChangingTile, (int)CharacterType.TuxedoSam), ColorChangerTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorChangingTile, (int)CharacterType.XO), ColorChangerXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorChangingTile, (int)CharacterType.Purin), ColorChangerPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorChangingTile, (int)CharacterType.Kitty), ColorChangerKitty);

        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.TimebombTile, 1), TimebombRandom);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.TimebombTile, (int)CharacterType.MyMelody), TimebombMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.TimebombTile, (int)CharacterType.Keroppi), TimebombKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.TimebombTile, (int)CharacterType.TuxedoSam), TimebombTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.TimebombTile, (int)CharacterType.XO), TimebombXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.TimebombTile, (int)CharacterType.Purin), TimebombPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.TimebombTile, (int)CharacterType.Kitty), TimebombKitty);

        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.BigMultilayeredObject, 0), BigMultilayeredObject);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.BigMultilayeredObject, 1), BigMultilayeredObjectRandom);

        // 언더레이어
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UBoardBackground, 0), UnderlayerBoard);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedObjectBackground, 0), UnderlayerObject);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.NormalLocationChanger, 0), NormalLocationChanger);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorLocationChanger, 1), ColorLocationChangerRandom);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorLocationChanger, (int)CharacterType.MyMelody), ColorLocationChangerMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorLocationChanger, (int)CharacterType.Keroppi), ColorLocationChangerKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorLocationChanger, (int)CharacterType.TuxedoSam), ColorLocationChangerTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorLocationChanger, (int)CharacterType.XO), ColorLocationChangerXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorLocationChanger, (int)CharacterType.Purin), ColorLocationChangerPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BoardTileType.ColorLocationChanger, (int)CharacterType.Kitty), ColorLocationChangerKitty);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, 0), SinglelayeredHeavyObject);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, 1), SinglelayeredHeavyObjectRandom);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, (int)CharacterType.MyMelody), SinglelayeredHeavyObjectMyMelody);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, (int)CharacterType.Keroppi), SinglelayeredHeavyObjectKeroppi);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, (int)CharacterType.TuxedoSam), SinglelayeredHeavyObjectTuxedoSam);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, (int)CharacterType.XO), SinglelayeredHeavyObjectXO);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, (int)CharacterType.Purin), SinglelayeredHeavyObjectPurin);
        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.UStackedHeavyObject, (int)CharacterType.Kitty), SinglelayeredHeavyObjectKitty);

        ClearTileDictionary.Add(ClearCondition.GetKey((int)BigServerCommon.eBoardTileType.DropSwitch, 0), UnderlayerHoney);

        // ii counts both the sprites consumed and the entries added. Enum.GetValues yields the
        // values sorted, value 0 is skipped without using a slot, and the loop stops when
        // ItemSprites or 11 entries run out. Example: with values 0, 1, 2, … and four sprites,
        // value 1 gets ItemSprites[0], value 4 gets ItemSprites[3], and higher values get no
        // entry.
        int ii = 0;
        foreach (IngameItemType itemType in System.Enum.GetValues(typeof(IngameItemType))) {
            if (ii >= ItemSprites.Length) {
                break;
            }
            if((int)itemType == 0)
            {
                continue;
            }
            // Caps the map at 11 entries even when ItemSprites is longer.
            if (ii >= 11) {
                break;
            }
            m_inGameItemSpriteDict.Add(itemType, ItemSprites[ii++]);
        }

        // These keys are the names GetSkillSprite receives; any other name there falls back to
        // NoSkillIcon.
        SkillSpriteDictionary.Add("NoSkill", NoSkillIcon);
        SkillSpriteDictionary.Add("AddMove", AddMoveSkillIcon);
        SkillSpriteDictionary.Add("RandomSpecial", RandomSpecialSkillIcon);
        SkillSpriteDictionary.Add("Missile", MissileSkillIcon);
        SkillSpriteDictionary.Add("Bomb", BombSkillIcon);
        SkillSpriteDictionary.Add("Star", StarSkillIcon);
        SkillSpriteDictionary.Add("RemoveRandomNormal", RemoveNormalSkillIcon);
        SkillSpriteDictionary.Add("RemoveRandomObstacle", RemoveObstacleSkillIcon);

        // GetSkillBGSprite reads these six keys through the indexer, so they must stay spelled
        // exactly as here.
        SkillSpriteDictionary.Add("NoSkillBGSmall", NoSkillBGSmall);
        SkillSpriteDictionary.Add("ManualSkillBGSmall", ManualSkillBGSmall);
        SkillSpriteDictionary.Add("PassiveSkillBGSmall", PassiveSkillBGSmall);
        SkillSpriteDictionary.Add("NoSkillBGLarge", NoSkillBGLarge);
        SkillSpriteDictionary.Add("ManualSkillBGLarge", ManualSkillBGLarge);
        SkillSpriteDictionary.Add("PassiveSkillBGLarge", PassiveSkillBGLarge);

        // Without a LogicDataManager instance, stage icons are skipped and GetStageIconSprite
        // returns null for every name.
        if (null != LogicDataManager.Instance)
        {
            foreach (var stageMapdata_kvp in LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack)
            {
                foreach(var s in stageMapdata_kvp.Value.EnableStageIconList)
                {
                    // Maps can share icon names, so the ContainsKey check keeps Add from throwing
                    // on a repeat. The enabled and disabled lists feed the same dictionary.
                    if (!StageIconSpriteDictionary.ContainsKey(s))
                    {
                        // List.Find returns null when no sprite in StageIconList has this name,
                        // and that null is stored under the name.
                        StageIconSpriteDictionary.Add(s, StageIconList.Find(x => x.name == s));
                    }
                }
                foreach (var s in stageMapdata_kvp.Value.DisableStageIconList)
                {
                    if (!StageIconSpriteDictionary.ContainsKey(s))
                    {
                        StageIconSpriteDictionary.Add(s, StageIconList.Find(x => x.name == s));
                    }
                }
            }
        }

        // 미션
        foreach (var missionSprite in MissionSprites)
        {
            MissionSpriteDict.Add(missionSprite.name, missionSprite);
        }
    }

    /// <summary>
    /// Does no cleanup; the dictionaries stay filled for the lifetime of the instance.
    /// </summary>
    public override void Destroy()
    {
    }

    //======================================================
    #region stage / board 관련
    public Sprite GetStageIconSprite(string iconName)
    {
        Sprite getSprite = null;
        // TryGetValue leaves getSprite null on a miss. Callers get null both for unknown names and
        // for names stored without a matching sprite.
        StageIconSpriteDictionary.TryGetValue(iconName, out getSprite);
        return getSprite;
    }

    public Sprite GetClearTileSprite(int key)
    {
        Sprite getSprite = null;
        // The key must be built with ClearCondition.GetKey the same way SetSprites built it; a
        // miss returns null.
        ClearTileDictionary.TryGetValue(key, out getSprite);
        return getSprite;
    }

    public Sprite GetItemSprite(IngameItemType iType)
    {
        Sprite getSprite = null;
        // Returns null for item types that received no sprite, including value 0, and for any call
        // made before SetSprites.
        m_inGameItemSpriteDict.TryGetValue(iType, out getSprite);
        return getSprite;
    }
    #endregion
    //======================================================
    #region 캐릭터 관련
    GameObject GetDefaultCharacterPrefab()
    {
        // Loaded through ResourceManager on each call. If the default prefab itself is missing,
        // this returns whatever that load returns.
        GameObject defaultPrefab = ResourceManager.Instance.Load<GameObject>(System.String.Format("{0}/{1}", CharacterPrefabFolder, DefaultCharacter));

        return defaultPrefab;
    }
    
    GameObject GetCharacterPrefabResource(string name)
    {
        // A name with no prefab in the folder falls back to the default character prefab.
        GameObject characterPrefab = ResourceManager.Instance.Load<GameObject>(System.String.Format("{0}/{1}", CharacterPrefabFolder, name));
        if (characterPrefab == null)
        {
            characterPrefab = GetDefaultCharacterPrefab();
        }

        return characterPrefab;
    }

    public GameObject GetCharacterPrefab(int id)
    {
        // The id is resolved to its image name through CharacterDataStorage. An unknown id goes
        // straight to the default prefab without trying a path.
        ElneFen.Logic.CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(id);
        GameObject characterPrefab = null;

        if (characterData == null)
        {
            characterPrefab = GetDefaultCharacterPrefab();
        }
        else
        {
            characterPrefab = GetCharacterPrefabResource(characterData.image);
        }

        // Returns a new clone on each call rather than the loaded asset, so the caller owns the
        // instance and must destroy it.
        return GameObject.Instantiate(characterPrefab);
    }


    Sprite GetDefaultCharacterSprite()
    {
        Sprite defaultSprite = ResourceManager.Instance.Load<Sprite>(System.String.Format("{0}/{1}", CharacterSpriteFolder, DefaultCharacter));

        return defaultSprite;
    }

    public Sprite GetCharacterSprite(string imageName)
    {
        // The path is CharacterSpriteFolder/imageName, for example "CharacterData/Sprites/Kitty".
        // A null result falls back to the default character sprite.
        Sprite spr = ResourceManager.Instance.Load<Sprite>(System.String.Format("{0}/{1}", CharacterSpriteFolder, imageName));
        if (spr == null)
        {
            spr = GetDefaultCharacterSprite();
        }

        return spr;
    }

    public Sprite GetCharacterSprite(int characterID)
    {
        // Unknown ids return the default sprite without attempting a named load.
        ElneFen.Logic.CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(characterID);
        if (characterData == null)
        {
            return GetDefaultCharacterSprite();
        }

        return GetCharacterSprite(characterData.image);
    }
    public Sprite GetCharacterSprite(ElneFen.Logic.CharacterData characterData)
    {
        // Unlike the id overload, this makes no null check, so characterData must be non-null.
        return GetCharacterSprite(characterData.image);
    }
    #endregion

    //======================================================
    #region 재화 관련
    public Sprite GetPriceTypeSprite(int priceType)
    {
        // Any price type other than Coin, including unknown values, maps to the cash sprite.
        if (priceType == (int)CurrencyType.Coin)
        {
            return RewardGold;
        }

        return RewardCash;
    }

    /// <summary>
    /// typeId is read only by the inventory case, as an IngameItemType value, and by the character
    /// cases, as a character id; other reward types ignore it. Unhandled reward types get
    /// NoSkillIcon.
    /// </summary>
    public Sprite GetRewardSprite(RewardType rType, int typeId=0, bool needLargeIcon=false)
    {
        Sprite getSprite = null;

        switch (rType)
        {
            case RewardType.kRewardTypeGold:
                if (needLargeIcon)
                    getSprite = RewardGoldLarge;
                else
                    getSprite = RewardGold;
                break;
            case RewardType.kRewardTypeCash:
                if (needLargeIcon)
                    getSprite = RewardCashLarge;
                else
                    getSprite = RewardCash;
                break;
            case RewardType.kLife:
                getSprite = Life;
                break;
            case RewardType.kInventory:
                // An item type with no registered sprite, or a call before SetSprites, yields
                // NoSkillIcon.
                if (!m_inGameItemSpriteDict.TryGetValue((IngameItemType)typeId, out getSprite))
                {
                    getSprite = NoSkillIcon;
                }
                break;
            case RewardType.kCharacter_Rescue:
            case RewardType.FriendSend:
                // GetCharacterSprite falls back to the default character sprite, so an unknown id
                // here still shows the default character.
                getSprite = GetCharacterSprite(typeId);
                break;
            default:
                getSprite = NoSkillIcon;
                break;
        }

        return getSprite;
    }

    /// <summary>
    /// Routes like GetRewardSprite but uses the daily reward artwork and has no large variants.
    /// FriendSend is not handled here and falls to NoSkillIcon, and kFreezeTime shows the
    /// unlimited-life sprite.
    /// </summary>
    public Sprite GetRouletteRewardSprite(RewardType rType, int typeId = 0)
    {
        Sprite getSprite = null;

        switch (rType)
        {
            case RewardType.kRewardTypeGold:
                getSprite = DailyRewardItemGold;
                break;
            case RewardType.kRewardTypeCash:
                getSprite = DailyRewardItemDiamond;
                break;
            case RewardType.kLife:
                getSprite = DailyRewardItemApple;
                break;
            case RewardType.kInventory:
                if (!m_inGameItemSpriteDict.TryGetValue((IngameItemType)typeId, out getSprite))
                {
                    getSprite = NoSkillIcon;
                }
                break;
            case RewardType.kCharacter_Rescue:
                getSprite = GetCharacterSprite(typeId);
                break;
            case RewardType.kFreezeTime:
                getSprite = RewardUnlimitedLife;
                break;
            default:
                getSprite = NoSkillIcon;
                break;
        }

        return getSprite;
    }

    public Sprite GetSkillSprite(string skillIcon)
    {
        Sprite getSprite = null;
        // A miss, including any call before SetSprites fills the dictionary, returns NoSkillIcon
        // instead of null.
        if (!SkillSpriteDictionary.TryGetValue(skillIcon, out getSprite))
        {
            return NoSkillIcon;
        }

        return getSprite;
    }

    /// <summary>
    /// Every currency type other than Coin picks the cash sprites.
    /// </summary>
    public Sprite GetCurrency(CurrencyType cType, bool needLargeIcon=false)
    {
        if (cType == CurrencyType.Coin)
        {
            if (needLargeIcon)
                return RewardGoldLarge;
            else
                return RewardGold;
        }
        else
        {
            if (needLargeIcon)
                return RewardCashLarge;
            else
                return RewardCash;
        }
    }

    /// <summary>
    /// Builds one rich-text sprite tag per decimal digit, each naming the digit sprite inside
    /// assetName. Digits come out lowest first from num % 10, so the list is joined in reverse.
    /// Example: 305 adds tags for 5, 0, 3 and returns the tags for 3, 0, 5. The exit test comes
    /// after the first Add, so 0 still produces one tag named 0.
    /// </summary>
    public string GetNumberSpriteString(string assetName, int num)
    {
        string str = string.Empty;
        List<string> strList = new List<string>();

        while(true)
        {
            strList.Add(string.Format("<sprite=\"{0}\" name=\"{1}\">", assetName, (num % 10)));
            num /= 10;

            if (num < 1)
                break;
        }

        for (int i = strList.Count - 1; i >= 0; i--)
            str += strList[i];

        return str;
    }
    #endregion

    /// <summary>
    /// Values 1 to 6 select a CharacterTile color in the order Kitty, MyMelody, Purin, Keroppi, XO,
    /// TuxedoSam. For example, 3 builds the Purin character-tile key and returns CharacterPurin
    /// from ClearTileDictionary. Values 7 and 8 share one sprite, 9 has its own, and anything else
    /// returns null.
    /// </summary>
    public Sprite GetSkillTargetSprite(int characterTypeData)
    {
        int colorCondition = 0;

        switch (characterTypeData)
        {
            case 1:
                colorCondition = ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.Kitty);
                break;
            case 2:
                colorCondition = ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.MyMelody);
                break;
            case 3:
                colorCondition = ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.Purin);
                break;
            case 4:
                colorCondition = ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.Keroppi);
                break;
            case 5:
                colorCondition = ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.XO);
                break;
            case 6:
                colorCondition = ClearCondition.GetKey((int)BoardTileType.CharacterTile, (int)CharacterType.TuxedoSam);
                break;
            case 7:
            case 8:
                return GudetamaSkillTargetSprite;
            case 9:
                return CinnamorollSkillTargetSprite;
            default:
                return null;
        }

        // The indexer throws KeyNotFoundException if SetSprites has not run yet.
        return ClearTileDictionary[colorCondition];
    }

	public Sprite GetGradeIconSprite(int characterGrade)
    {
        // Grades outside 0 to Length - 1 return null instead of throwing.
        if (characterGrade >= 0 && characterGrade < GradeIconSprites.Length)
            return GradeIconSprites[characterGrade];

        return null;
    }

    // 스킬 정보창 제목 색
    public Sprite GetSkillBGSprite(InvokeType type, bool needLarge = false)
    {
        // start and turn both count as passive. Any other InvokeType falls through to the no-skill
        // backgrounds below.
        switch (type)
        {
            case InvokeType.start:
            case InvokeType.turn:
                if (needLarge)
                    return SkillSpriteDictionary["PassiveSkillBGLarge"];
                else
                    return SkillSpriteDictionary["PassiveSkillBGSmall"];
            case InvokeType.manual:
                if (needLarge)
                    return SkillSpriteDictionary["ManualSkillBGLarge"];
                else
                    return SkillSpriteDictionary["ManualSkillBGSmall"];
        }

        // These indexer reads, like those above, require SetSprites to have run.
        if (needLarge)
            return SkillSpriteDictionary["NoSkillBGLarge"];
        else
            return SkillSpriteDictionary["NoSkillBGSmall"];
    }

    public Sprite GetGameCenterIcon(RuntimePlatform platform)
    {
        // The choice depends only on Application.platform: iPhone builds get the Game Center icon,
        // and every other platform, the editor included, gets the Google Play icon. The platform
        // argument is not read.
        return (Application.platform == RuntimePlatform.IPhonePlayer) ? GameCenterIcon : GooglePlayIcon;
    }
    
    public Texture2D GetNPCProfileTexture(string npcName)
    {
        Texture2D texture2D = null;
        // Falls back to DefaultUserTexture when the name is absent, which covers every name until
        // ResetNpcProfileTexture has run.
        if (!NPCProfileTextureDictionary.TryGetValue(npcName, out texture2D))
        {
            texture2D = DefaultUserTexture;
        }

        return texture2D;
    }
    
	// message 등에서 상대방의 프로필사진을 읽을 수 없을 때, 상대방의 캐릭터 타입에 따른 기본 프로필 반환
    public Texture2D GetDefalutNPCProfileTexture(int characterType)
    {
        Texture2D texture2D = DefaultUserTexture;
        // nameIndex counts from the other end: characterType 6 gives index 0 and 1 gives index 5.
        // Types above 6 make it negative, and characterType 0 gives index 6, which is not below a
        // count of 6; both return DefaultUserTexture.
        int nameIndex = 6 - characterType;

        if(nameIndex >= 0 && NPCProfileTextureDictionary.Count > nameIndex)
        {
            // A Dictionary has no positional access, so the enumerator is advanced nameIndex + 1
            // times to reach the entry at that position in enumeration order.
            var enu = NPCProfileTextureDictionary.GetEnumerator();
            for (int i = 0; i <= nameIndex; i++)
                enu.MoveNext();
            
            texture2D = enu.Current.Value;
        }
        
        return texture2D;
    }
    public void ResetNpcProfileTexture()
    {
        // Clearing first lets this method run again without Add throwing on keys already present.
        NPCProfileTextureDictionary.Clear();

        // Without LogicDataManager the dictionary stays empty, and NPC profile lookups return
        // DefaultUserTexture.
        if (LogicDataManager.Instance != null)
        {
            // Keys are the localized strings for character.name.1001 to 1006, paired with
            // NPCTextures[0] to [5]. Two ids that resolve to the same text would make Add throw.
            for (int i = 0; i < 6; i++)
                NPCProfileTextureDictionary.Add(LogicDataManager.Instance.StringBagStorage.GetString("character.name." + (i + 1001)), NPCTextures[i]);
        }
    }
    public Texture2D GetCharacterProfileSprite(int characterID)
    {
        ElneFen.Logic.CharacterData characterData = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(characterID);
        if (characterData != null)
        {
            // Maps the character type to an NPCTextures slot: TuxedoSam 0, Badtzmaru 1, Keroppi 2,
            // Purin 3, Melody 4, Kitty 5, both Gudetama types 6 and CinnamoRoll 7.
            switch(characterData.type)
            {
                case (int)ElneFen.Logic.CharacterType.Badtzmaru:
                    return NPCTextures[1];
                case (int)ElneFen.Logic.CharacterType.Keroppi:
                    return NPCTextures[2];
                case (int)ElneFen.Logic.CharacterType.Kitty:
                    return NPCTextures[5];
                case (int)ElneFen.Logic.CharacterType.Melody:
                    return NPCTextures[4];
                case (int)ElneFen.Logic.CharacterType.Purin:
                    return NPCTextures[3];
                case (int)ElneFen.Logic.CharacterType.TuxedoSam:
                    return NPCTextures[0];
                case (int)ElneFen.Logic.CharacterType.Gudetama1:
                case (int)ElneFen.Logic.CharacterType.Gudetama2:
                    return NPCTextures[6];
                case (int)ElneFen.Logic.CharacterType.CinnamoRoll:
                    return NPCTextures[7];
            }
        }

        // Unknown ids and unmatched types fall back to slot 5, the same texture Kitty gets.
        return NPCTextures[5];
    }

    public Sprite GetShopHighlightSprite(ShopHighlight highlight)
    {
        // None and any unlisted value return null.
        switch (highlight)
        {
            case ShopHighlight.Best:
                return ShopHighlightBest;
            case ShopHighlight.Event:
                return ShopHighlightEvent;
            case ShopHighlight.Hot:
                return ShopHighlightHot;
            case ShopHighlight.None:
            default:
                return null;
        }
    }

    public Sprite GetShopHighlightBeltSprite(ShopHighlight highlight)
    {
        // Mirrors GetShopHighlightSprite with the belt artwork; None and unlisted values return
        // null.
        switch (highlight)
        {
            case ShopHighlight.Best:
                return ShopHighlightBeltBest;
            case ShopHighlight.Event:
                return ShopHighlightBeltEvent;
            case ShopHighlight.Hot:
                return ShopHighlightBeltHot;
            case ShopHighlight.None:
            default:
                return null;
        }
    }

    public Color GetCharacterThemeColor(ElneFen.Logic.CharacterType characterType)
    {
        // Each channel is a 0–255 value divided by 255 to fit Unity's 0–1 color range; for
        // example, 19f / 255f is about 0.075. Unlisted types return white.
        switch (characterType)
        {
            case ElneFen.Logic.CharacterType.Badtzmaru:       // 3
                return new Color(19f / 255f, 102f / 255f, 176f / 255f);
            case ElneFen.Logic.CharacterType.Keroppi:         // 2
                return new Color(27f / 255f, 171f / 255f, 107f / 255f);
            case ElneFen.Logic.CharacterType.Kitty:           // 6
                return new Color(251f / 255f, 117f / 255f, 182f / 255f);
            case ElneFen.Logic.CharacterType.Melody:          // 1
                return new Color(253f / 255f, 114f / 255f, 125f / 255f);       // 필터를 고려하면 250, 114, 125정도가 잘 보인다.
            case ElneFen.Logic.CharacterType.Purin:           // 5
                return new Color(254f / 255f, 187f / 255f, 60f / 255f);
            case ElneFen.Logic.CharacterType.TuxedoSam:       // 4
                return new Color(82f / 255f, 183f / 255f, 244f / 255f);
            case ElneFen.Logic.CharacterType.Gudetama1:       // 7
            case ElneFen.Logic.CharacterType.Gudetama2:       // 8
                return new Color(253f / 255f, 198f / 255f, 102f / 255f);
            case ElneFen.Logic.CharacterType.CinnamoRoll:     // 9
                return new Color(183f / 255f, 225f / 255f, 244f / 255f);
        }

        return Color.white;
    }

    string GetCharacterName(ElneFen.Logic.CharacterType characterType)
    {
        string name = string.Empty;

        // Produces the lowercase file-name fragment used in the gacha and character sprite paths.
        // Both Gudetama types share one name, and an unlisted type leaves the empty string.
        switch (characterType)
        {
            case ElneFen.Logic.CharacterType.Badtzmaru:       // 3
                name = "badtzmaru";
                break;
            case ElneFen.Logic.CharacterType.Keroppi:         // 2
                name = "keroppi";
                break;
            case ElneFen.Logic.CharacterType.Kitty:           // 6
                name = "kitty";
                break;
            case ElneFen.Logic.CharacterType.Melody:          // 1
                name = "melody";
                break;
            case ElneFen.Logic.CharacterType.Purin:
                name = "purin";
                break;
            case ElneFen.Logic.CharacterType.TuxedoSam:       // 4
                name = "sam";
                break;
            case ElneFen.Logic.CharacterType.Gudetama1:       // 7
            case ElneFen.Logic.CharacterType.Gudetama2:       // 8
                name = "gudetama";
                break;
            case ElneFen.Logic.CharacterType.CinnamoRoll:     // 9
                name = "cinnamoroll";
                break;
        }
        return name;
    }

    public Sprite GetCharacterBallSprite(ElneFen.Logic.CharacterType characterType)
    {
        string name = GetCharacterName(characterType);
        // Kitty gives "Sprites/GachaPanel/gacha_capsule_kitty". This loads through Resources.Load
        // rather than ResourceManager and has no default fallback, so a missing file returns null.
        return Resources.Load<Sprite>(string.Format("Sprites/GachaPanel/gacha_capsule_{0}", name));
    }

    public Sprite GetCharacterFaceSprite(ElneFen.Logic.CharacterType characterType)
    {
        string name = GetCharacterName(characterType);
        // Kitty gives "Sprites/GachaPanel/gacha_kitty_s"; the result is null when that file is
        // missing.
        return Resources.Load<Sprite>(string.Format("Sprites/GachaPanel/gacha_{0}_s", name));
    }
    
    public Sprite GetLargeCharacterSprite(ElneFen.Logic.CharacterType characterType)
    {
        string name = GetCharacterName(characterType);
        // TuxedoSam gives "Sprites/Character/sam"; an unlisted type leaves only the folder path,
        // and a missing file returns null.
        return Resources.Load<Sprite>(string.Format("Sprites/Character/{0}", name));
    }
}
