/*
 * Enforces caps on how many tiles of a kind and color may exist on the board at once and across a
 * whole stage. Initialize turns a stage's SpawnTileLimits into limit and counter tables, CanSpawn
 * tests a candidate against them, AddSpawn records a spawn, and RemoveOnBoard and
 * RemoveOnBoardBySpecialItemCreation lower the board counts when tiles leave. Horizontal and
 * vertical specials share one missile key and color cubes always use the random color, and each
 * method applies that same mapping before building keys.
 */
using System.Collections.Generic;
using ProtoBufClientData;

public class TileSpawnChecker
{
    /// <summary>
    /// A counter entry exists only for keys that have a limit, since Initialize adds both together;
    /// keys without a limit are neither checked nor counted.
    /// </summary>
    public Dictionary<int, int> m_limitInBoard = new Dictionary<int, int>();     // 보드에 최대 생서 가능 개수
    public Dictionary<int, int> m_countInBoard = new Dictionary<int, int>();     // 보드에 현재 생성된 개수
    public Dictionary<int, int> m_limitInStage = new Dictionary<int, int>();     // 스테이지 중에 최대 생성 가능 개수
    public Dictionary<int, int> m_countInStage = new Dictionary<int, int>();     // 보드에 현재 생성된 개수를 합친 개수

    /// <summary>
    /// True once Initialize has read at least one limit entry; Reset clears it.
    /// </summary>
    private bool m_isActivated;

    public bool IsActivated
    {
        get { return m_isActivated; }
    }

    /// <summary>
    /// Packs kind and color into one int, so kind 5 with color 3 gives 503; pairs stay distinct
    /// while color values lie between 0 and 99.
    /// </summary>
    public static int GetKey(TileKind kind, TileColorInfo colorInfo)
    {
        return (int)kind * 100 + (int)colorInfo;
    }

    public void Reset()
    {
        m_isActivated = false;

        if (m_limitInBoard != null)
            m_limitInBoard.Clear();

        if (m_countInBoard != null)
            m_countInBoard.Clear();

        if (m_limitInStage != null)
            m_limitInStage.Clear();

        if (m_countInStage != null)
            m_countInStage.Clear();
    }

    /// <summary>
    /// Reset should come first: an entry whose key is already present is skipped, so an earlier
    /// limit and count would remain. A limit of zero or less is not stored, which leaves that key
    /// unlimited.
    /// </summary>
    public void Initialize(StageSpec spec)
    {
        if (spec.SpawnTileLimits == null)
            return;

        var iter = spec.SpawnTileLimits.GetEnumerator();
        while (iter.MoveNext())
        {
            m_isActivated = true;

            var tileLimit = iter.Current;
            
            if ((int)TileKind.special_horizontal == tileLimit.kind || (int)TileKind.special_vertical == tileLimit.kind)
            {
                tileLimit.kind = (int)TileKind.etc_missile;
                tileLimit.color = (int)TileColorInfo.none;
            }
            else if ((int)TileKind.special_colorcube == tileLimit.kind)
            {
                tileLimit.color = (int)TileColorInfo.random;
            }

            var key = GetKey((TileKind)tileLimit.kind, (TileColorInfo)tileLimit.color);
            if (tileLimit.maxInBoard > 0 && m_limitInBoard.ContainsKey(key) == false)
            {
                m_limitInBoard.Add(key, tileLimit.maxInBoard);
                m_countInBoard.Add(key, 0);
            }

            if (tileLimit.maxInStage > 0 && m_limitInStage.ContainsKey(key) == false)
            {
                m_limitInStage.Add(key, tileLimit.maxInStage);
                m_countInStage.Add(key, 0);
            }
        }
    }

    /// <summary>
    /// The exact key is checked against the stage and board limits first, then the kind's random
    /// key acts as a shared cap across every color of that kind. With a board limit of 2 on random
    /// bombs and one red and one blue bomb present, a third bomb of any color is refused.
    /// ignoreRandom skips the shared check.
    /// </summary>
    public bool CanSpawn(TileKind kind, TileColorInfo color, bool ignoreRandom = false)
    {
        if (kind == TileKind.special_horizontal || kind == TileKind.special_vertical)
        {
            kind = TileKind.etc_missile;
            color = TileColorInfo.none;
        }
        else if (kind == TileKind.special_colorcube)
        {
            color = TileColorInfo.random;
        }

        var key = GetKey(kind, color);
        var randomKey = GetKey(kind, TileColorInfo.random);

        if (m_limitInStage.ContainsKey(key) && m_countInStage[key] >= m_limitInStage[key])
        {
            return false;
        }

        if (m_limitInBoard.ContainsKey(key) && m_countInBoard[key] >= m_limitInBoard[key])
        {
            return false;
        }

        if (ignoreRandom)
            return true;

        if (m_limitInStage.ContainsKey(randomKey) && m_countInStage[randomKey] >= m_limitInStage[randomKey])
        {
            return false;
        }

        if (m_limitInBoard.ContainsKey(randomKey) && m_countInBoard[randomKey] >= m_limitInBoard[randomKey])
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Counts one spawn against both the exact key and the kind's random key; for a color cube both
    /// are the same key, so that count goes up once.
    /// </summary>
    public void AddSpawn(TileKind kind, TileColorInfo color)
    {
        if (kind == TileKind.special_horizontal || kind == TileKind.special_vertical)
        {
            kind = TileKind.etc_missile;
            color = TileColorInfo.none;
        }
        else if (kind == TileKind.special_colorcube)
        {
            color = TileColorInfo.random;
        }

        var key = GetKey(kind, color);
        var randomKey = GetKey(kind, TileColorInfo.random);

        // Stage counts only ever rise, so they total every spawn in the stage.
        if (m_limitInStage.ContainsKey(key))
            m_countInStage[key]++;

        if (m_limitInBoard.ContainsKey(key))
            m_countInBoard[key]++;

        if (key != randomKey && m_limitInStage.ContainsKey(randomKey))
            m_countInStage[randomKey]++;

        if (key != randomKey && m_limitInBoard.ContainsKey(randomKey))
            m_countInBoard[randomKey]++;
    }

    /// <summary>
    /// Lowers board counts for a tile that left the board, clamping at zero; stage counts stay
    /// because they are cumulative.
    /// </summary>
    public void RemoveOnBoard(TileKind kind, TileColorInfo color)
    {
        if (kind == TileKind.special_horizontal || kind == TileKind.special_vertical)
        {
            kind = TileKind.etc_missile;
            color = TileColorInfo.none;
        }
        else if (kind == TileKind.special_colorcube)
        {
            color = TileColorInfo.random;
        }

        var key = GetKey(kind, color);
        var randomKey = GetKey(kind, TileColorInfo.random);

        if (m_limitInBoard.ContainsKey(key))
        {
            m_countInBoard[key]--;
            if (m_countInBoard[key] < 0)
                m_countInBoard[key] = 0;
        }

        if (key != randomKey && m_limitInBoard.ContainsKey(randomKey))
        {
            m_countInBoard[randomKey]--;
            if (m_countInBoard[randomKey] < 0)
                m_countInBoard[randomKey] = 0;
        }
    }

    /// <summary>
    /// Subtracts the given missile, bomb and color cube counts from their normalized keys without
    /// clamping; a result below zero is logged as an error and kept.
    /// </summary>
    public void RemoveOnBoardBySpecialItemCreation(int missileCount, int bombCount, int cubeCount)
    {
        var keyM = GetKey(TileKind.etc_missile, TileColorInfo.none);
        var keyB = GetKey(TileKind.special_bomb, TileColorInfo.none);
        var keyC = GetKey(TileKind.special_colorcube, TileColorInfo.random);

        if (m_limitInBoard.ContainsKey(keyM))
        {
            m_countInBoard[keyM] -= missileCount;
            if (m_countInBoard[keyM] < 0)
                Debug.LogError("m_countInBoard[keyM] [" + keyM + "][+" + missileCount + "] < 0");
        }

        if (m_limitInBoard.ContainsKey(keyB))
        {
            m_countInBoard[keyB] -= bombCount;
            if (m_countInBoard[keyB] < 0)
                Debug.LogError("m_countInBoard[keyB] [" + keyB + "][+" + bombCount + "] < 0");

        }

        if (m_limitInBoard.ContainsKey(keyC))
        {
            m_countInBoard[keyC] -= cubeCount;
            if (m_countInBoard[keyC] < 0)
                Debug.LogError("m_countInBoard[keyC] [" + keyC + "][+" + cubeCount + "] < 0");
        }
    }
}
