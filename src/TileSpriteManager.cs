/*
 * Maps tile descriptions (kind, color and an optional count) to Sprite assets that are set as
 * public fields in the Unity inspector. Initialize packs each triple into one integer with
 * GetSpriteKey, or each underlay size with GetUnderlayObjectKey, and stores the field in one of
 * several dictionaries. The Get methods first normalize their arguments, then rebuild the same key
 * and look it up, returning null on a miss. Every dictionary starts empty, so lookups that go
 * through them return null until Initialize has run, and a second Initialize call throws because
 * Dictionary.Add rejects duplicate keys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;

public class TileSpriteManager : TMonoSingleton <TileSpriteManager> 
{
	/// <summary>
	/// Main lookup table filled by Initialize and read by GetSprite and GetBaseSprite; keys come
	/// from GetSpriteKey, so every (kind, color, count) triple added must be unique.
	/// </summary>
	public Dictionary <int, Sprite> m_baseSpriteDictionary		= new Dictionary <int, Sprite> ();
	/// <summary>
	/// Overlay table read by GetOverlaySprite; it uses the same key scheme as the base table but
	/// holds its own, smaller set of entries.
	/// </summary>
	public Dictionary <int, Sprite> m_overlaySpriteDictionary	= new Dictionary <int, Sprite> ();
	/// <summary>
	/// Read only by GetMultiTileSprite, which consults it just for kinds that Tile.IsMultiTile
	/// accepts.
	/// </summary>
	public Dictionary <int, Sprite> m_multiTileSpriteDictionary	= new Dictionary <int, Sprite> ();
	/// <summary>
	/// Underlay size table keyed by GetUnderlayObjectKey rather than GetSpriteKey, so its numbers
	/// must not be mixed with the other tables' keys.
	/// </summary>
	public Dictionary <int, Sprite> m_underlaySpriteDictionary	= new Dictionary <int, Sprite> ();
	public Dictionary <int, Sprite> m_underlayAlphabetDictionary	= new Dictionary <int, Sprite> ();



	/// <summary>
	/// TileBlank is stored under (none, none) and is also returned directly by GetBaseSprite for
	/// TileKind.none; TileNone is the normal tile with no color.
	/// </summary>
	public Sprite TileBlank;
	public Sprite TileNone;

	/// <summary>
	/// The per-color sprites below each go into the base table under TileKind.normal with their
	/// matching color value and count 0.
	/// </summary>
	public Sprite CharacterRandom;
	public Sprite CharacterMyMelody;
	public Sprite CharacterKeroppi;
	public Sprite CharacterTuxedoSam;
	public Sprite CharacterXO;
	public Sprite CharacterPurin;
	public Sprite CharacterKitty;

	/// <summary>
	/// The bomb, horizontal and vertical sprites are stored with color none, and GetBaseSprite
	/// forces none for these kinds so that any requested color finds them.
	/// </summary>
	public Sprite SpecialBomb;
	public Sprite SpecialHorizontal;
	public Sprite SpecialVertical;

	public Sprite SpecialOrb;
	public Sprite SpecialOrbRandom;
	public Sprite SpecialOrbMyMelody;
	public Sprite SpecialOrbKeroppi;
	public Sprite SpecialOrbTuxedoSam;
	public Sprite SpecialOrbXO;
	public Sprite SpecialOrbPurin;
	public Sprite SpecialOrbKitty;

	/// <summary>
	/// The six numbered sprites in each group are stored under counts 0 to 5, so the number in the
	/// field name is one higher than its count; one group uses color none and the others use one
	/// color value each.
	/// </summary>
	public Sprite NormalLightObject;
	public Sprite MultilayeredHeavyObject1;
	public Sprite MultilayeredHeavyObject2;
	public Sprite MultilayeredHeavyObject3;
	public Sprite MultilayeredHeavyObject4;
	public Sprite MultilayeredHeavyObject5;
	public Sprite MultilayeredHeavyObject6;
	public Sprite MultilayeredHeavyObjectMyMelody1;
	public Sprite MultilayeredHeavyObjectMyMelody2;
	public Sprite MultilayeredHeavyObjectMyMelody3;
	public Sprite MultilayeredHeavyObjectMyMelody4;
	public Sprite MultilayeredHeavyObjectMyMelody5;
	public Sprite MultilayeredHeavyObjectMyMelody6;
	public Sprite MultilayeredHeavyObjectKeroppi1;
	public Sprite MultilayeredHeavyObjectKeroppi2;
	public Sprite MultilayeredHeavyObjectKeroppi3;
	public Sprite MultilayeredHeavyObjectKeroppi4;
	public Sprite MultilayeredHeavyObjectKeroppi5;
	public Sprite MultilayeredHeavyObjectKeroppi6;
	public Sprite MultilayeredHeavyObjectTuxedoSam1;
	public Sprite MultilayeredHeavyObjectTuxedoSam2;
	public Sprite MultilayeredHeavyObjectTuxedoSam3;
	public Sprite MultilayeredHeavyObjectTuxedoSam4;
	public Sprite MultilayeredHeavyObjectTuxedoSam5;
	public Sprite MultilayeredHeavyObjectTuxedoSam6;
	public Sprite MultilayeredHeavyObjectXO1;
	public Sprite MultilayeredHeavyObjectXO2;
	public Sprite MultilayeredHeavyObjectXO3;
	public Sprite MultilayeredHeavyObjectXO4;
	public Sprite MultilayeredHeavyObjectXO5;
	public Sprite MultilayeredHeavyObjectXO6;
	public Sprite MultilayeredHeavyObjectPurin1;
	public Sprite MultilayeredHeavyObjectPurin2;
	public Sprite MultilayeredHeavyObjectPurin3;
	public Sprite MultilayeredHeavyObjectPurin4;
	public Sprite MultilayeredHeavyObjectPurin5;
	public Sprite MultilayeredHeavyObjectPurin6;
	public Sprite MultilayeredHeavyObjectKitty1;
	public Sprite MultilayeredHeavyObjectKitty2;
	public Sprite MultilayeredHeavyObjectKitty3;
	public Sprite MultilayeredHeavyObjectKitty4;
	public Sprite MultilayeredHeavyObjectKitty5;
	public Sprite MultilayeredHeavyObjectKitty6;
	/// <summary>
	/// These go into the overlay table, not the base table, under the bomb, horizontal and
	/// color-cube kinds.
	/// </summary>
	public Sprite OverlayBomb;
	public Sprite OverlayMissile;
	public Sprite OverlayColorCube;

	/// <summary>
	/// The plain DropObject sprite is stored under color none and the numbered ones under one color
	/// value each, all at count 0.
	/// </summary>
	public Sprite DropObject;
	public Sprite DropObject1;
	public Sprite DropObject2;
	public Sprite DropObject3;
	public Sprite DropObject4;
	public Sprite DropObject5;
	public Sprite DropObject6;

	public Sprite Ice;
	/// <summary>
	/// DurableLightObject1 fills two base entries (counts 0 and 1) and one overlay entry;
	/// DurableLightObject2 fills base count 2 and another overlay entry.
	/// </summary>
	public Sprite DurableLightObject1;
	public Sprite DurableLightObject2;

	public Sprite MagicBox;
	public Sprite MagicBoxRandom;
	public Sprite MagicBoxMyMelody;
	public Sprite MagicBoxKeroppi;
	public Sprite MagicBoxTuxedoSam;
	public Sprite MagicBoxXO;
	public Sprite MagicBoxPurin;
	public Sprite MagicBoxKitty;

	public Sprite MergeObject1;
	public Sprite MergeObject2;
	public Sprite MergeObject3;

	public Sprite UpperlayerWrap1;
	public Sprite UpperlayerWrap2;
	public Sprite UpperlayerWrap3;

	public Sprite Fence;

	public Sprite ColorLightObject;
	public Sprite ColorLightObjectRandom;
	public Sprite ColorLightObjectMyMelody;
	public Sprite ColorLightObjectKeroppi;
	public Sprite ColorLightObjectTuxedoSam;
	public Sprite ColorLightObjectXO;
	public Sprite ColorLightObjectPurin;
	public Sprite ColorLightObjectKitty;

	public Sprite MultilayeredLightObject1;
	public Sprite MultilayeredLightObject2;
	public Sprite MultilayeredLightObject3;

	public Sprite AllRandomTile;
	public Sprite ObjectMaker;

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
	public Sprite BigMultilayeredObjectMyMelody;
	public Sprite BigMultilayeredObjectKeroppi;
	public Sprite BigMultilayeredObjectTuxedoSam;
	public Sprite BigMultilayeredObjectXO;
	public Sprite BigMultilayeredObjectPurin;
	public Sprite BigMultilayeredObjectKitty;

	public Sprite IceGenerator;
	public Sprite BalloonMaker;
	public Sprite WrapMaker;
	public Sprite UnderlayerBoard;
	public Sprite UnderlayerObject;
	/// <summary>
	/// These numbered sprites are stored in the base table under TileKind.UnderlayerObject, one per
	/// color value, not in the underlay size table.
	/// </summary>
	public Sprite UnderlayerObject21;
	public Sprite UnderlayerObject12;
	public Sprite UnderlayerObject22;
	public Sprite UnderlayerObject32;
	public Sprite UnderlayerObject23;
	public Sprite UnderlayerObject33;
	public Sprite UnderlayerObject44;

	/// <summary>
	/// These fill the underlay size table. Their sizeID order differs from the order of the fields;
	/// see the registrations in Initialize.
	/// </summary>
	public Sprite UnderlayerObjectOneXOne;
	public Sprite UnderlayerObjectOneXTwo;
	public Sprite UnderlayerObjectTwoXOne;
	public Sprite UnderlayerObjectTwoXTwo;
	public Sprite UnderlayerObjectTwoXThree;
	public Sprite UnderlayerObjectThreeXTwo;
	public Sprite UnderlayerObjectThreeXThree;
	public Sprite UnderlayerObjectFourXFour;

	/// <summary>
	/// Stored under TileKind.ConveyorBelt at counts 0 to 11 in the order the fields are listed.
	/// </summary>
	public Sprite ConveyorBeltRight;
	public Sprite ConveyorBeltLeft;
	public Sprite ConveyorBeltUp;
	public Sprite ConveyorBeltDown;
	public Sprite ConveyorBeltUR;
	public Sprite ConveyorBeltUL;
	public Sprite ConveyorBeltDR;
	public Sprite ConveyorBeltDL;
	public Sprite ConveyorBeltRU;
	public Sprite ConveyorBeltLU;
	public Sprite ConveyorBeltRD;
	public Sprite ConveyorBeltLD;

	public Sprite ObstacleInvisible;

	public Sprite LeverUp;
	public Sprite LeverDown;
	public Sprite SwitchOn;
	public Sprite SwitchOff;

	public Sprite UnderlayerItemMaker;
	public Sprite ItemMakerUp;
	public Sprite ItemMakerDown;
	public Sprite ItemMakerLeft;
	public Sprite ItemMakerRight;

	public Sprite NormalLocationChanger;
	public Sprite ColorLocationChangerRandom;
	public Sprite ColorLocationChangerMyMelody;
	public Sprite ColorLocationChangerKeroppi;
	public Sprite ColorLocationChangerTuxedoSam;
	public Sprite ColorLocationChangerXO;
	public Sprite ColorLocationChangerPurin;
	public Sprite ColorLocationChangerKitty;

	public Sprite BlockMaker;

	public Sprite SinglelayeredHeavyObject;
	public Sprite SinglelayeredHeavyObjectRandom;
	public Sprite SinglelayeredHeavyObjectMyMelody;
	public Sprite SinglelayeredHeavyObjectKeroppi;
	public Sprite SinglelayeredHeavyObjectTuxedoSam;
	public Sprite SinglelayeredHeavyObjectXO;
	public Sprite SinglelayeredHeavyObjectPurin;
	public Sprite SinglelayeredHeavyObjectKitty;
	/// <summary>
	/// The portal sprites are not put into any dictionary; GetConveyorBeltPortalSprite returns them
	/// directly.
	/// </summary>
	public Sprite ConveyorBeltPortalIN;
	public Sprite ConveyorBeltPortalOUT;
	public Sprite UnderlayerHoney;

	/// <summary>
	/// Packs the three values in base 100: kind fills the ten-thousands, color the hundreds and
	/// count the units. For example kind 3, color 2, count 1 gives 30000 + 200 + 1 = 30201. Keys
	/// stay distinct only while count and color each stay in 0..99; count 100 would carry into the
	/// color part, so kind 1, color 0, count 100 gives the same 10100 as kind 1, color 1, count 0.
	/// </summary>
	public int GetSpriteKey (TileKind kind, TileColorInfo color, int count = 0) {
		return ((int)kind * 10000) + ((int)color * 100) + count;
	}

	/// <summary>
	/// Unlike GetBaseSprite, this does no normalizing and always looks up count 0, so kinds stored
	/// only at other counts, or under a color other than the one passed, give null here.
	/// </summary>
	public Sprite GetSprite (TileKind kind, TileColorInfo color) 
	{
		Sprite spriteFound = null;

		// On a miss TryGetValue sets spriteFound to null, so the empty branch leaves null as the
		// result.
		if (m_baseSpriteDictionary.TryGetValue (GetSpriteKey (kind, color), out spriteFound))
		{
		}

		return spriteFound;
	}


	/// <summary>
	/// Fills the base, overlay and underlay tables from the inspector fields. A field left
	/// unassigned is still added, and a lookup for it then returns null just as a missing key
	/// would. Each Add throws on a key that is already present, so a new entry needs a triple that
	/// is not used yet, and this method can run only once per instance.
	/// </summary>
	public override void Initialize()
	{
		// TileKind.none is stored here as well, though GetBaseSprite answers it before reaching
		// the table; GetSprite does reach this entry.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.none, TileColorInfo.none), TileBlank);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.none), TileNone);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.random), CharacterRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.MyMelody), CharacterMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.Keroppi), CharacterKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.TuxedoSam), CharacterTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.XO), CharacterXO);
			m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.Kitty), CharacterKitty);
			m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal, TileColorInfo.Purin), CharacterPurin);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_bomb, TileColorInfo.none), SpecialBomb);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_horizontal, TileColorInfo.none), SpecialHorizontal);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_vertical, TileColorInfo.none), SpecialVertical);

		// The color cube keeps a colorless entry next to one entry per color value; GetBaseSprite
		// does not force its color to none, so the requested color selects the variant.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.none), SpecialOrb);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.random), SpecialOrbRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.MyMelody), SpecialOrbMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.Keroppi), SpecialOrbKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.TuxedoSam), SpecialOrbTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.XO), SpecialOrbXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.Purin), SpecialOrbPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.Kitty), SpecialOrbKitty);



		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.NormalLightObject, TileColorInfo.none), NormalLightObject);
		// The count shows the remaining layers or the stage of a multi-step object, so one kind
		// and color gives six keys, such as count 0 to count 5 here.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.none,0), MultilayeredHeavyObject1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.none,1), MultilayeredHeavyObject2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.none,2), MultilayeredHeavyObject3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.none,3), MultilayeredHeavyObject4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.none,4), MultilayeredHeavyObject5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.none,5), MultilayeredHeavyObject6);


		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.MyMelody,0), MultilayeredHeavyObjectMyMelody1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.MyMelody,1), MultilayeredHeavyObjectMyMelody2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.MyMelody,2), MultilayeredHeavyObjectMyMelody3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.MyMelody,3), MultilayeredHeavyObjectMyMelody4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.MyMelody,4), MultilayeredHeavyObjectMyMelody5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.MyMelody,5), MultilayeredHeavyObjectMyMelody6);


		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Keroppi,0), MultilayeredHeavyObjectKeroppi1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Keroppi,1), MultilayeredHeavyObjectKeroppi2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Keroppi,2), MultilayeredHeavyObjectKeroppi3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Keroppi,3), MultilayeredHeavyObjectKeroppi4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Keroppi,4), MultilayeredHeavyObjectKeroppi5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Keroppi,5), MultilayeredHeavyObjectKeroppi6);



		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.TuxedoSam,0), MultilayeredHeavyObjectTuxedoSam1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.TuxedoSam,1), MultilayeredHeavyObjectTuxedoSam2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.TuxedoSam,2), MultilayeredHeavyObjectTuxedoSam3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.TuxedoSam,3), MultilayeredHeavyObjectTuxedoSam4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.TuxedoSam,4), MultilayeredHeavyObjectTuxedoSam5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.TuxedoSam,5), MultilayeredHeavyObjectTuxedoSam6);


		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.XO,0), MultilayeredHeavyObjectXO1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.XO,1), MultilayeredHeavyObjectXO2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.XO,2), MultilayeredHeavyObjectXO3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.XO,3), MultilayeredHeavyObjectXO4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.XO,4), MultilayeredHeavyObjectXO5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.XO,5), MultilayeredHeavyObjectXO6);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Purin,0), MultilayeredHeavyObjectPurin1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Purin,1), MultilayeredHeavyObjectPurin2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Purin,2), MultilayeredHeavyObjectPurin3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Purin,3), MultilayeredHeavyObjectPurin4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Purin,4), MultilayeredHeavyObjectPurin5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Purin,5), MultilayeredHeavyObjectPurin6);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Kitty,0), MultilayeredHeavyObjectKitty1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Kitty,1), MultilayeredHeavyObjectKitty2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Kitty,2), MultilayeredHeavyObjectKitty3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Kitty,3), MultilayeredHeavyObjectKitty4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Kitty,4), MultilayeredHeavyObjectKitty5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredHeavyObject, TileColorInfo.Kitty,5), MultilayeredHeavyObjectKitty6);

		// Passing 0 here is the same as the default count; the explicit value keeps these keys in
		// line with the counted kinds.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DropObject, TileColorInfo.none,0), DropObject);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DropObject, TileColorInfo.MyMelody,0), DropObject1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DropObject, TileColorInfo.Keroppi,0), DropObject2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DropObject, TileColorInfo.TuxedoSam,0), DropObject3);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DropObject, TileColorInfo.XO,0), DropObject4);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DropObject, TileColorInfo.Purin,0), DropObject5);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DropObject, TileColorInfo.Kitty,0), DropObject6);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.Ice, TileColorInfo.none), Ice);

		// Counts 0 and 1 both show DurableLightObject1, so the sprite changes only when count
		// reaches 2.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DurableLightObject, TileColorInfo.none, 0), DurableLightObject1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DurableLightObject, TileColorInfo.none, 1), DurableLightObject1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.DurableLightObject, TileColorInfo.none, 2), DurableLightObject2);

		// Magic boxes have a colorless entry, a random entry and one entry per color value, all at
		// count 0.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.none), MagicBox);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.random), MagicBoxRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.MyMelody), MagicBoxMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.Keroppi), MagicBoxKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.TuxedoSam), MagicBoxTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.XO), MagicBoxXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.Purin), MagicBoxPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MagicBox, TileColorInfo.Kitty), MagicBoxKitty);

		// Merge objects are stored by count 0..2 under color none, which matches GetBaseSprite
		// forcing none for MergeObject.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MergeObject, TileColorInfo.none, 0), MergeObject1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MergeObject, TileColorInfo.none, 1), MergeObject2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MergeObject, TileColorInfo.none, 2), MergeObject3);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.none), ColorLightObject);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.random), ColorLightObjectRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.MyMelody), ColorLightObjectMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.Keroppi), ColorLightObjectKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.TuxedoSam), ColorLightObjectTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.XO), ColorLightObjectXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.Purin), ColorLightObjectPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ColorLightObject, TileColorInfo.Kitty), ColorLightObjectKitty);


		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredLightObject, TileColorInfo.none,0), MultilayeredLightObject1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredLightObject, TileColorInfo.none,1), MultilayeredLightObject2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.MultilayeredLightObject, TileColorInfo.none,2), MultilayeredLightObject3);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.etc_allrandom, TileColorInfo.none), AllRandomTile);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ObjectMaker, TileColorInfo.none), ObjectMaker);

		// The color changer has no colorless entry, so a request with color none finds nothing.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_colorchanger, TileColorInfo.random), ColorChangerRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_colorchanger, TileColorInfo.MyMelody), ColorChangerMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_colorchanger, TileColorInfo.Keroppi), ColorChangerKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_colorchanger, TileColorInfo.TuxedoSam), ColorChangerTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_colorchanger, TileColorInfo.XO), ColorChangerXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_colorchanger, TileColorInfo.Purin), ColorChangerPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_colorchanger, TileColorInfo.Kitty), ColorChangerKitty);

		// The timebomb entries sit at count 0 only; GetBaseSprite resets count to 0 for this kind,
		// because timebomb lookups may carry a nonzero count.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_timebomb, TileColorInfo.MyMelody), TimebombMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_timebomb, TileColorInfo.Keroppi), TimebombKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_timebomb, TileColorInfo.TuxedoSam), TimebombTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_timebomb, TileColorInfo.XO), TimebombXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_timebomb, TileColorInfo.Kitty), TimebombKitty);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_timebomb, TileColorInfo.Purin), TimebombPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_timebomb, TileColorInfo.random), TimebombRandom);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.none), BigMultilayeredObject);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.random), BigMultilayeredObjectRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.MyMelody), BigMultilayeredObjectMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.Keroppi), BigMultilayeredObjectKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.TuxedoSam), BigMultilayeredObjectTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.XO), BigMultilayeredObjectXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.Purin), BigMultilayeredObjectPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BigMultilayeredObject, TileColorInfo.Kitty), BigMultilayeredObjectKitty);

		// Stored under TileKind.IceMaker while the field is named IceGenerator; the kind is what
		// callers pass.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.IceMaker, TileColorInfo.none), IceGenerator);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BalloonMaker, TileColorInfo.none), BalloonMaker);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.WrapMaker, TileColorInfo.none), WrapMaker);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.BlockMaker, TileColorInfo.none), BlockMaker);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.none), SinglelayeredHeavyObject);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.random), SinglelayeredHeavyObjectRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.MyMelody), SinglelayeredHeavyObjectMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.Keroppi), SinglelayeredHeavyObjectKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.TuxedoSam), SinglelayeredHeavyObjectTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.XO), SinglelayeredHeavyObjectXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.Purin), SinglelayeredHeavyObjectPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.SinglelayeredHeavyObject, TileColorInfo.Kitty), SinglelayeredHeavyObjectKitty);

	

		// Overlay entries for the special kinds use color none; GetOverlaySprite forces none for
		// them and maps vertical to horizontal, so OverlayMissile serves both directions.
		m_overlaySpriteDictionary.Add (GetSpriteKey (TileKind.special_bomb, TileColorInfo.none), OverlayBomb);
		m_overlaySpriteDictionary.Add (GetSpriteKey (TileKind.special_horizontal, TileColorInfo.none), OverlayMissile);
		m_overlaySpriteDictionary.Add (GetSpriteKey (TileKind.special_colorcube, TileColorInfo.none), OverlayColorCube);

		// These two overlay entries use color values as slots. GetOverlaySprite reads
		// DurableLightObject by casting count to the color, so they are found only when count
		// equals the numeric value of those colors.
		m_overlaySpriteDictionary.Add (GetSpriteKey (TileKind.DurableLightObject, TileColorInfo.random), DurableLightObject1);
		m_overlaySpriteDictionary.Add (GetSpriteKey (TileKind.DurableLightObject, TileColorInfo.MyMelody), DurableLightObject2);


		// Wrap layers are stored by count 0..2 in the base table.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UpperlayerWrap, TileColorInfo.none, 0), UpperlayerWrap1);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UpperlayerWrap, TileColorInfo.none, 1), UpperlayerWrap2);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UpperlayerWrap, TileColorInfo.none, 2), UpperlayerWrap3);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.Fence, TileColorInfo.none), Fence);

		// UnderlayerObject entries reuse the color values as selectors for the numbered sprites,
		// one per color value.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerBoard, TileColorInfo.none), UnderlayerBoard);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.none), UnderlayerObject);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.random), UnderlayerObject21);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.MyMelody), UnderlayerObject12);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.Keroppi), UnderlayerObject22);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.TuxedoSam), UnderlayerObject32);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.XO), UnderlayerObject23);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.Purin), UnderlayerObject33);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerObject, TileColorInfo.Kitty), UnderlayerObject44);

		// The sizeID order does not follow the field order: 0 is OneXOne, 1 TwoXOne, 2 OneXTwo, 3
		// TwoXTwo, 4 ThreeXTwo, 5 TwoXThree, 6 ThreeXThree and 7 FourXFour, all with spriteID 0.
		// For example GetUnderlayObjectKey(5, 0) is 500 and finds TwoXThree.
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (0, 0), UnderlayerObjectOneXOne);
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (2, 0), UnderlayerObjectOneXTwo);
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (1, 0), UnderlayerObjectTwoXOne);
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (3, 0), UnderlayerObjectTwoXTwo);
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (5, 0), UnderlayerObjectTwoXThree);
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (4, 0), UnderlayerObjectThreeXTwo);
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (6, 0), UnderlayerObjectThreeXThree);
		m_underlaySpriteDictionary.Add (GetUnderlayObjectKey (7, 0), UnderlayerObjectFourXFour);

		// The conveyor count sets direction and turn: 0 right, 1 left, 2 up, 3 down, then 4 to 11
		// for the two-letter turning pieces in field order.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,0), ConveyorBeltRight);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,1), ConveyorBeltLeft);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,2), ConveyorBeltUp);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,3), ConveyorBeltDown);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,4), ConveyorBeltUR);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,5), ConveyorBeltUL);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,6), ConveyorBeltDR);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,7), ConveyorBeltDL);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,8), ConveyorBeltRU);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,9), ConveyorBeltLU);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,10), ConveyorBeltRD);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ConveyorBelt, TileColorInfo.none,11), ConveyorBeltLD);

		// TileKind.Blank is a different kind from TileKind.none and gets the invisible obstacle
		// sprite, not TileBlank.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.Blank, TileColorInfo.none), ObstacleInvisible);


		// Lever count 0 is up and 1 is down, while Switch count 0 is off and 1 is on; the Switch
		// order is the reverse of the field declarations.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.Lever, TileColorInfo.none,0), LeverUp);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.Lever, TileColorInfo.none,1), LeverDown);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.Switch, TileColorInfo.none,0), SwitchOff);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.Switch, TileColorInfo.none,1), SwitchOn);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerItemMaker, TileColorInfo.none), UnderlayerItemMaker);
		// ItemMaker count picks the facing: 0 right, 1 left, 2 up, 3 down.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ItemMaker, TileColorInfo.none,0), ItemMakerRight);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ItemMaker, TileColorInfo.none,1), ItemMakerLeft);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ItemMaker, TileColorInfo.none,2), ItemMakerUp);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.ItemMaker, TileColorInfo.none,3), ItemMakerDown);

		// The colorless changer uses obstacle_locationChanger, while the colored ones use
		// normal_locationChanger, so the two lookups need different kinds.
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.obstacle_locationChanger, TileColorInfo.none), NormalLocationChanger);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_locationChanger, TileColorInfo.random), ColorLocationChangerRandom);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_locationChanger, TileColorInfo.MyMelody), ColorLocationChangerMyMelody);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_locationChanger, TileColorInfo.Keroppi), ColorLocationChangerKeroppi);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_locationChanger, TileColorInfo.TuxedoSam), ColorLocationChangerTuxedoSam);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_locationChanger, TileColorInfo.XO), ColorLocationChangerXO);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_locationChanger, TileColorInfo.Purin), ColorLocationChangerPurin);
		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.normal_locationChanger, TileColorInfo.Kitty), ColorLocationChangerKitty);

		m_baseSpriteDictionary.Add (GetSpriteKey (TileKind.UnderlayerHoney, TileColorInfo.none), UnderlayerHoney);

	}

	public override void Destroy ()
	{
	}

	private IEnumerator loadTileSprites()
	{
		return null;
	}

	/// <summary>
	/// Normalizes the request to match how Initialize stored each kind, then looks it up in the
	/// base table. A miss, or an unassigned field, gives null.
	/// </summary>
	public Sprite GetBaseSprite (TileKind kind, TileColorInfo color, int count = 0) 
	{
		// Returns the field directly, without the table, so this one case works even before
		// Initialize.
		if (kind == TileKind.none) return TileBlank;
		// A negative count is clamped to 0, so for example count -1 finds the first-stage entry.
		if (count < 0) count = 0;
		// These kinds are stored only under color none, so any requested color is dropped.
		// special_colorcube is not in this list because it has colored entries.
		if (kind == TileKind.special_bomb ||
			kind == TileKind.special_vertical ||
			kind == TileKind.special_horizontal ||

			kind == TileKind.NormalLightObject ||

			kind == TileKind.Ice ||
			kind == TileKind.DurableLightObject ||
			kind == TileKind.MergeObject ||
			kind == TileKind.MultilayeredLightObject ||
			kind == TileKind.ObjectMaker ||
			kind == TileKind.IceMaker)   
		{
			color = TileColorInfo.none;
		}

		// Timebomb entries exist only at count 0, so any count passed in would otherwise miss.
		if (kind == TileKind.normal_timebomb)
			count = 0;

		// For example MergeObject with any color and count 2 becomes key MergeObject*10000 +
		// none*100 + 2, which is the MergeObject3 entry.
		int dictionaryKey = GetSpriteKey (kind, color, count);

		Sprite spriteFound = null;
		if (m_baseSpriteDictionary.TryGetValue (dictionaryKey, out spriteFound))
		{
		}

		return spriteFound;
	}

	/// <summary>
	/// Looks in the overlay table only. Unlike GetBaseSprite, TileKind.none gives null instead of
	/// TileBlank.
	/// </summary>
	public Sprite GetOverlaySprite (TileKind kind, TileColorInfo color, int count = 0) 
	{
		if (kind == TileKind.none) return null;
		// The special overlay entries are stored under color none, so the requested color is
		// dropped.
		if (kind == TileKind.special_bomb ||
			kind == TileKind.special_horizontal ||
			kind == TileKind.special_vertical ||
			kind == TileKind.special_colorcube 
			
			) {
			color = TileColorInfo.none;
		}

		// Vertical has no overlay entry of its own and shares the horizontal missile overlay.
		if (kind == TileKind.special_vertical)
			kind = TileKind.special_horizontal;

		int dictionaryKey;

		Sprite spriteFound = null; 
		

		// Kinds that Tile.IsMultiTile accepts get no overlay from this method; GetMultiTileSprite
		// serves them.
		if (Tile.IsMultiTile (kind)) {
			
			return null;
		}

		// For these layered kinds, count takes the place of color in the key and the real color is
		// ignored.
		if (kind == TileKind.MultilayeredHeavyObject ||
			kind == TileKind.DurableLightObject ||
			kind == TileKind.MergeObject ||
			kind == TileKind.UpperlayerWrap ||
			kind == TileKind.MultilayeredLightObject) {
			// For example count 2 gives key kind*10000 + 2*100; any entry for these kinds must be
			// added under the color whose numeric value equals that count.
			dictionaryKey = GetSpriteKey (kind, (TileColorInfo)count);
			if (!m_overlaySpriteDictionary.TryGetValue (dictionaryKey, out spriteFound))
			{
				return null;
			}
			

			return spriteFound;
		}	 

		// All other kinds look up with count 0, so only the color selects the entry.
		dictionaryKey = GetSpriteKey (kind, color);
		if (m_overlaySpriteDictionary.TryGetValue (dictionaryKey, out spriteFound))
		{
		}

		return spriteFound;
	}

	/// <summary>
	/// Answers only multi-tile kinds and keys them by kind and color; the count argument is
	/// accepted but not used in the key.
	/// </summary>
	public Sprite GetMultiTileSprite (TileKind kind, TileColorInfo color, int count = 0) 
	{
		if (kind == TileKind.none) return null;

		if (!Tile.IsMultiTile (kind)){			
			return null;
			}

		int dictionaryKey = GetSpriteKey (kind, color);

		Sprite spriteFound = null;
		if (!m_multiTileSpriteDictionary.TryGetValue (dictionaryKey, out spriteFound))
		{
			return null;
		}


		return spriteFound;
	}

	/// <summary>
	/// Static, so callers can build the same key without the singleton. For example sizeID 3 and
	/// spriteID 0 give 300. spriteID must stay below 100 to avoid overlapping the next size.
	/// </summary>
	public static int GetUnderlayObjectKey (int sizeID, int spriteID) {
		return sizeID * 100 + spriteID;
	}

	/// <summary>
	/// Looks in the underlay size table with no argument checks; an unknown size or sprite ID gives
	/// null.
	/// </summary>
	public Sprite GetUnderlayObjectSprite (int sizeID, int spriteID)
	{
		Sprite spriteFound = null;
		if (m_underlaySpriteDictionary.TryGetValue (GetUnderlayObjectKey (sizeID, spriteID), out spriteFound))
		{
		}

		return spriteFound;
	}

	/// <summary>
	/// These two sprites come straight from their fields, so this works whether or not Initialize
	/// has run.
	/// </summary>
	public Sprite GetConveyorBeltPortalSprite (bool isIn)
	{
		if (isIn) return ConveyorBeltPortalIN;
		else return ConveyorBeltPortalOUT;
	}
}
