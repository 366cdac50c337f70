/*
 * Holds the file name of each game sound and two timing settings as serialized public fields of a
 * prefab component, and after Initialize answers lookups from a SoundType key to that name.
 * SoundManager instantiates the prefab, calls Initialize once, then reads AudioClipDictionary on
 * every play request. It prefixes the name with a music or effects resource folder, depending on
 * which play method was called. The two float fields are read directly by SoundManager for fading
 * and for throttling repeated effects. Before Initialize the dictionary is empty, so every lookup
 * misses and nothing plays.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Has no Unity callbacks of its own; all of its behaviour is the one-time table build in
/// Initialize, which its owner must call.
/// </summary>
public class SoundBox : MonoBehaviour
{
	/// <summary>
	/// Seconds the fade-in takes to raise the music source volume from 0 to 1. The per-frame step
	/// is deltaTime divided by this value, so 1 gives about one second and 2 about two. Initialize
	/// replaces zero with 1 to keep that division finite.
	/// </summary>
	public float BgmFadeInTime = 1f;

	/// <summary>
	/// Minimum gap in seconds between two throttled plays of the same effect type. With 0.2 and a
	/// play at time 10.0, a request at 10.1 is refused (10.0 + 0.2 &gt; 10.1) and does not refresh
	/// the stored time. A request at 10.2 then plays and becomes the new reference.
	/// </summary>
	public float DuplicateSFXIgnoreTime = 0.2f;

	/// <summary>
	/// Music clip names. Each name field from here to the end is stored under the SoundType key of
	/// the same name. The folder is chosen by the caller: Sounds/BGM through PlayBGM and Sounds/SFX
	/// through PlayFX, so a name must exist in the folder its play method uses. A null or empty
	/// name makes that sound silent rather than an error.
	/// </summary>
	public string BGMTitle;

	public string BGMMap;

	public string BGMIngame1;

	public string BGMIngame2;

	/// <summary>
	/// Result jingle names; like every name here, they play through whichever SoundManager method
	/// the caller picks.
	/// </summary>
	public string SFXResultSuccess;

	public string SFXResultFail;

	/// <summary>
	/// Basic block feedback names; each is its own key, so two fields may name different clips or
	/// the same clip.
	/// </summary>
	public string BlockNormal;

	public string BlockWrong;

	public string BlockHint;

	public string TargetMatch;

	public string BlockRealocateInform;

	public string BlockRealocateAction;

	/// <summary>
	/// Booster names: select, deselect and appear are single keys, while the per-booster Prepare
	/// and Used names exist only where a field is declared here.
	/// </summary>
	public string BoosterSelect;

	public string BoosterDeselect;

	public string BoosterAppear;

	public string BoosterHammerUsed;

	public string BoosterBowPrepare;

	public string BoosterBowUsed;

	public string BoosterMagichatPrepare;

	public string BoosterMagichatUsed;

	public string BoosterMirrstarallPrepare;

	public string BoosterMagicwandPrepare;

	public string BoosterMagicwandUsed;

	/// <summary>
	/// Special piece names: shared start, create and merge keys, then one key per special used
	/// alone.
	/// </summary>
	public string SpecialStart;

	public string SpecialCreated;

	public string SpecialMerged;

	public string SpecialMissileUsed;

	public string SpecialBombUsed;

	public string SpecialStarUsed;

	/// <summary>
	/// Names for combining two specials; only the four pairings declared here have entries.
	/// </summary>
	public string ComboMissileMissile;

	public string ComboMissileBomb;

	public string ComboBombBomb;

	public string ComboStarStar;

	public string BlockBalloon;

	public string BlockBiscuit;

	public string BlockRock;

	public string BlockMagicBox;

	public string BlockDice;

	public string BlockJewel;

	public string BlockJail;

	public string BlockPiggyBank;

	public string BlockPiggyBankCoin;

	public string BlockIce;

	public string BlockIceSpread;

	/// <summary>
	/// Numbered pairs such as 1 and 2 are independent keys. Nothing here links them or picks
	/// between them, so the caller chooses the number.
	/// </summary>
	public string BlockShortcake1;

	public string BlockShortcake2;

	public string BlockBelt;

	public string BlockChestnut1;

	public string BlockChestnut2;

	public string BlockPortal;

	public string BlockWatermelon1;

	public string BlockWatermelon2;

	public string BlockLever;

	public string BlockGenerator;

	public string BlockBottle;

	public string BlockPizza;

	public string BlockPizzaBase;

	/// <summary>
	/// UI names start here. They share the same dictionary, and therefore the same per-type
	/// throttle in SoundManager, as board sounds.
	/// </summary>
	public string UILevelStart;

	public string UIGoalPanelIn;

	public string UIGoalPanelOut;

	public string UIGoalPanelFly;

	public string UIGoalCollect;

	public string UIGoalAchieved;

	public string UISkillActivated;

	public string UISkillFailure;

	public string UISkillUsed;

	public string UISkillApplied;

	public string UIIngameMoveAlert;

	/// <summary>
	/// Three separate keys with no shared lookup; any mapping from a star count to one of them
	/// happens in the caller.
	/// </summary>
	public string UIIngameStar1;

	public string UIIngameStar2;

	public string UIIngameStar3;

	public string UIIngameRemainMove;

	public string UIIngameContinuePopup;

	public string UIIngameContinue;

	public string UIIngameAwesome;

	public string UIIngameApplause;

	public string UIIngameLevelClear;

	public string UIIngameLevelFail;

	public string UIIngameEnergyLost;

	public string UILevelStarterItemSelected;

	public string UILevelStarterItemDeseleced;

	public string UILevelClearPopupStar1;

	public string UILevelClearPopupStar2;

	public string UILevelClearPopupStar3;

	public string UILevelClearPopupScore;

	public string UILevelFailurePopup;

	public string UIEnergyLack;

	public string UIEnergySend;

	public string UIPassingScore;

	public string UIPassingLevel;

	public string UILevelChallengeOpened;

	public string UIPresentObtain;

	/// <summary>
	/// Generic button and popup names. Repeated requests for the same type within
	/// DuplicateSFXIgnoreTime are dropped unless the caller passes playAnyway.
	/// </summary>
	public string UIButtonTouched;

	public string UIPopupOpened;

	public string UIPopupClosed;

	public string UISlideOpened;

	public string UISlideClosed;

	public string UIGainEnergy;

	public string UIGainCoin;

	public string UIGainGem;

	public string UIPresentOpened;

	public string UIGainItem;

	public string UIMapSelected;

	public string UIMissionAchieve;

	/// <summary>
	/// Gacha capsule sequence names, then three numbered character keys that the caller picks
	/// between.
	/// </summary>
	public string UIGachaCapsuleGen;

	public string UIGachaCapsuleShake;

	public string UIGachaCapsuleOpened;

	public string UIGachaCharacter1;

	public string UIGachaCharacter2;

	public string UIGachaCharacter3;

	public string UICharacterSelected;

	public string UICharacterCombineSelected;

	public string UICharacterCombineDeselected;

	public string UICharacterCombineResult;

	public string UIWheelSpin;

	public string UIWheelChosen;

	public string UIHouseItemSelected;

	public string UIHouseItemDeselected;

	public string UIHouseItemLocated;

	public string UICharacterBonusBegin;

	public string UICharacterBonusApply;

	public string BlockBubbleExplosion;

	public string BlockBubbleFire;

	/// <summary>
	/// Table from sound key to clip name, filled once by Initialize and read by SoundManager. Keys
	/// are unique, so each SoundType maps to exactly one name. A type with no field here is never
	/// added, TryGetValue misses and the play call does nothing.
	/// </summary>
	private Dictionary<SoundType, string> m_audioClipDictionary = new Dictionary<SoundType, string>();

	/// <summary>
	/// Returns the live dictionary, not a copy, so anything a caller adds or removes changes what
	/// SoundManager plays.
	/// </summary>
	public Dictionary<SoundType, string> AudioClipDictionary
	{
		get
		{
			return m_audioClipDictionary;
		}
	}

	/// <summary>
	/// Builds the lookup table from the current field values and must run once before any play
	/// request. Dictionary.Add throws ArgumentException on an existing key, so a second call fails
	/// at its first Add and leaves the earlier table intact. Values are read at this moment, so
	/// later changes to the string fields are not seen by lookups.
	/// </summary>
	public void Initialize()
	{
		// Guards the fade-in division 1 / BgmFadeInTime. A zero, or a value close enough for
		// Mathf.Approximately, would make the step infinite, so it falls back to one second.
		if (Mathf.Approximately(BgmFadeInTime, 0f))
		{
			BgmFadeInTime = 1f;
		}
		// Null and empty names are stored as they are; SoundManager's IsNullOrEmpty check is what
		// turns them into silence.
		m_audioClipDictionary.Add(SoundType.BGMTitle, BGMTitle);
		m_audioClipDictionary.Add(SoundType.BGMMap, BGMMap);
		m_audioClipDictionary.Add(SoundType.BGMIngame1, BGMIngame1);
		m_audioClipDictionary.Add(SoundType.BGMIngame2, BGMIngame2);
		m_audioClipDictionary.Add(SoundType.SFXResultSuccess, SFXResultSuccess);
		m_audioClipDictionary.Add(SoundType.SFXResultFail, SFXResultFail);
		m_audioClipDictionary.Add(SoundType.BlockNormal, BlockNormal);
		m_audioClipDictionary.Add(SoundType.BlockWrong, BlockWrong);
		m_audioClipDictionary.Add(SoundType.BlockHint, BlockHint);
		m_audioClipDictionary.Add(SoundType.TargetMatch, TargetMatch);
		m_audioClipDictionary.Add(SoundType.BlockRealocateInform, BlockRealocateInform);
		m_audioClipDictionary.Add(SoundType.BlockRealocateAction, BlockRealocateAction);
		m_audioClipDictionary.Add(SoundType.BoosterSelect, BoosterSelect);
		m_audioClipDictionary.Add(SoundType.BoosterDeselect, BoosterDeselect);
		m_audioClipDictionary.Add(SoundType.BoosterAppear, BoosterAppear);
		m_audioClipDictionary.Add(SoundType.BoosterHammerUsed, BoosterHammerUsed);
		m_audioClipDictionary.Add(SoundType.BoosterBowPrepare, BoosterBowPrepare);
		m_audioClipDictionary.Add(SoundType.BoosterBowUsed, BoosterBowUsed);
		m_audioClipDictionary.Add(SoundType.BoosterMagichatPrepare, BoosterMagichatPrepare);
		m_audioClipDictionary.Add(SoundType.BoosterMagichatUsed, BoosterMagichatUsed);
		m_audioClipDictionary.Add(SoundType.BoosterMirrstarallPrepare, BoosterMirrstarallPrepare);
		m_audioClipDictionary.Add(SoundType.BoosterMagicwandPrepare, BoosterMagicwandPrepare);
		m_audioClipDictionary.Add(SoundType.BoosterMagicwandUsed, BoosterMagicwandUsed);
		m_audioClipDictionary.Add(SoundType.SpecialStart, SpecialStart);
		m_audioClipDictionary.Add(SoundType.SpecialCreated, SpecialCreated);
		m_audioClipDictionary.Add(SoundType.SpecialMerged, SpecialMerged);
		m_audioClipDictionary.Add(SoundType.SpecialMissileUsed, SpecialMissileUsed);
		m_audioClipDictionary.Add(SoundType.SpecialBombUsed, SpecialBombUsed);
		m_audioClipDictionary.Add(SoundType.SpecialStarUsed, SpecialStarUsed);
		m_audioClipDictionary.Add(SoundType.ComboMissileMissile, ComboMissileMissile);
		m_audioClipDictionary.Add(SoundType.ComboMissileBomb, ComboMissileBomb);
		m_audioClipDictionary.Add(SoundType.ComboBombBomb, ComboBombBomb);
		m_audioClipDictionary.Add(SoundType.ComboStarStar, ComboStarStar);
		m_audioClipDictionary.Add(SoundType.BlockBalloon, BlockBalloon);
		m_audioClipDictionary.Add(SoundType.BlockBiscuit, BlockBiscuit);
		m_audioClipDictionary.Add(SoundType.BlockRock, BlockRock);
		m_audioClipDictionary.Add(SoundType.BlockMagicBox, BlockMagicBox);
		m_audioClipDictionary.Add(SoundType.BlockDice, BlockDice);
		m_audioClipDictionary.Add(SoundType.BlockJewel, BlockJewel);
		m_audioClipDictionary.Add(SoundType.BlockJail, BlockJail);
		m_audioClipDictionary.Add(SoundType.BlockPiggyBank, BlockPiggyBank);
		m_audioClipDictionary.Add(SoundType.BlockPiggyBankCoin, BlockPiggyBankCoin);
		m_audioClipDictionary.Add(SoundType.BlockIce, BlockIce);
		m_audioClipDictionary.Add(SoundType.BlockIceSpread, BlockIceSpread);
		m_audioClipDictionary.Add(SoundType.BlockShortcake1, BlockShortcake1);
		m_audioClipDictionary.Add(SoundType.BlockShortcake2, BlockShortcake2);
		m_audioClipDictionary.Add(SoundType.BlockBelt, BlockBelt);
		m_audioClipDictionary.Add(SoundType.BlockChestnut1, BlockChestnut1);
		m_audioClipDictionary.Add(SoundType.BlockChestnut2, BlockChestnut2);
		m_audioClipDictionary.Add(SoundType.BlockPortal, BlockPortal);
		m_audioClipDictionary.Add(SoundType.BlockWatermelon1, BlockWatermelon1);
		m_audioClipDictionary.Add(SoundType.BlockWatermelon2, BlockWatermelon2);
		m_audioClipDictionary.Add(SoundType.BlockLever, BlockLever);
		m_audioClipDictionary.Add(SoundType.BlockGenerator, BlockGenerator);
		m_audioClipDictionary.Add(SoundType.BlockBottle, BlockBottle);
		m_audioClipDictionary.Add(SoundType.BlockPizza, BlockPizza);
		m_audioClipDictionary.Add(SoundType.BlockPizzaBase, BlockPizzaBase);
		m_audioClipDictionary.Add(SoundType.UILevelStart, UILevelStart);
		m_audioClipDictionary.Add(SoundType.UIGoalPanelIn, UIGoalPanelIn);
		m_audioClipDictionary.Add(SoundType.UIGoalPanelOut, UIGoalPanelOut);
		m_audioClipDictionary.Add(SoundType.UIGoalPanelFly, UIGoalPanelFly);
		m_audioClipDictionary.Add(SoundType.UIGoalCollect, UIGoalCollect);
		m_audioClipDictionary.Add(SoundType.UIGoalAchieved, UIGoalAchieved);
		m_audioClipDictionary.Add(SoundType.UISkillActivated, UISkillActivated);
		m_audioClipDictionary.Add(SoundType.UISkillFailure, UISkillFailure);
		m_audioClipDictionary.Add(SoundType.UISkillUsed, UISkillUsed);
		m_audioClipDictionary.Add(SoundType.UISkillApplied, UISkillApplied);
		m_audioClipDictionary.Add(SoundType.UIIngameMoveAlert, UIIngameMoveAlert);
		m_audioClipDictionary.Add(SoundType.UIIngameStar1, UIIngameStar1);
		m_audioClipDictionary.Add(SoundType.UIIngameStar2, UIIngameStar2);
		m_audioClipDictionary.Add(SoundType.UIIngameStar3, UIIngameStar3);
		m_audioClipDictionary.Add(SoundType.UIIngameRemainMove, UIIngameRemainMove);
		m_audioClipDictionary.Add(SoundType.UIIngameContinuePopup, UIIngameContinuePopup);
		m_audioClipDictionary.Add(SoundType.UIIngameContinue, UIIngameContinue);
		m_audioClipDictionary.Add(SoundType.UIIngameAwesome, UIIngameAwesome);
		m_audioClipDictionary.Add(SoundType.UIIngameApplause, UIIngameApplause);
		m_audioClipDictionary.Add(SoundType.UIIngameLevelClear, UIIngameLevelClear);
		m_audioClipDictionary.Add(SoundType.UIIngameLevelFail, UIIngameLevelFail);
		m_audioClipDictionary.Add(SoundType.UIIngameEnergyLost, UIIngameEnergyLost);
		m_audioClipDictionary.Add(SoundType.UILevelStarterItemSelected, UILevelStarterItemSelected);
		m_audioClipDictionary.Add(SoundType.UILevelStarterItemDeseleced, UILevelStarterItemDeseleced);
		m_audioClipDictionary.Add(SoundType.UILevelClearPopupStar1, UILevelClearPopupStar1);
		m_audioClipDictionary.Add(SoundType.UILevelClearPopupStar2, UILevelClearPopupStar2);
		m_audioClipDictionary.Add(SoundType.UILevelClearPopupStar3, UILevelClearPopupStar3);
		m_audioClipDictionary.Add(SoundType.UILevelClearPopupScore, UILevelClearPopupScore);
		m_audioClipDictionary.Add(SoundType.UILevelFailurePopup, UILevelFailurePopup);
		m_audioClipDictionary.Add(SoundType.UIEnergyLack, UIEnergyLack);
		m_audioClipDictionary.Add(SoundType.UIEnergySend, UIEnergySend);
		m_audioClipDictionary.Add(SoundType.UIPassingScore, UIPassingScore);
		m_audioClipDictionary.Add(SoundType.UIPassingLevel, UIPassingLevel);
		m_audioClipDictionary.Add(SoundType.UILevelChallengeOpened, UILevelChallengeOpened);
		m_audioClipDictionary.Add(SoundType.UIPresentObtain, UIPresentObtain);
		m_audioClipDictionary.Add(SoundType.UIButtonTouched, UIButtonTouched);
		m_audioClipDictionary.Add(SoundType.UIPopupOpened, UIPopupOpened);
		m_audioClipDictionary.Add(SoundType.UIPopupClosed, UIPopupClosed);
		m_audioClipDictionary.Add(SoundType.UISlideOpened, UISlideOpened);
		m_audioClipDictionary.Add(SoundType.UISlideClosed, UISlideClosed);
		m_audioClipDictionary.Add(SoundType.UIGainEnergy, UIGainEnergy);
		m_audioClipDictionary.Add(SoundType.UIGainCoin, UIGainCoin);
		m_audioClipDictionary.Add(SoundType.UIGainGem, UIGainGem);
		m_audioClipDictionary.Add(SoundType.UIPresentOpened, UIPresentOpened);
		m_audioClipDictionary.Add(SoundType.UIGainItem, UIGainItem);
		m_audioClipDictionary.Add(SoundType.UIMapSelected, UIMapSelected);
		m_audioClipDictionary.Add(SoundType.UIMissionAchieve, UIMissionAchieve);
		m_audioClipDictionary.Add(SoundType.UIGachaCapsuleGen, UIGachaCapsuleGen);
		m_audioClipDictionary.Add(SoundType.UIGachaCapsuleShake, UIGachaCapsuleShake);
		m_audioClipDictionary.Add(SoundType.UIGachaCapsuleOpened, UIGachaCapsuleOpened);
		m_audioClipDictionary.Add(SoundType.UIGachaCharacter1, UIGachaCharacter1);
		m_audioClipDictionary.Add(SoundType.UIGachaCharacter2, UIGachaCharacter2);
		m_audioClipDictionary.Add(SoundType.UIGachaCharacter3, UIGachaCharacter3);
		m_audioClipDictionary.Add(SoundType.UICharacterSelected, UICharacterSelected);
		m_audioClipDictionary.Add(SoundType.UICharacterCombineSelected, UICharacterCombineSelected);
		m_audioClipDictionary.Add(SoundType.UICharacterCombineDeselected, UICharacterCombineDeselected);
		m_audioClipDictionary.Add(SoundType.UICharacterCombineResult, UICharacterCombineResult);
		m_audioClipDictionary.Add(SoundType.UIWheelSpin, UIWheelSpin);
		m_audioClipDictionary.Add(SoundType.UIWheelChosen, UIWheelChosen);
		m_audioClipDictionary.Add(SoundType.UIHouseItemSelected, UIHouseItemSelected);
		m_audioClipDictionary.Add(SoundType.UIHouseItemDeselected, UIHouseItemDeselected);
		m_audioClipDictionary.Add(SoundType.UIHouseItemLocated, UIHouseItemLocated);
		m_audioClipDictionary.Add(SoundType.UICharacterBonusBegin, UICharacterBonusBegin);
		m_audioClipDictionary.Add(SoundType.UICharacterBonusApply, UICharacterBonusApply);
		m_audioClipDictionary.Add(SoundType.BlockBubbleExplosion, BlockBubbleExplosion);
		m_audioClipDictionary.Add(SoundType.BlockBubbleFire, BlockBubbleFire);
	}
}
