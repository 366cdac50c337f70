/*
 * Represents one board cell: its grid position, kind, color, a counter whose meaning depends on
 * the kind, and the scene object that draws it. Most members are predicates that sort TileKind
 * values into capability groups (touchable, mixable, shufflable, droppable, freezable, skill
 * target) for other game code to query. Destroy drives visual removal. It first calls
 * PlayDestroyFX for sound and kind-specific effects, then uses the returned DestroyType and the
 * clear-condition checker to decide the animation. Either the tile itself or a trail particle can
 * fly along a DOTween path to the goal image and update the game goal when it arrives.
 * Check/Uncheck and RecordCurrentState store per-tile scratch state that callers set and read back
 * themselves.
 */
using UnityEngine;
using DG.Tweening;
using PelbeLor.Library;

public class Tile
{
	/// <summary>
	/// Row and column are exchanged by Swap; nothing in this class keeps them in step with the
	/// linked GameObject's position.
	/// </summary>
	public int m_row = 0;
	public int m_column = 0;
	public TileKind m_kind;
	public TileColorInfo m_colorInfo;
	/// <summary>
	/// The meaning depends on the kind. For layered kinds it is remaining layers, read by
	/// HasMultiLife and PlayDestroyFX; for multi tiles it is the key into
	/// GameManager.m_multiTileDict.
	/// </summary>
	public int m_count = 0;
	public bool waitForDestroy = false;
	public int destroySequence;
	public bool destroyByCube = false;
	public int cubeSequenceNum = 0;
	/// <summary>
	/// Destroy returns early when this is null, but DestroyImmediately, SetOverlayOff and MoveTo
	/// dereference it without a check.
	/// </summary>
	public GameObject m_linkedGameObject;
	public bool touchedByOtherItem = false;

	/// <summary>
	/// Written only by RecordCurrentState; count and position are not part of the snapshot.
	/// </summary>
	public TileKind m_prevKind;
	public TileColorInfo m_prevColorInfo;

	/// <summary>
	/// Scratch flag, set by Check and cleared by Uncheck; no other method here changes it, so
	/// callers must clear it between passes.
	/// </summary>
	private bool m_alreadyChecked = false;

	public bool AlreadyChecked
	{
		get
		{
			return m_alreadyChecked;
		}
	}

	public void Check()
	{
		m_alreadyChecked = true;
	}

	public void Uncheck()
	{
		m_alreadyChecked = false;
	}

	public static TileColorInfo GetRandomColor()
	{		
		// Unity's integer Random.Range excludes the upper bound, so this yields one of the six
		// enum values 2 through 7.
		return (TileColorInfo)(Random.Range (2, 8));
	}

	public TileKind destroyedBy;

	/// <summary>
	/// Destroy target gameObject.
	/// </summary>
	/// <param name="destroyBY">destroyBY is for using special tiles</param>
	public void Destroy(DestroyBy destroyBY = DestroyBy.Default)
	{
		// With no linked object, nothing runs, not even PlayDestroyFX, so no sound or effect is
		// played.
		if(m_linkedGameObject == null)
			return;
		
		var animator = m_linkedGameObject.GetComponent<Animator>();

		// Called before any branching, so sound and kind effects always play once a linked object
		// exists, even on the early-return paths below.
		DestroyType destroyType = PlayDestroyFX();

		/* Fly to goal if goal image present with clear condition effect (normal destroy) */
		UIGame ingameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
		// Asks the clear-condition checker whether this tile counts toward the level goal; this
		// decides whether anything flies to the goal image.
		bool checkClear = GameManager.Instance.m_clearConditionChecker.NeedThisTile(this);
		// Items are forced to JustDestroy, so they never fly as the tile itself. If checkClear is
		// true they still reach the trail-particle path further down.
		if(IsItem())
		{
			destroyType = DestroyType.JustDestroy;
		}
		// The tile itself flies only when the type is one of the CheckClearCondition results and
		// the goal needs the tile. CustomEffect results also qualify here, so MergeObject can fly.
		if(destroyType != DestroyType.JustDestroy && checkClear)
		{			
			// Clears the overlay before flight, unless SetOverlayOff keeps it because the tile has
			// layered life or a unique overlay.
			SetOverlayOff();

			Vector3 goalImagePosition = (ingameUI == null? Vector3.zero : ingameUI.GetGoalImagePosition(this));

			// Vector3.zero is the "no goal image" result when the game UI is missing; the tile is
			// then destroyed in place below.
			if(goalImagePosition != Vector3.zero)
			{		
				// Resets animator layer 1 to the idle color state and clears Pressed before the
				// flight decision.
				animator.Play(AnimatorHash.IdleColor, 1);
				animator.SetBool(AnimatorHash.Pressed, false);

				// A normal tile destroyed by item creation stops here, after the reset. It gets no
				// flight, no Destroy animation and no goal update from this method.
				if (destroyBY == DestroyBy.ItemCreation && m_kind == TileKind.normal)
				{
					return;
				}
				// SuperOrb destruction plays only the Destroy animation: no flight and no goal
				// update.
				if (destroyBY == DestroyBy.SuperOrb)
				{
					animator.Play(AnimatorHash.Destroy);
					return;
				}

				var tile1 = m_linkedGameObject.GetComponent<TileView>();
				// Moves the sprite to the "FlyingTile" sorting layer for the flight.
				tile1.SetSortingLayer("FlyingTile");
				tile1.TurnOnEffect();


				Vector3 targetPosition = goalImagePosition;

				// The path has two points, a random waypoint and then the goal. The CatmullRom
				// curve passes through both over 0.7 seconds with InOutQuart easing.
				Vector3 random_waypoint = TileUtility.GetRandomWaypoint(m_linkedGameObject.transform.position, targetPosition);
				
				// Kills running tweens on the transform without completing them, so an earlier
				// move cannot keep driving the object during the flight.
				m_linkedGameObject.transform.DOKill(false);
				// The goal counter is updated only on arrival, 0.7 seconds later. On completion
				// the object is disabled through SendMessage, UpdateGameGoal is called with
				// none/none, and a goal effect plays at the target.
				m_linkedGameObject.transform.DOPath(new Vector3[2] { random_waypoint, targetPosition }, 0.7f, PathType.CatmullRom).SetEase(Ease.InOutQuart).OnComplete(
					() =>
					{
						m_linkedGameObject.SendMessage("Disable");
						ingameUI.UpdateGameGoal(TileKind.none, TileColorInfo.none);
						EffectManager.Instance.ShowEffect(EffectType.GoalEffect, goalImagePosition);
						
					}
				);

				// Starts the flying animation and an explosion at the starting point. Returning
				// skips the Destroy animation below.
				animator.Play(AnimatorHash.Flying);
				EffectManager.Instance.ShowEffect(EffectType.NormalExplosion, m_linkedGameObject.transform);
				return;
			}
		}
		
		// From here on the tile did not fly, either because it is not needed for the goal, because
		// there is no goal image, or because PlayDestroyFX asked for plain destruction.
		animator.Play(AnimatorHash.Destroy);

		// CustomEffect results (MergeObject, or DurableLightObject with count above 0) already
		// showed their effect in PlayDestroyFX, so the default explosion and trail are skipped.
		if(destroyType != DestroyType.CheckClearConditionWithCustomEffect)
		{
			//TileKind == MergeObject =>  배경이펙트를 생성해주는 곳이 따로 있으니, default effect 안띄어준다.
			if(m_kind == TileKind.MergeObject)
				return;

			// Same early stop as in the flight branch, applied here when no goal image was found
			// or the tile is not needed.
			if (destroyBY == DestroyBy.ItemCreation && m_kind == TileKind.normal)
			{
				return;
			}

			if(destroyBY == DestroyBy.SuperOrb)
			{
				animator.Play(AnimatorHash.Destroy);
				return;
			}
			
			// Reached by normal-effect tiles that did not fly and by every JustDestroy tile,
			// including items.
			EffectManager.Instance.ShowEffect(EffectType.DefaultExplosion, m_linkedGameObject.transform);
			// A JustDestroy tile needed for the goal (for example an item, Ice or a light object)
			// stays in place and plays Destroy. A TrailParticle effect object flies the same kind
			// of path instead and updates the goal when it arrives.
			if(destroyType == DestroyType.JustDestroy && checkClear)
			{
				GameObject effect = EffectManager.Instance.ShowEffect(EffectType.TrailParticle, m_linkedGameObject.transform);
				
				// Recomputed here because the earlier goal position belongs to the flight branch
				// only.
				Vector3 goalImagePosition = (ingameUI == null? Vector3.zero : ingameUI.GetGoalImagePosition(this));

				Vector3 targetPosition = goalImagePosition;

				Vector3 random_waypoint = TileUtility.GetRandomWaypoint(m_linkedGameObject.transform.position, targetPosition);
				
				effect.transform.DOPath(new Vector3[2] { random_waypoint, targetPosition }, 0.7f, PathType.CatmullRom).SetEase(Ease.InOutQuart).OnComplete(
					() =>
					{
						effect.SendMessage("Disable");
						ingameUI.UpdateGameGoal(TileKind.none, TileColorInfo.none);
						EffectManager.Instance.ShowEffect(EffectType.GoalEffect, goalImagePosition);
					}
				);
			}
		}
	}

	/// <summary>
	/// Plays only the Destroy animation, with no sound, effect or goal update. It uses the
	/// TileView's animator rather than a component lookup on the object.
	/// </summary>
	public void DestroyImmediately()
	{
		TileView tView = m_linkedGameObject.GetComponent<TileView>();
		if(tView == null)
			return;
		Animator animator = tView.m_animator;

		if(animator != null)
			animator.Play(AnimatorHash.Destroy);
	}

	public void Swap(Tile tile)
	{
		// Only grid coordinates are exchanged; kinds, colors and GameObjects stay put. Example:
		// this at (1,2) and tile at (3,4) end as (3,4) and (1,2).
		int tempRow = tile.m_row;
		int tempColumn = tile.m_column;
		tile.m_row = m_row;
		tile.m_column = m_column;
		m_row = tempRow;
		m_column = tempColumn;
	}

	public bool CanDestroyByColorCube(TileColorInfo color)
	{
		// A none color never matches, even a tile whose color is also none.
		if(color == TileColorInfo.none)
			return false;

		// Only the four normal kinds can match; items and obstacles of the same color return
		// false.
		if(this.IsNormalTile())
		{
			if(m_colorInfo == color)
				return true;
		}

		return false;
	}

	public bool CanDestroy()
	{	/* 색변환 블럭, 봉봉, 배경, 이블럭은 못 부숨 */
		// Works as a deny-list: every kind not named here, including any added later, is
		// destroyable.
		if(m_kind == TileKind.DropObject ||
		   m_kind == TileKind.IceMaker ||
		   m_kind == TileKind.Blank ||
		   m_kind == TileKind.BlockMaker)
			return false;
		
		return true;
	}

	public bool CanTouchable()
	{	/* 광선, 아이스, 봉봉, 빈칸, 마법상자는 못 터치함 */
		// The same twelve kinds are excluded by CanMix. Multi tiles, generators and switches are
		// also rejected.
		if(m_kind == TileKind.NormalLightObject ||
		   m_kind == TileKind.MultilayeredHeavyObject ||
		   m_kind == TileKind.DropObject ||
		   m_kind == TileKind.Ice ||
		   m_kind == TileKind.DurableLightObject ||
		   m_kind == TileKind.MagicBox ||
		   m_kind == TileKind.ColorLightObject ||
		   m_kind == TileKind.MultilayeredLightObject ||
		   m_kind == TileKind.Blank ||
		   m_kind == TileKind.obstacle_locationChanger ||
		   m_kind == TileKind.BlockMaker ||
		   m_kind == TileKind.SinglelayeredHeavyObject)
		{
			return false;
		}
		
		if(IsMultiTile())
			return false;
		
		if(IsGenerator())
			return false;

		if (IsSwitch())
			return false;
		
		return true;
	}

	public bool CanMix()
	{	/* 광선, 아이스, 봉봉, 색변환블럭은 못 믹스 함 */
		// Identical to CanTouchable; any change to one list has to be repeated in the other.
		if(m_kind == TileKind.MultilayeredHeavyObject ||
		   m_kind == TileKind.NormalLightObject ||
		   m_kind == TileKind.DropObject ||
		   m_kind == TileKind.Ice ||
		   m_kind == TileKind.DurableLightObject ||
		   m_kind == TileKind.MagicBox ||
		   m_kind == TileKind.ColorLightObject ||
		   m_kind == TileKind.MultilayeredLightObject ||
		   m_kind == TileKind.Blank ||
		   m_kind == TileKind.obstacle_locationChanger ||
		   m_kind == TileKind.BlockMaker ||
		   m_kind == TileKind.SinglelayeredHeavyObject)
		{
			return false;
		}
		
		if(IsMultiTile())
			return false;
		
		if(IsGenerator())
			return false;

		if (IsSwitch())
			return false;

		return true;
	}

	public bool CanShuffle()
	{	/* 광선, 아이스, 봉봉, 머지 블럭, 색변환, 멀티블럭, 비공개퀘, 생산기, 아이템, 스위치는 못 섞음 */
		// Adds MergeObject and every IsItem kind to the CanMix exclusions, so items keep their
		// board position during a shuffle.
		if(m_kind == TileKind.MultilayeredHeavyObject ||
		   m_kind == TileKind.NormalLightObject ||
		   m_kind == TileKind.DropObject ||
		   m_kind == TileKind.Ice ||
		   m_kind == TileKind.DurableLightObject ||
		   m_kind == TileKind.MagicBox ||
		   m_kind == TileKind.MergeObject ||
		   m_kind == TileKind.ColorLightObject ||
		   m_kind == TileKind.MultilayeredLightObject ||
		   m_kind == TileKind.Blank ||
		   m_kind == TileKind.obstacle_locationChanger ||
		   m_kind == TileKind.BlockMaker ||
		   m_kind == TileKind.SinglelayeredHeavyObject)
		{
			return false;
		}

		if (IsMultiTile())
			return false;

		if (IsGenerator())
			return false;

		if (IsItem())
			return false;

		if (IsSwitch())
			return false;

		return true;
	}

	public bool IsDestroyWithoutMove()
	{
		// These obstacle kinds and multi tiles return true. DropObject, DurableLightObject, Blank
		// and BlockMaker are not in the list and return false.
		if(m_kind == TileKind.NormalLightObject
		   || m_kind == TileKind.MultilayeredHeavyObject
		   || m_kind == TileKind.Ice
		   || m_kind == TileKind.MagicBox
		   || m_kind == TileKind.ColorLightObject
		   || m_kind == TileKind.MultilayeredLightObject
		   || m_kind == TileKind.obstacle_locationChanger
		   || m_kind == TileKind.SinglelayeredHeavyObject)
		{
			return true;
		}
		
		if(IsMultiTile())
			return true;
		
		return false;
	}

	public bool IsDropableTile()
	{
		// Allow-by-default. DropObject, light objects and MagicBox are droppable; only the named
		// blockers, multi tiles, generators, switches and BlockMaker are not.
		if(m_kind == TileKind.Blank
		   || m_kind == TileKind.Ice
		   || m_kind == TileKind.MultilayeredHeavyObject
		   || m_kind == TileKind.SinglelayeredHeavyObject)
			return false;
		
		if(IsMultiTile())
			return false;
		
		if(IsGenerator())
			return false;

		if (IsSwitch())
			return false;

		if (m_kind == TileKind.BlockMaker)
			return false;

		return true;
	}

	public bool CanFreeze()
	{
		// Only the four basic special kinds are excluded here; item kinds such as
		// special_supercube are not in the switch and can freeze.
		switch(m_kind)
		{
		case TileKind.special_horizontal:
		case TileKind.special_vertical:
		case TileKind.special_bomb:
		case TileKind.special_colorcube:
		case TileKind.DropObject:
		case TileKind.NormalLightObject:
		case TileKind.MultilayeredHeavyObject:
		case TileKind.Ice:
		case TileKind.DurableLightObject:
		case TileKind.MagicBox:
		case TileKind.MergeObject:
		case TileKind.ColorLightObject:
		case TileKind.MultilayeredLightObject:
		case TileKind.Blank:
		case TileKind.obstacle_locationChanger:
		case TileKind.SinglelayeredHeavyObject:
			return false;
		}
		
		if(IsMultiTile())
			return false;
		
		if(IsGenerator())
			return false;

		if (IsSwitch())
			return false;

		if (m_kind == TileKind.BlockMaker)
			return false;

		return true;
	}

	public bool HasMultiLife()
	{
		// Heavy and multilayered light objects use >= 0, so a count of 0 still has life. Durable
		// and merge objects need > 0. Example: MultilayeredLightObject at 0 gives true;
		// DurableLightObject at 0 gives false.
		if(m_kind == TileKind.MultilayeredHeavyObject && m_count >= 0)
		{
			return true;
		}
		if(m_kind == TileKind.DurableLightObject && m_count > 0)
		{
			return true;
		}
		if(m_kind == TileKind.MergeObject && m_count > 0)
		{
			return true;
		}
		if(m_kind == TileKind.MultilayeredLightObject && m_count >= 0)
		{
			return true;
		}
		// For multi tiles, m_count is the key into m_multiTileDict, and life lasts while that
		// entry's collection is non-empty.
		if(IsMultiTile() && GameManager.Instance.m_multiTileDict[m_count].Count > 0)
		{
			return true;
		}

		return false;
	}

	public static bool IsItem(TileKind kind)
	{
		// Matches the instance IsItem except for etc_missile: Tile.IsItem(TileKind.etc_missile) is
		// false while the instance version returns true.
		switch(kind)
		{
		/* special tile */
		case TileKind.special_horizontal:
		case TileKind.special_vertical:
		case TileKind.special_bomb:
		case TileKind.special_colorcube:

		/* item */
		case TileKind.special_supercube:
		case TileKind.special_missilecube:
		case TileKind.special_bombcube:
		case TileKind.special_superbomb:
		case TileKind.special_cross:
		case TileKind.special_bombmissile:
			return true;

		default:
			return false;
		}
	}

	public bool IsItem()
	{
		switch(m_kind)
		{
		/* special tile */
		case TileKind.special_horizontal:
		case TileKind.special_vertical:
		case TileKind.special_bomb:
		case TileKind.special_colorcube:

		/* item */
		case TileKind.special_supercube:
		case TileKind.special_missilecube:
		case TileKind.special_bombcube:
		case TileKind.special_superbomb:
		case TileKind.special_cross:
		case TileKind.special_bombmissile:
		/* skill object*/
		case TileKind.etc_missile:
			return true;
			
		default:
			return false;
		}
	}

	public bool IsSpawnAnotherTileAfterDestroy()
	{
		if(m_kind == TileKind.MagicBox)
			return true;

		return false;
	}

	/*
	 * Tile Kind가 여러가지인데 Overlay가 동시에 나와도 되는 예외적인 경우를 하드코딩.
	 */
	public bool HasUniqueOverlay()
	{
		if(m_kind == TileKind.MergeObject || m_kind == TileKind.normal_timebomb)
			return true;

		return false;
	}

	/* 모두 파괴하는 도중에 버블도 같이 파괴함. */
	public bool IsDestroyBubbleToo()
	{
		// Includes etc_missile through the instance IsItem.
		if(IsNormalTile())
			return true;
		
		if(m_kind == TileKind.MergeObject || IsItem())
			return true;
		
		return false;
	}

	public bool IsGenerator()
	{
		// BlockMaker is not a generator here, which is why several predicates reject it
		// separately.
		switch(m_kind)
		{
		case TileKind.ObjectMaker:
		case TileKind.IceMaker:
		case TileKind.BalloonMaker:
		case TileKind.WrapMaker:
		case TileKind.UnderlayerItemMaker:
		case TileKind.ItemMaker:
			return true;
		}
		return false;
	}

	public bool CanColorChange()
	{
		// Same three kinds as CanTransform and CanTransformBySkill. normal_locationChanger passes
		// IsNormalTile but is not included here.
		switch(m_kind)
		{
		case TileKind.normal:
		case TileKind.normal_colorchanger:
		case TileKind.normal_timebomb:
			return true;
		}
		return false;
	}

	public void SetOverlayOff()
	{
		TileView tView = m_linkedGameObject.GetComponent<TileView>();
		if(tView == null)
			return;

		// Layered tiles and unique-overlay kinds keep their overlay; every other tile has it
		// cleared to null.
		if(HasMultiLife() || HasUniqueOverlay())
			return;

		tView.SetOverlay(null);
	}

	public void MoveTo(Vector3 position, float duration, Ease easeType, bool disable = false)
	{
		// With disable set, the object receives "Disable" when the tween completes. Existing
		// tweens are not killed first, unlike in Destroy.
		if(disable)
		{
			m_linkedGameObject.transform.DOLocalMove(position, duration)
				.SetEase(easeType)
					.OnComplete(
						() =>
						{
							m_linkedGameObject.SendMessage("Disable");
						}
					);
		}
		else
		{
			m_linkedGameObject.transform.DOLocalMove(position, duration)
				.SetEase(easeType);
		}
	}

	public DestroyType PlayDestroyFX()
	{
		// Kinds not handled below fall through to CheckClearConditionWithDefaultEffect. Normal
		// tiles get their sound and this default; other kinds get no sound or effect here.
		if(m_kind == TileKind.normal)
		{
			SoundManager.Instance.PlayFX(SoundType.BlockNormal);
		}
		else if(m_kind == TileKind.Ice)
		{
			SoundManager.Instance.PlayFX(SoundType.BlockIce);
			EffectManager.Instance.ShowEffect(EffectType.IceExplosion, m_linkedGameObject.transform);
			return DestroyType.JustDestroy;
		}
		else if(m_kind == TileKind.NormalLightObject || m_kind == TileKind.ColorLightObject)
		{
			SoundManager.Instance.PlayFX(SoundType.BlockBalloon);
			EffectManager.Instance.ShowEffect(EffectType.NormalLightObjectExplosion, m_linkedGameObject.transform);
			return DestroyType.JustDestroy;
		}
		else if(m_kind == TileKind.MultilayeredHeavyObject)
		{
			// A heavy object with no life left (count below 0) returns the default type without
			// sound or effect.
			if(!HasMultiLife())
			{
				return DestroyType.CheckClearConditionWithDefaultEffect;
			}

			SoundManager.Instance.PlayFX(SoundType.BlockDice);

			// Each color gets its own effect; any other color uses the generic heavy-object
			// explosion.
			if (m_colorInfo == TileColorInfo.MyMelody)
			{
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredHeavyObjectExplosionMyMelody, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.Keroppi)
			{
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredHeavyObjectExplosionKeroppi, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.Kitty)
			{
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredHeavyObjectExplosionKitty, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.Purin)
			{
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredHeavyObjectExplosionPurin, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.TuxedoSam)
			{
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredHeavyObjectExplosionTuxedoSam, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.XO)
			{
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredHeavyObjectExplosionXO, m_linkedGameObject.transform);
			}
			else
			{
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredHeavyObjectExplosion, m_linkedGameObject.transform);
			}
			return DestroyType.JustDestroy;
		}
		else if(m_kind == TileKind.MultilayeredLightObject)
		{
			// Sound and effect play only at counts 1 and 0. Every count falls through to the
			// default type, so this tile can still fly to the goal.
			if(m_count == 1)
			{
				SoundManager.Instance.PlayFX(SoundType.BlockWatermelon2);
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredLightObjectExplosion3, m_linkedGameObject.transform);
			}
			else if(m_count == 0)
			{
				SoundManager.Instance.PlayFX(SoundType.BlockWatermelon1);
				EffectManager.Instance.ShowEffect(EffectType.MultilayeredLightObjectExplosion2, m_linkedGameObject.transform);
			}
		}
		else if(m_kind == TileKind.SinglelayeredHeavyObject)
		{
			SoundManager.Instance.PlayFX(SoundType.BlockRock);

			if(m_colorInfo == TileColorInfo.Keroppi)
			{
				EffectManager.Instance.ShowEffect(EffectType.SinglelayeredHeavyObjectExplosionKeroppi, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.Kitty)
			{
				EffectManager.Instance.ShowEffect(EffectType.SinglelayeredHeavyObjectExplosionKitty, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.MyMelody)
			{
				EffectManager.Instance.ShowEffect(EffectType.SinglelayeredHeavyObjectExplosionMyMelody, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.Purin)
			{
				EffectManager.Instance.ShowEffect(EffectType.SinglelayeredHeavyObjectExplosionPurin, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.TuxedoSam)
			{
				EffectManager.Instance.ShowEffect(EffectType.SinglelayeredHeavyObjectExplosionTuxedoSam, m_linkedGameObject.transform);
			}
			else if(m_colorInfo == TileColorInfo.XO)
			{
				EffectManager.Instance.ShowEffect(EffectType.SinglelayeredHeavyObjectExplosionXO, m_linkedGameObject.transform);
			}
			else
			{
				EffectManager.Instance.ShowEffect(EffectType.SinglelayeredHeavyObjectExplosion, m_linkedGameObject.transform);
			}
			return DestroyType.JustDestroy;
		}
		else if(m_kind == TileKind.DurableLightObject)
		{
			// Count 1 plays the second sound and any other count the first. Only counts above 0
			// show an effect and return CustomEffect; count 0 or below falls through to the
			// default type.
			if(m_count == 1)
			{
				SoundManager.Instance.PlayFX(SoundType.BlockChestnut2);
			}
			else
			{
				SoundManager.Instance.PlayFX(SoundType.BlockChestnut1);
			}
			
			if(m_count > 0)
			{
				EffectManager.Instance.ShowEffect(EffectType.DurableLightObjectExplosion, m_linkedGameObject.transform);
				return DestroyType.CheckClearConditionWithCustomEffect;
			}
		}
		else if(m_kind == TileKind.MergeObject)
		{
			// Merge objects always return CustomEffect, so Destroy skips the default explosion for
			// them.
			if(m_count == 1)
			{
				SoundManager.Instance.PlayFX(SoundType.BlockShortcake2);
			}
			else
			{
				SoundManager.Instance.PlayFX(SoundType.BlockShortcake1);
			}
			EffectManager.Instance.ShowEffect(EffectType.MergeObjectExplosion, m_linkedGameObject.transform);
			return DestroyType.CheckClearConditionWithCustomEffect;
		}

		return DestroyType.CheckClearConditionWithDefaultEffect;
	}

	public static bool FollowNormalTileColor(TileKind kind)
	{
		// Only these two kinds take their color from normal tiles.
		if(kind == TileKind.ColorLightObject || kind == TileKind.special_colorcube)
			return true;

		return false;
	}

	public bool IsMultiTile()
	{
		return IsMultiTile(m_kind);
	}

	public bool IsBackgroundShowMultiTile()
	{
		// True for every kind except obstacle_testboss, including kinds that are not multi tiles
		// at all.
		if(m_kind == TileKind.obstacle_testboss)
			return false;

		return true;
	}

	public static bool IsMultiTile(TileKind kind)
	{
		if(kind == TileKind.BigMultilayeredObject 
			|| kind == TileKind.obstacle_testboss)
			return true;
		
		return false;
	}

	public static bool GetMultiTileRowColumn(TileKind kind, out int row, out int column)
	{
		// Footprint in cells for the two multi-tile kinds: 2x2 and 4x4. Other kinds get -1 for
		// both outputs and false.
		if(kind == TileKind.BigMultilayeredObject)
		{
			row = 2;
			column = 2;
			return true;
		}
		else if(kind == TileKind.obstacle_testboss)
		{
			row = 4;
			column = 4;
			return true;
		}
		else
		{
			row = -1;
			column = -1;
			return false;
		}
	}
	
	public void RecordCurrentState()
	{
		// Snapshots kind and color only; row, column and count are not recorded.
		m_prevKind = m_kind;
		m_prevColorInfo = m_colorInfo;
	}

	public bool CanMakeIce()
	{
		// True for Ice itself as well as its maker.
		switch(m_kind)
		{
		case TileKind.Ice:
		case TileKind.IceMaker:
			return true;
		}
		return false;
	}

	public static bool CanMakeHoney(TileKind kind)
	{
		// UnderlayerHoney is the only honey-making kind.
		switch(kind)
		{
		case TileKind.UnderlayerHoney:
			return true;
		}
		return false;
	}

	/// <summary>
	/// 블럭들이 가지고 싶은 functionality를 물어본다.
	/// </summary>
	/// <returns>터질때 color하고 generation count가 바뀔 수 있나?</returns>
	public bool CanTransform()
	{
		switch(m_kind)
		{
		case TileKind.normal:
		case TileKind.normal_colorchanger:
		case TileKind.normal_timebomb:
			return true;
		}
		return false;
	}

	/// <summary>
	/// 커스텀 아이템들이 가지고 싶은 functionality를 물어본다.
	/// </summary>
	/// <returns>커스텀 아이템의 대상이 되는 타일인지 true/false</returns>
	public bool CanTransformBySkill()
	{
		switch(m_kind)
		{
		case TileKind.normal:
		case TileKind.normal_colorchanger:
		case TileKind.normal_timebomb:
			return true;
		}
		return false;
	}

	public static bool IsWrapperTileKind(TileKind kind)
	{
		// Fence and UpperlayerWrap are the two wrapper kinds.
		if (kind == TileKind.Fence || kind == TileKind.UpperlayerWrap)
			return true;
		return false;
	}

	public bool IsSwitch()
	{
		if (m_kind == TileKind.Lever || m_kind == TileKind.Switch)
			return true;

		return false;
	}

	public static bool IsSwitch(TileKind kind)
	{
		// Static twin of the instance IsSwitch, for callers holding only a kind.
		if (kind == TileKind.Lever || kind == TileKind.Switch)
			return true;

		return false;
	}
	
	public bool IsNormalTile()
	{
		// Four kinds count as normal, including normal_locationChanger, which the color-change and
		// transform checks leave out.
		if(m_kind == TileKind.normal 
		   || m_kind == TileKind.normal_colorchanger
		   || m_kind == TileKind.normal_timebomb
		   || m_kind == TileKind.normal_locationChanger)
			return true;

		return false;
	}

	/// <summary>
	/// 무시되는 블럭인가?
	/// 더미 아이템으로 생성된 GameObject용...
	/// </summary>
	/// <returns></returns>
	public bool IsIgnored()
	{
		// BlockMaker is the only ignored kind.
		if(m_kind == TileKind.BlockMaker)
			return true;

		return false;
	}

	/// <summary>
	/// nonTarget List보다는 target List가 갯수가 적기때문에
	/// 성능을 위해 target List M/T만 scanning하는 함수.
	/// </summary>
	/// <returns></returns>
	public bool IsTargetBySkill()
	{
		return IsTargetBySkill(m_kind);
	}

	public static bool IsTargetBySkill(TileKind kind)
	{
		// Thirteen kinds are skill targets. obstacle_testboss is a multi tile but is not among
		// them, while BigMultilayeredObject is.
		switch(kind)
		{
		case TileKind.NormalLightObject:
		case TileKind.ColorLightObject:
		case TileKind.UnderlayerBoard:
		case TileKind.SinglelayeredHeavyObject:
		case TileKind.MultilayeredHeavyObject:
		case TileKind.UpperlayerWrap:
		case TileKind.Fence:
		case TileKind.Ice:
		case TileKind.DurableLightObject:
		case TileKind.MultilayeredLightObject:
		case TileKind.MagicBox:
		case TileKind.BigMultilayeredObject:
		case TileKind.UnderlayerHoney:
			return true;
		}

		return false;
	}
}
