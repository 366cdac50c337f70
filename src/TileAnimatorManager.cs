/*
 * Maps each tile kind, colour and count to a RuntimeAnimatorController set in the inspector.
 * Initialize fills a dictionary keyed by GetAnimatorKey from the public controller fields.
 * GetAnimator looks up that key and falls back to the normal, colourless tile controller when the
 * key is missing or its controller is null. Initialize must run before any lookup, because the
 * dictionary starts empty and GetDefaultTileAnimator indexes it directly.
 */
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public class TileAnimatorManager : TMonoSingleton<TileAnimatorManager>
 {

	/// <summary>
	/// The key is built by GetAnimatorKey; the values are the controller fields below, copied in by
	/// Initialize.
	/// </summary>
	public Dictionary<int, RuntimeAnimatorController> m_animatorDictionary = new Dictionary<int,RuntimeAnimatorController>();
	
	//animator overwrite
	public RuntimeAnimatorController						m_normalTileAnimator;
	/// <summary>
	/// Each controller field is read once, in Initialize. Reassigning a field later does not change
	/// the dictionary.
	/// </summary>
	public RuntimeAnimatorController						m_normalMyMelodyAnimator;
	public RuntimeAnimatorController						m_normalKeroppiAnimator;
	public RuntimeAnimatorController						m_normalTuxedoSamAnimator;
	public RuntimeAnimatorController						m_normalXOAnimator;
	public RuntimeAnimatorController						m_normalPurinAnimator;
	public RuntimeAnimatorController						m_normalKittyAnimator;
	public RuntimeAnimatorController						m_conveyorBeltHorizontalAnimator;
	public RuntimeAnimatorController						m_conveyorBeltVerticalAnimator;
	public RuntimeAnimatorController						m_conveyorBeltCornerAnimator;
	public RuntimeAnimatorController						m_normalLightObjectAnimator;
	public RuntimeAnimatorController						m_colorLightObjectKeroppiAnimator;
	public RuntimeAnimatorController						m_colorLightObjectKittyAnimator;
	public RuntimeAnimatorController						m_colorLightObjectMyMelodyAnimator;
    public RuntimeAnimatorController						m_colorLightObjectPurinAnimator;
    public RuntimeAnimatorController						m_colorLightObjectTuxedoSamAnimator;
    public RuntimeAnimatorController						m_colorLightObjectXOAnimator;
	public RuntimeAnimatorController						m_underlayerBoardAnimator;
    public RuntimeAnimatorController						m_multilayeredLightObjectAnimator;
    public RuntimeAnimatorController						m_dropObjectPurinAnimator;
    /// <summary>
    /// Packs the three values into one int as kind*10000 + colour*100 + count. For example, a kind
    /// value of 3, colour 2 and count 5 give 30205. Keys stay distinct only while count is below
    /// 100 and colour below 100, since count 100 would equal colour+1 with count 0.
    /// </summary>
    private int GetAnimatorKey( TileKind kind,TileColorInfo color=TileColorInfo.none,int count=0 )
    {
        return (int)kind*10000 + (int)color*100 +count; 
    }
    public override void Destroy()
    {

    }
	/// <summary>
	/// Dictionary.Add throws ArgumentException on a repeated key, so this must run only once per
	/// instance.
	/// </summary>
	public override void Initialize()
	{
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.normal,TileColorInfo.none,0),m_normalTileAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.normal,TileColorInfo.Kitty,0),m_normalKittyAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.normal,TileColorInfo.Keroppi,0),m_normalKeroppiAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.normal,TileColorInfo.MyMelody,0),m_normalMyMelodyAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.normal,TileColorInfo.Purin,0),m_normalPurinAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.normal,TileColorInfo.TuxedoSam,0),m_normalTuxedoSamAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.normal,TileColorInfo.XO,0),m_normalXOAnimator);

		// Conveyor belt counts 0–1 use the horizontal controller, 2–3 the vertical one, and 4–11
		// the corner one. Any other count falls back to the default tile controller.
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,0),m_conveyorBeltHorizontalAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,1),m_conveyorBeltHorizontalAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,2),m_conveyorBeltVerticalAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,3),m_conveyorBeltVerticalAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,4),m_conveyorBeltCornerAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,5),m_conveyorBeltCornerAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,6),m_conveyorBeltCornerAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,7),m_conveyorBeltCornerAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,8),m_conveyorBeltCornerAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,9),m_conveyorBeltCornerAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,10),m_conveyorBeltCornerAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBelt,TileColorInfo.none,11),m_conveyorBeltCornerAnimator);
		
		// Portal conveyor belts register only counts 0–3, so count 4 and above get the default
		// tile controller.
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBeltPortal,TileColorInfo.none,0),m_conveyorBeltHorizontalAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBeltPortal,TileColorInfo.none,1),m_conveyorBeltHorizontalAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBeltPortal,TileColorInfo.none,2),m_conveyorBeltVerticalAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ConveyorBeltPortal,TileColorInfo.none,3),m_conveyorBeltVerticalAnimator);

		m_animatorDictionary.Add(GetAnimatorKey(TileKind.NormalLightObject,TileColorInfo.none,0),m_normalLightObjectAnimator);

		// Colour light objects are registered only with a colour. A colourless request falls back
		// to the default.
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ColorLightObject,TileColorInfo.Kitty,0),m_colorLightObjectKittyAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ColorLightObject,TileColorInfo.Keroppi,0),m_colorLightObjectKeroppiAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ColorLightObject,TileColorInfo.MyMelody,0),m_colorLightObjectMyMelodyAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ColorLightObject,TileColorInfo.Purin,0),m_colorLightObjectPurinAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ColorLightObject,TileColorInfo.TuxedoSam,0),m_colorLightObjectTuxedoSamAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.ColorLightObject,TileColorInfo.XO,0),m_colorLightObjectXOAnimator);

		m_animatorDictionary.Add(GetAnimatorKey(TileKind.UnderlayerBoard,TileColorInfo.none,0),m_underlayerBoardAnimator);
		// Counts 0–2 all share one controller, and count 3 or more falls back.
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.MultilayeredLightObject,TileColorInfo.none,0),m_multilayeredLightObjectAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.MultilayeredLightObject,TileColorInfo.none,1),m_multilayeredLightObjectAnimator);
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.MultilayeredLightObject,TileColorInfo.none,2),m_multilayeredLightObjectAnimator);
		// Only the Purin colour is registered for drop objects.
		m_animatorDictionary.Add(GetAnimatorKey(TileKind.DropObject,TileColorInfo.Purin,0),m_dropObjectPurinAnimator);

	}
	
	/// <summary>
	/// Throws KeyNotFoundException if Initialize has not filled the dictionary yet.
	/// </summary>
	private RuntimeAnimatorController GetDefaultTileAnimator()
	{
		return m_animatorDictionary[GetAnimatorKey( TileKind.normal, TileColorInfo.none,0)];
	}
	
	/// <summary>
	/// For example, (ConveyorBeltPortal, none, 5) is not in the map, so the default normal tile
	/// controller is returned.
	/// </summary>
	public RuntimeAnimatorController GetAnimator(TileKind kind,TileColorInfo color=TileColorInfo.none,int count=0)
	{
		RuntimeAnimatorController animator = null;
		if(!m_animatorDictionary.TryGetValue(GetAnimatorKey(kind,color,count),out animator))
		{
			animator = GetDefaultTileAnimator();
		}
		
		// Unity's == also treats unassigned or destroyed controllers as null, so an empty
		// inspector slot falls back too. The default itself can still be null if
		// m_normalTileAnimator is unassigned.
		if(animator == null)
		{
			animator = GetDefaultTileAnimator();
		}
		
		return animator;
	}
}
