/*
 * Tracks a level's remaining moves and its clear goals. The goals are a dictionary from a
 * kind-and-color key, built by ClearCondition.GetKey, to a remaining count. Initialize copies the
 * goals in, then the Add and Update methods lower matching counts as tiles, underlays, wrappers
 * and items are cleared. Goals stored under TileColorInfo.random are met by a colored tile of that
 * kind in any color. InfoChanger rewrites some tiles to no color first, so they reach color-free
 * keys. IsCleared and IsGameOver read the resulting state, and NeedThisTile asks whether a tile
 * still feeds a goal.
 */
using System.Collections.Generic;
using ProtoBufClientData;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class ClearConditionChecker
{
	/// <summary>
	/// An anti-cheat obscured int, so the move count is held encrypted in memory. Randomize re-keys
	/// it.
	/// </summary>
	private ObscuredInt m_remainMoves;
	private int m_realRemainMoves;
	public int RemainMoves
	{
		get {return m_remainMoves;}
		// Every assignment, including the decrement in MoveForward, also overwrites
		// m_originalRemainMoves. That field therefore follows the current value, not the starting
		// one.
		set
		{
			m_remainMoves = value;
			m_realRemainMoves = (value^444444);
			m_originalRemainMoves = value;
		}
	}

	public ClearCondition m_clearCondition;
	private int m_originalRemainMoves;


	/// <summary>
	/// Creates the goal holder on first use, calls Clear on it, and then adds each entry of the
	/// given condition. Only key/value pairs are copied, so later decrements change this checker's
	/// dictionary rather than the source's.
	/// </summary>
	public void Initialize(int initMoveCount, ClearCondition clearCondition)
	{
		RemainMoves = initMoveCount;
		if(null == m_clearCondition)
			m_clearCondition = new ClearCondition();
		m_clearCondition.Clear();
		foreach (var dict in clearCondition.m_clearConditionDictionary)
		{
			m_clearCondition.m_clearConditionDictionary.Add(dict.Key, dict.Value);
		}
	}

	/// <summary>
	/// Mutates the tile in place, and the caller keeps the change. Listed special, light, ice and
	/// merge kinds lose their color, and horizontal or vertical specials become etc_missile. For
	/// example, a red special_vertical ends as (etc_missile, none), which is the key
	/// AddMatchedItemResult uses for missiles.
	/// </summary>
	private void InfoChanger(Tile tile)
	{
		if(tile.m_kind == TileKind.NormalLightObject)
		{
			tile.m_colorInfo = TileColorInfo.none;
		}
		
		if(tile.m_kind == TileKind.special_horizontal || tile.m_kind == TileKind.special_vertical)
		{
			tile.m_colorInfo = TileColorInfo.none;
			tile.m_kind = TileKind.etc_missile;
		}

		if(tile.m_kind == TileKind.special_bomb)
		{
			tile.m_colorInfo = TileColorInfo.none;
		}

		if(tile.m_kind == TileKind.special_colorcube)
		{
			tile.m_colorInfo = TileColorInfo.none;
		}

		if(tile.m_kind == TileKind.Ice)
		{
			tile.m_colorInfo = TileColorInfo.none;
		}
		if(tile.m_kind == TileKind.DurableLightObject)
		{
			tile.m_colorInfo = TileColorInfo.none;
		}
		if(tile.m_kind == TileKind.MergeObject)
		{
			tile.m_colorInfo = TileColorInfo.none;
		}
	}

	/// <summary>
	/// Subtracts bulk item counts from the bomb, missile and cube goals, clamped at zero. A bomb
	/// goal of 2 with bombCount 5 becomes 0, and with bombCount 1 it becomes 1. Goals not present
	/// in the dictionary are left alone.
	/// </summary>
	public void AddMatchedItemResult(int bombCount, int missileCount, int cubeCount)
	{
		int bombCountKey = ClearCondition.GetKey((int)TileKind.special_bomb, (int)TileColorInfo.none);
		int missileCountKey = ClearCondition.GetKey((int)TileKind.etc_missile, (int)TileColorInfo.none);
		int cubeCountKey = ClearCondition.GetKey((int)TileKind.special_colorcube, (int)TileColorInfo.none);

		if(m_clearCondition.m_clearConditionDictionary.ContainsKey(bombCountKey))
		{
			if(m_clearCondition.m_clearConditionDictionary[bombCountKey] >= bombCount)
			{
				m_clearCondition.m_clearConditionDictionary[bombCountKey] -= bombCount;
			}
			else
			{
				m_clearCondition.m_clearConditionDictionary[bombCountKey] = 0;
			}
		}

		if(m_clearCondition.m_clearConditionDictionary.ContainsKey(missileCountKey))
		{
			if(m_clearCondition.m_clearConditionDictionary[missileCountKey] >= missileCount)
			{
				m_clearCondition.m_clearConditionDictionary[missileCountKey] -= missileCount;
			}
			else
			{
				m_clearCondition.m_clearConditionDictionary[missileCountKey] = 0;
			}
		}

		if(m_clearCondition.m_clearConditionDictionary.ContainsKey(cubeCountKey))
		{
			if(m_clearCondition.m_clearConditionDictionary[cubeCountKey] >= cubeCount)
			{
				m_clearCondition.m_clearConditionDictionary[cubeCountKey] -= cubeCount;
			}
			else
			{
				m_clearCondition.m_clearConditionDictionary[cubeCountKey] = 0;
			}
		}

	}

	/// <summary>
	/// Lowers goals by one per matched tile and returns whether any goal dropped, either through a
	/// random-color goal or an exact key.
	/// </summary>
	public bool AddMatchedTileResult(List<Tile> matchedTileList)
	{
		List<Tile>.Enumerator enumerator = matchedTileList.GetEnumerator();
		bool decreasedClearCondition = false;
		while(enumerator.MoveNext())
		{
			Tile tile = enumerator.Current;
			// Must run before CheckIgnoreTile and GetKey, so both see the rewritten kind and
			// color.
			InfoChanger(tile);

			if(CheckIgnoreTile(tile))
			{
				continue;
			}

			// Random-color goals are tried first. A tile can lower one of those and its exact-key
			// goal as well.
			if(this.UpdateAdditionalClearCondition(tile))
			{
				decreasedClearCondition = true;
			}

			int key = ClearCondition.GetKey((int)tile.m_kind, (int)tile.m_colorInfo);
			if(m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			{
				if(m_clearCondition.m_clearConditionDictionary[key] > 0)
				{
					m_clearCondition.m_clearConditionDictionary[key]--;
					Logger.Log("목표일부달성 key : " + tile.m_kind.ToString() + ", " + tile.m_colorInfo.ToString() + ", " + m_clearCondition.m_clearConditionDictionary[key] + "번 남음" , "#000000");
					decreasedClearCondition = true;
				}
			}
		}
		return decreasedClearCondition;
	}

	/// <summary>
	/// Same one-per-entry decrement, applied to wrappers. Wrappers get no color rewriting and no
	/// random-color goals, and nothing is returned.
	/// </summary>
	public void AddMatchedTileWrapperResult(List<TileWrapper> matchedTileList)
	{
		var enumerator = matchedTileList.GetEnumerator();
		
		while(enumerator.MoveNext())
		{
			TileWrapper tileWrapper = enumerator.Current;
			int key = ClearCondition.GetKey((int)tileWrapper.m_kind, (int)tileWrapper.m_colorInfo);
			if(m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			{
				if(m_clearCondition.m_clearConditionDictionary[key] > 0)
				{
					m_clearCondition.m_clearConditionDictionary[key]--;
					Logger.Log("목표일부달성 key : " + tileWrapper.m_kind.ToString() + ", " + tileWrapper.m_colorInfo.ToString() + ", " + m_clearCondition.m_clearConditionDictionary[key] + "번 남음" , "#000000");
				}
			}
		}
	}

	/// <summary>
	/// Handles goals keyed on a kind plus TileColorInfo.random, which any colored tile of that kind
	/// satisfies. Tiles with no color change nothing. A colored colorchanger can lower two goals: a
	/// blue one decrements (normal_colorchanger, random) and also (normal, blue). Returns true if
	/// any goal dropped.
	/// </summary>
	private bool UpdateAdditionalClearCondition(Tile tile)
	{
		bool decreaseTarget = false;
		if(tile.m_kind == TileKind.ColorLightObject || tile.m_kind == TileKind.MultilayeredHeavyObject || tile.m_kind == TileKind.SinglelayeredHeavyObject)
		{
			if(tile.m_colorInfo != TileColorInfo.none)
			{
				int colorLightObjectKey = ClearCondition.GetKey((int)tile.m_kind, (int)TileColorInfo.random);

				// Returns early when the goal is absent or already met. The kind checks are
				// exclusive, so no later branch is skipped by this.
				if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(colorLightObjectKey))
					return false;

				if(m_clearCondition.m_clearConditionDictionary[colorLightObjectKey] <= 0)
					return false;

				m_clearCondition.m_clearConditionDictionary[colorLightObjectKey]--;
				decreaseTarget = true;
			}
		}
		if(tile.m_kind == TileKind.normal_colorchanger)
		{
			if(tile.m_colorInfo != TileColorInfo.none)
			{
				int colorChangerTileKindKey = ClearCondition.GetKey((int)tile.m_kind, (int)TileColorInfo.random);
				if(m_clearCondition.m_clearConditionDictionary.ContainsKey(colorChangerTileKindKey) && m_clearCondition.m_clearConditionDictionary[colorChangerTileKindKey] > 0)
				{
					m_clearCondition.m_clearConditionDictionary[colorChangerTileKindKey]--;
					decreaseTarget = true;
				}

				int colorChangerColorKindKey = ClearCondition.GetKey((int)TileKind.normal, (int)tile.m_colorInfo);
				if(m_clearCondition.m_clearConditionDictionary.ContainsKey(colorChangerColorKindKey) && m_clearCondition.m_clearConditionDictionary[colorChangerColorKindKey] > 0)
				{
					m_clearCondition.m_clearConditionDictionary[colorChangerColorKindKey]--;
					decreaseTarget = true;
				}
			}
		}
		if(tile.m_kind == TileKind.normal_timebomb || tile.m_kind == TileKind.normal_locationChanger)
		{
			if(tile.m_colorInfo != TileColorInfo.none)
			{
				int halunTileKindKey = ClearCondition.GetKey((int)tile.m_kind, (int)TileColorInfo.random);
				if(m_clearCondition.m_clearConditionDictionary.ContainsKey(halunTileKindKey) && m_clearCondition.m_clearConditionDictionary[halunTileKindKey] > 0)
				{
					m_clearCondition.m_clearConditionDictionary[halunTileKindKey]--;
					decreaseTarget = true;
				}
			}				
		}
		if(tile.m_kind == TileKind.BigMultilayeredObject)
		{
			if(tile.m_colorInfo != TileColorInfo.none)
			{
				int tileKindKey = ClearCondition.GetKey((int)tile.m_kind, (int)TileColorInfo.random);
				if(m_clearCondition.m_clearConditionDictionary.ContainsKey(tileKindKey) && m_clearCondition.m_clearConditionDictionary[tileKindKey] > 0)
				{
					m_clearCondition.m_clearConditionDictionary[tileKindKey]--;
					decreaseTarget = true;
				}
			}				
		}
		if(tile.m_kind == TileKind.MagicBox)
		{
			if(tile.m_colorInfo != TileColorInfo.none)
			{
				int key = ClearCondition.GetKey((int)tile.m_kind, (int)TileColorInfo.random);
				if(m_clearCondition.m_clearConditionDictionary.ContainsKey(key) && m_clearCondition.m_clearConditionDictionary[key] > 0)
				{
					m_clearCondition.m_clearConditionDictionary[key]--;
					decreaseTarget = true;
				}
			}				
		}
		return decreaseTarget;
	}

	/// <summary>
	/// Read-only check of whether a colored tile of one of these kinds still has a positive
	/// random-color goal. BigMultilayeredObject and MagicBox are not in its list.
	/// </summary>
	private bool CheckAdditionalClearCondition(Tile tile)
	{
		if(tile.m_kind == TileKind.ColorLightObject || tile.m_kind == TileKind.MultilayeredHeavyObject || tile.m_kind == TileKind.normal_colorchanger
			|| tile.m_kind == TileKind.normal_timebomb || tile.m_kind == TileKind.normal_locationChanger || tile.m_kind == TileKind.SinglelayeredHeavyObject)
		{
			if(tile.m_colorInfo != TileColorInfo.none)
			{
				int colorLightObjectKey = ClearCondition.GetKey((int)tile.m_kind, (int)TileColorInfo.random);

				if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(colorLightObjectKey))
					return false;

				if(m_clearCondition.m_clearConditionDictionary[colorLightObjectKey] <= 0)
					return false;

				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stops at zero, so this path never drives the count negative.
	/// </summary>
	public void MoveForward()
	{
		if(RemainMoves <= 0)
			return;

		RemainMoves--;
	}

	/// <summary>
	/// Every goal must be zero or below; an empty dictionary counts as cleared, and so does a
	/// negative count left by the bulk subtractions below.
	/// </summary>
	public bool IsCleared()
	{
		var enumerator = m_clearCondition.m_clearConditionDictionary.GetEnumerator();
		while(enumerator.MoveNext())
		{
			if(enumerator.Current.Value > 0)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Only an exact zero counts as out of moves.
	/// </summary>
	public bool IsGameOver()
	{
		if(RemainMoves == 0)
			return true;

		return false;
	}

	/// <summary>
	/// Tries the random-color MagicBox goal first, then the MagicBox goal in the tile's own color.
	/// Returns true if either goal dropped.
	/// </summary>
	public bool AddMagicBoxCount(Tile magicBoxTile)
	{
		bool decreaseTarget = UpdateAdditionalClearCondition(magicBoxTile);		
		int key = ClearCondition.GetKey((int)TileKind.MagicBox, (int)magicBoxTile.m_colorInfo);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return decreaseTarget;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return decreaseTarget;

		m_clearCondition.m_clearConditionDictionary[key]--;
		Logger.Log("목표일부달성 key : " + TileKind.MagicBox.ToString() + ", " + TileColorInfo.none.ToString() + ", " + m_clearCondition.m_clearConditionDictionary[key] + "번 남음", "#000000");
		return true;
	}

	/// <summary>
	/// Merge objects with a negative count, and every BigMultilayeredObject, make
	/// AddMatchedTileResult skip the tile entirely and make NeedThisTile answer false.
	/// </summary>
	public bool CheckIgnoreTile(Tile tile)
	{
		if(tile.m_kind == TileKind.MergeObject && tile.m_count < 0)
		{
			return true;
		}
		if(tile.m_kind == TileKind.BigMultilayeredObject)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Normalizes the tile in place, then answers true at once for a positive random-color goal.
	/// Otherwise it looks up the exact key. Colorchangers and timebombs fall back to the normal
	/// tile of the same color. Only a found value of exactly zero is treated as done, so a negative
	/// leftover still returns true.
	/// </summary>
	public bool NeedThisTile(Tile tile)
	{
		InfoChanger(tile);

		if(CheckAdditionalClearCondition(tile))
		{
			return true;
		}

		int target = 0;
		if(tile.m_kind == TileKind.normal_colorchanger || tile.m_kind == TileKind.normal_timebomb)
		{
			if(!m_clearCondition.m_clearConditionDictionary.TryGetValue(ClearCondition.GetKey((int)tile.m_kind, (int)tile.m_colorInfo), out target))
			{
				if(!m_clearCondition.m_clearConditionDictionary.TryGetValue(ClearCondition.GetKey((int)TileKind.normal, (int)tile.m_colorInfo), out target))
				{
					return false;
				}
			}
		}
		else
		{
			if(!m_clearCondition.m_clearConditionDictionary.TryGetValue(ClearCondition.GetKey((int)tile.m_kind, (int)tile.m_colorInfo), out target))
			{
				return false;
			}
		}

		if(target == 0)
			return false;

		if(CheckIgnoreTile(tile))
			return false;

		return true;
	}

	/// <summary>
	/// Looks only at the key built with color value 0. Goals for other colors of the same kind are
	/// not consulted.
	/// </summary>
	public bool NeedThisTileKind(TileKind tileKind)
	{
		int target = 0;
		if(!m_clearCondition.m_clearConditionDictionary.TryGetValue(ClearCondition.GetKey((int)tileKind, 0), out target))
			return false;

		if(target == 0)
			return false;

		return true;
	}

	/// <summary>
	/// Raises the ice goal by one only while it is still active. An absent or already met goal
	/// stays unchanged.
	/// </summary>
	public void IncreaseIceCount()
	{
		int key = ClearCondition.GetKey((int)TileKind.Ice, (int)TileColorInfo.none);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return;

		m_clearCondition.m_clearConditionDictionary[key]++;
	}

	/// <summary>
	/// Same rule as the ice count, applied to the honey underlay goal.
	/// </summary>
	public void IncreaseHoneyCount()
	{
		int key = ClearCondition.GetKey((int)TileKind.UnderlayerHoney, (int)TileColorInfo.none);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return;

		m_clearCondition.m_clearConditionDictionary[key]++;
	}

	/// <summary>
	/// Single-step decrement of the wrapper's color-free goal. Returns whether that goal changed.
	/// </summary>
	public bool AddWrapperCount(TileKind wrapper)
	{
		int key = ClearCondition.GetKey((int)wrapper, (int)TileColorInfo.none);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return false;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return false;

		m_clearCondition.m_clearConditionDictionary[key]--;
		Logger.Log("목표일부추가달성 key : " + wrapper.ToString() + ", " + m_clearCondition.m_clearConditionDictionary[key] + "번 남음" , "#000000");
		return true;
	}

	public void AddGeneratedCount(Tile generatorTile, int count)
	{
		int key = ClearCondition.GetKey((int)generatorTile.m_kind, (int)generatorTile.m_colorInfo);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return;

		// Subtracts the full count with no clamp, so 2 left minus 3 generated leaves -1, which
		// IsCleared treats as met.
		m_clearCondition.m_clearConditionDictionary[key] -= count;
	}

	/// <summary>
	/// The random-color goal is applied first and its result is discarded. The exact key then loses
	/// the whole count with no clamp, as in AddGeneratedCount.
	/// </summary>
	public void AddBowlingPinCount(Tile bowlingPinTile, int count)
	{
		int key = ClearCondition.GetKey((int)bowlingPinTile.m_kind, (int)bowlingPinTile.m_colorInfo);
		UpdateAdditionalClearCondition(bowlingPinTile);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return;

		m_clearCondition.m_clearConditionDictionary[key] -= count;
	}

	/// <summary>
	/// Unclamped bulk subtraction on the exact key, applied only while that goal is still positive.
	/// </summary>
	public void AddMatchedTile(TileKind kind, TileColorInfo color, int count)
	{
		int key = ClearCondition.GetKey((int)kind, (int)color);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return;

		m_clearCondition.m_clearConditionDictionary[key] -= count;
	}

	/// <summary>
	/// Single-step decrement of the underlay's color-free goal. Returns whether that goal changed.
	/// </summary>
	public bool AddUnderlayCount(TileKind underlay)
	{
		int key = ClearCondition.GetKey((int)underlay, (int)TileColorInfo.none);
		if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
			return false;

		if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
			return false;

		m_clearCondition.m_clearConditionDictionary[key]--;
		Logger.Log("목표일부추가달성 key : " + underlay.ToString() + ", " + m_clearCondition.m_clearConditionDictionary[key] + "번 남음" , "#000000");
		return true;
	}

	/// <summary>
	/// Lowers each underlay's exact kind-and-color goal by one while it is positive. Underlays
	/// whose goals are absent or already met are passed over.
	/// </summary>
	public void AddMatchedTileUnderlayResult(List<TileUnderlay> matchedTileList)
	{
		var enumerator = matchedTileList.GetEnumerator();
		
		while(enumerator.MoveNext())
		{
			TileUnderlay tile = enumerator.Current;
			int key = ClearCondition.GetKey((int)tile.m_kind, (int)tile.m_colorInfo);
			if(!m_clearCondition.m_clearConditionDictionary.ContainsKey(key))
				continue;

			if(m_clearCondition.m_clearConditionDictionary[key] <= 0)
				continue;

			m_clearCondition.m_clearConditionDictionary[key]--;
			Logger.Log("목표일부달성 key : " + tile.m_kind.ToString() + ", " + tile.m_colorInfo.ToString() + ", " + m_clearCondition.m_clearConditionDictionary[key] + "번 남음" , "#000000");
		}
	}

	/// <summary>
	/// Reports the first four goals in the dictionary's enumeration order, whose order Dictionary
	/// does not formally specify. Goals beyond four are ignored, and outputs without a goal stay 0.
	/// </summary>
	public void GetRemainClearConditionCount(out int clearCondition1, out int clearCondition2, out int clearCondition3, out int clearCondition4)
	{
		clearCondition1 = 0;
		clearCondition2 = 0;
		clearCondition3 = 0;
		clearCondition4 = 0;

		int targetIdx = 0;
		var enumerator = m_clearCondition.m_clearConditionDictionary.GetEnumerator();

		while(enumerator.MoveNext())
		{
			KeyValuePair<int, int> pair = enumerator.Current;
			if(targetIdx == 0)
			{
				clearCondition1 = pair.Value;
			}
			else if(targetIdx == 1)
			{
				clearCondition2 = pair.Value;
			}
			else if(targetIdx == 2)
			{
				clearCondition3 = pair.Value;
			}
			else if(targetIdx == 3)
			{
				clearCondition4 = pair.Value;
			}

			targetIdx++;
		}
	}

	/// <summary>
	/// Re-encrypts the obscured move count under a new key without changing its value. The plain
	/// int copies are not touched.
	/// </summary>
	public void Randomize()
	{
		this.m_remainMoves.RandomizeCryptoKey();
	}
}
