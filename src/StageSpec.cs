/*
 * Wraps the protobuf stage record, and most properties read and write it directly. Initialize
 * builds weighted totals and per-kind and per-column lookups that the random spawn methods read,
 * so it must run before them and again after the spawn tables change. Board presets are flat byte
 * arrays in row-major order, with Column as the stride. Each random pick draws a value in [0, sum)
 * and takes the first entry whose running weight total exceeds it, or picks uniformly when the
 * total is 0. Magic hat and block maker draws use MagicHatTileInfos and fall back to a default
 * table from LogicDataManager.
 */
using UnityEngine;

using System.Collections.Generic;

using ProtoBufClientData;
using PelbeLor.Library;

[System.Serializable]
public class StageSpec
{
    /// <summary>
    /// Backing store for every property below; setters write into it directly, so edits are visible
    /// through ProtoBufData as well.
    /// </summary>
    private ProtoBufClientData.StageSpec    m_protoBufData;

    // 모든 타일 생성 가중치 합.
    private int m_sumOfProbability;

    // 아이템 생성 비율
    private int m_sumOfMagicHatProbability;
    /// <summary>
    /// Same running total as the full magic hat sum, but entries whose kind Tile.IsItem reports as
    /// an item are left out; built in Initialize.
    /// </summary>
    private int m_sumOfMagicHatProbabilityExceptItem;

    // 모든 타일 생성 가중치 합.(컬럼별)
    private Dictionary<int, int> m_sumOfSpawnProbabilityByColumn;

    // 종류별 타일 가중치 합.
    // 종류별 타일 색 목록.
    private Dictionary<TileKind, int> m_sumOfProbabilityByKind;
    /// <summary>
    /// Filled together with m_sumOfProbabilityByKind in Initialize, so a kind is either present in
    /// both dictionaries or in neither.
    /// </summary>
    private Dictionary<TileKind, List<TileInfo>> m_spawnableTileInfoByKind;

    /// <summary>
    /// StageSpec 클래스의 인스턴스를 생성합니다.
    /// </summary>
    /// <param name="protoBufData">프로토 버퍼를 통해 전송된 데이터</param>
    public StageSpec(ProtoBufClientData.StageSpec protoBufData)
    {
        // Only the reference is kept; the derived totals stay unset until Initialize runs, and
        // GetRandomColorBasedOnSpawnableInfo returns false until then.
        m_protoBufData = protoBufData;
    }

    /// <summary>
    /// 스테이지 번호를 나타냅니다.
    /// </summary>
    public int      Number
    {
        get
        {
            return m_protoBufData.Number;
        }

        set
        {
            m_protoBufData.Number = value;
        }
    }

    /// <summary>
    /// 스테이지의 보드판 열 크기를 나타냅니다.
    /// </summary>
    public int      Column
    {
        // Column is the stride for every preset array: cell (row, column) is read at row * Column
        // + column.
        get
        {
            return m_protoBufData.Column;
        }

        set
        {
            m_protoBufData.Column = value;
        }
    }

    /// <summary>
    /// 스테이지의 보드판 행 크기를 나타냅니다.
    /// </summary>
    public int      Row
    {
        get
        {
            return m_protoBufData.Row;
        }

        set
        {
            m_protoBufData.Row = value;
        }
    }

    /// <summary>
    /// 해당 스테이지에서 유저가 사용할 수 있는 이동 횟수를 반환합니다.
    /// </summary>
    public int      MoveLimit
    {
        get
        {
            return m_protoBufData.MoveLimit;
        }

        set
        {
            m_protoBufData.MoveLimit = value;
        }
    }

    /// <summary>
    /// 해당 스테이지에서 유저가 도달해야할 점수을 반환합니다.
    /// </summary>
    public int      ScoreLimit
    {
        get
        {
            return m_protoBufData.ScoreLimit;
        }

        set
        {
            m_protoBufData.ScoreLimit = value;
        }
    }
    /// <summary>
    /// 해당 스테이지의 타일_너비를 반환합니다.
    /// </summary>
    public int      TileWidth
    {
        get
        {
            return m_protoBufData.TileWidth;
        }

        set
        {
            m_protoBufData.TileWidth = value;
        }
    }

    /// <summary>
    /// 해당 스테이지의 타일_높이를 반환합니다.
    /// </summary>
    public int      TileHeight
    {
        get
        {
            return m_protoBufData.TileHeight;
        }

        set
        {
            m_protoBufData.TileHeight = value;
        }
    }

    /// <summary>
    /// 별1개 획득 점수를 반환합니다.
    /// </summary>
    public int      Star1Score
    {
        get
        {
            return m_protoBufData.Star1Score;
        }

        set
        {
            m_protoBufData.Star1Score = value;
        }
    }

    /// <summary>
    /// 별2개 획득 점수를 반환합니다.
    /// </summary>
    public int      Star2Score
    {
        get
        {
            return m_protoBufData.Star2Score;
        }

        set
        {
            m_protoBufData.Star2Score = value;
        }
    }

    /// <summary>
    /// 별3개 획득 점수를 반환합니다.
    /// </summary>
    public int      Star3Score
    {
        get
        {
            return m_protoBufData.Star3Score;
        }

        set
        {
            m_protoBufData.Star3Score = value;
        }
    }

    /// <summary>
    /// 별 획득 슬라이더 최대 점수를 반환합니다.
    /// </summary>
    public int      StarMaxScore
    {
        get
        {
            return m_protoBufData.StarMaxScore;
        }

        set
        {
            m_protoBufData.StarMaxScore = value;
        }
    }
    public ClearCondition   ClearCondition
    {
        get
        {
            return m_protoBufData.clearCondition;
        }

        set
        {
            m_protoBufData.clearCondition = value;
        }
    }

    /// <summary>
    /// 스포너가 생성할 타일들(종류, 비율)을 반환합니다.
    /// </summary>
    public List<TileInfo>   SpawnableTileInfos
    {
        // Order matters: per-column index lists point at positions in this list, and weighted
        // draws walk it from the front.
        get
        {
            return m_protoBufData.SpawnableTileInfos;
        }

        set
        {
            m_protoBufData.SpawnableTileInfos = value;
        }
    }

    /// <summary>
    /// Maps a column to indexes into SpawnableTileInfos. A column missing from the map uses the
    /// stage-wide table, while a null or empty list makes that column spawn a none tile.
    /// </summary>
    public  Dictionary<int, List<int>>      SpawnableTileInfoIndexByColumn
    {
        get
        {
            return m_protoBufData.SpawnableTileInfoIndexByColumn;
        }

        set
        {
            m_protoBufData.SpawnableTileInfoIndexByColumn = value;
        }
    }

    public List<TileLimit> SpawnTileLimits
    {
        get
        {
            return m_protoBufData.SpawnTileLimits;
        }

        set
        {
            m_protoBufData.SpawnTileLimits = value;
        }
    }

    public List<TileInfo>   MagicHatTileInfos
    {
        get
        {
            return m_protoBufData.MagicHatTileInfos;
        }

        set
        {
            m_protoBufData.MagicHatTileInfos = value;
        }
    }

    /// <summary>
    /// One byte per cell, cast to TileKind; the etc_allrandom value makes GetTileInfo roll a
    /// spawnable tile instead of using the preset.
    /// </summary>
    public byte[]           TileKindPreset
    {
        get
        {
            return m_protoBufData.TileKindPreset;
        }

        set
        {
            m_protoBufData.TileKindPreset = value;
        }
    }

    /// <summary>
    /// Same layout as TileKindPreset; GetTileInfo reads all three kind, color and count arrays and
    /// expects each to cover Row * Column cells.
    /// </summary>
    public byte[]           TileColorPreset
    {
        get
        {
            return m_protoBufData.TileColorPreset;
        }

        set
        {
            m_protoBufData.TileColorPreset = value;
        }
    }

    public byte[]           TileCountPreset
    {
        get
        {
            return m_protoBufData.TileCountPreset;
        }

        set
        {
            m_protoBufData.TileCountPreset = value;
        }
    }

    /// <summary>
    /// May be null; GetTileWrapper then reports no wrapper and a count of 0.
    /// </summary>
    public byte[]           TileWrapperPreset
    {
        get
        {
            return m_protoBufData.TileWrapperPreset;
        }
        set
        {
            m_protoBufData.TileWrapperPreset = value;
        }
    }

    public byte[]           TileWrapperCountPreset
    {
        get
        {
            return m_protoBufData.TileWrapperCountPreset;
        }
        set
        {
            m_protoBufData.TileWrapperCountPreset = value;
        }
    }

    /// <summary>
    /// May be null; GetTileUnderlay then reports no underlay and a count of 0.
    /// </summary>
    public byte[]           TileUnderlayPreset
    {
        get
        {
            return m_protoBufData.TileUnderlayPreset;
        }
        set
        {
            m_protoBufData.TileUnderlayPreset = value;
        }
    }

    public byte[]           TileUnderlayCountPreset
    {
        get
        {
            return m_protoBufData.TileUnderlayCountPreset;
        }
        set
        {
            m_protoBufData.TileUnderlayCountPreset = value;
        }
    }
    /// <summary>
    /// 포탈 정보를 반환합니다.
    /// </summary>
    public List<Portal> PortalList
    {
        get
        {
            return m_protoBufData.PortalList;
        }
        set
        {
            m_protoBufData.PortalList = value;
        }
    }
    public List<ProtoBufClientData.MultiTile>  MultiTiles
    {
        get
        {
            return m_protoBufData.MultiTiles;
        }
        set
        {
            m_protoBufData.MultiTiles = value;
        }
    }

    public List<UnderlayObjectData> UnderlayObjectDatas
    {
        get
        {
            return m_protoBufData.UnderlayObjects;
        }
        set
        {
            m_protoBufData.UnderlayObjects = value;
        }
    }

    public ProtoBufClientData.StageSpec ProtoBufData
    {
        get { return m_protoBufData; }
    }

    #region == public 맴버 함수 ==
    /// <summary>
    /// 인 게임에서 사용하는 정보들을 초기화합니다.
    /// </summary>
    public void     Initialize()
    {
        // Every total and per-kind table is rebuilt from zero, so calling this again after editing
        // the spawn lists gives fresh values.
        m_sumOfMagicHatProbability = 0;
        m_sumOfMagicHatProbabilityExceptItem = 0;
        m_sumOfProbability = 0;
        m_sumOfProbabilityByKind = new Dictionary<TileKind, int>();
        m_spawnableTileInfoByKind = new Dictionary<TileKind, List<TileInfo>>();

        // Example: entries (normal, red, 30), (normal, blue, 10) and (special, random, 0) give a
        // total of 40, a normal sum of 40 with two entries, and a special sum of 0 with one entry.
        foreach (var tileInfo in SpawnableTileInfos)
        {
            m_sumOfProbability += tileInfo.probability;

            if (!m_sumOfProbabilityByKind.ContainsKey((TileKind)tileInfo.kind))
                m_sumOfProbabilityByKind.Add((TileKind)tileInfo.kind, 0);

            // The key gets a null list that is replaced just below, so every kind seen ends up
            // with a list even when its weights are all 0.
            if (!m_spawnableTileInfoByKind.ContainsKey((TileKind)tileInfo.kind))
                m_spawnableTileInfoByKind.Add((TileKind)tileInfo.kind, null);

            m_sumOfProbabilityByKind[(TileKind)tileInfo.kind] += tileInfo.probability;

            if (m_spawnableTileInfoByKind[(TileKind)tileInfo.kind] == null)
                m_spawnableTileInfoByKind[(TileKind)tileInfo.kind] = new List<TileInfo>();

            m_spawnableTileInfoByKind[(TileKind)tileInfo.kind].Add(tileInfo);
        }

        if (MagicHatTileInfos != null)
        {
            foreach (var tileInfo in MagicHatTileInfos)
            {
                m_sumOfMagicHatProbability += tileInfo.probability;
                // Item entries count toward the full magic hat total but not toward the
                // except-item total.
                if(Tile.IsItem((TileKind)tileInfo.kind) == false)
                    m_sumOfMagicHatProbabilityExceptItem += tileInfo.probability;
            }
        }

        // Example: with the three entries above, a column listing indexes [0, 1, 5] sums to 30 +
        // 10 = 40, because index 5 lies past the list and is skipped. A null list sums to 0.
        if( SpawnableTileInfoIndexByColumn != null )
        {
            m_sumOfSpawnProbabilityByColumn = new Dictionary<int, int>();
            foreach(var spawnableInfoIndexList in SpawnableTileInfoIndexByColumn)
            {
                int probabilitySum = 0;
                if(spawnableInfoIndexList.Value != null)
                {
                    foreach(var index in spawnableInfoIndexList.Value)
                    {
                        if(SpawnableTileInfos.Count > index)
                        {
                            probabilitySum += SpawnableTileInfos[index].probability;
                        }
                    }
                }
                m_sumOfSpawnProbabilityByColumn.Add(spawnableInfoIndexList.Key, probabilitySum);
            }
        }
    }

    /// <summary>
    /// 스폰 가능한 정보 테이블에 기반하여 컬러 타일을 랜덤하게 생성합니다.
    /// </summary>
    public bool GetRandomColorBasedOnSpawnableInfo(TileKind kind, out TileColorInfo result)
    {
        // result already holds a uniform random color, so callers still get a usable color when
        // this returns false.
        result = Tile.GetRandomColor();

        if (m_sumOfProbabilityByKind == null)
            return false;

        int sumOfProbability;
        if (!m_sumOfProbabilityByKind.TryGetValue(kind, out sumOfProbability))
            return false;

        List<TileInfo> tileInfoList;
        if (!m_spawnableTileInfoByKind.TryGetValue(kind, out tileInfoList))
            return false;

        if (tileInfoList.Count == 0)
            return false;

        // normal, special, etc(bomb, item 포함)
        // special, etc(bomb, item)은 스폰 파일에서 정보를 얻어올 수 없기 때문에 m_sumOfProbabilityByKind에 0으로 설정되어 있다.
        // normal은 색상을 가지고 있기 때문에 확률을 설정할수있음.
        if (sumOfProbability == 0)
        {
            // Uniform pick among the kind's entries, ignoring their zero weights.
            result = (TileColorInfo)tileInfoList[Random.Range(0, tileInfoList.Count)].color;

            if (result == TileColorInfo.random)
                result = Tile.GetRandomColor();

            return true;
        }

        // Example: red 30 and blue 10 give a value in [0, 40); 0 to 29 selects red, and 30 to 39
        // selects blue.
        int randomValue = Random.Range(0, sumOfProbability);
        int currentSum = 0;

        foreach (var tileInfo in tileInfoList)
        {
            currentSum += tileInfo.probability;
            if (randomValue < currentSum)
            {
                // A random-color entry keeps the uniform color set at the start and reports
                // success, except for an etc_allnormals entry, which reports false.
                if (tileInfo.color == (int)TileColorInfo.random)
                {
                    if (tileInfo.kind == (int)TileKind.etc_allnormals)
                        return false;

                    return true;
                }

                result = (TileColorInfo)tileInfo.color;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 목표 타일을 추가합니다.
    /// </summary>
    public void AddClearCondition(TileKind tileKind, TileColorInfo colorInfo, int count)
    {
        // The holder is created on first use and stored in the protobuf record through the setter.
        if(ClearCondition == null)
        {
            ClearCondition = new ClearCondition();
        }
        // The count is stored under a key built from both the kind and the color.
        ClearCondition.m_clearConditionDictionary.Add(ClearCondition.GetKey((int)tileKind, (int)colorInfo), count);
    }

    /// <summary>
    /// 해당 위치에 놓일 타일 정보를 반환합니다.
    /// </summary>
    public TileInfo GetTileInfo(int row, int column)
    {
        // Cells outside the board give an empty none tile instead of indexing the preset arrays.
        if (row < 0 || row >= Row || column < 0 || column >= Column)
            return new TileInfo((int)TileKind.none, 0, 0, 0);

        // Random Tile
        // 다른 기능을 추가로 넣길 원할 경우, 특정값을 예약하고 처리해주세요.
        if (TileKindPreset[row * Column + column] == (byte)TileKind.etc_allrandom)
        {
            bool cantSpawn;
            // Column -1 selects the stage-wide weighted table unless the per-column map has a -1
            // key; cantSpawn is dropped here.
            return GetRandomSpawnableTileType(-1, out cantSpawn);
        }

        // Example: with Column 9, cell (2, 4) reads index 2 * 9 + 4 = 22 in all three arrays. The
        // last argument fills the probability slot, so preset tiles carry weight 0.
        TileInfo ret = new TileInfo((int)TileKindPreset[row * Column + column],
            (int)TileColorPreset[row * Column + column], TileCountPreset[row * Column + column], 0);

        return ret;
    }   // GetTileInfo().

    public TileInfo GetTileInfoForEditor(int row, int column)
    {
        // Same lookup without resolving etc_allrandom, so the editor sees the raw preset byte.
        if (row < 0 || row >= Row || column < 0 || column >= Column)
            return new TileInfo((int)TileKind.none, 0, 0, 0);

        TileInfo ret = new TileInfo((int)TileKindPreset[row * Column + column],
            (int)TileColorPreset[row * Column + column], TileCountPreset[row * Column + column], 0);

        return ret;
    }   // GetTileInfoForEditor().    // TileEditor 전용.

    /// <summary>
    /// 랜덤으로 타일 정보를 결정하여 반환합니다.
    /// </summary>
    /// <param name="column">지정된 열</param>
    /// <param name="cantSpawn">cantSpawn 나올 수 있는 타일이 1개인가?(스포너 노말 시점에서는 쓰이지 않고 스테이지 생성 할때에만 사용되는 변수)</param>
    public TileInfo GetRandomSpawnableTileType(int column, out bool cantSpawn)
    {
        // Only the per-column path below ever sets this to true.
        cantSpawn = false;

        if( SpawnableTileInfoIndexByColumn == null || SpawnableTileInfoIndexByColumn.ContainsKey(column) == false)
        {
            // 예외 처리.
            if (SpawnableTileInfos.Count == 0)
                return new TileInfo((int)TileKind.none, 0, 0, 0);

            // If every weight is 0, one entry is picked uniformly.
            if (m_sumOfProbability == 0)
                return SpawnableTileInfos[Random.Range(0, SpawnableTileInfos.Count)];

            //              sumOfProbability
            //              |---------------|
            // |--------|---|------|--------|
            // |<<<<<<<<|<<<|<<<<<<|<未満<<<<|
            // 0      rand;
            int randomSum = Random.Range(0, m_sumOfProbability);
            // Example: weights 30 and 10 with randomSum 35 pass the first entry (35 is not below
            // 30) and stop at the second (35 is below 40).
            int currentSum = 0;
            for (int i = 0; i < SpawnableTileInfos.Count; ++i)
            {
                currentSum += SpawnableTileInfos[i].probability;
                if (randomSum < currentSum)
                    return SpawnableTileInfos[i];
            }

            // Uniform fallback used when the walk ends without a match.
            return SpawnableTileInfos[Random.Range(0, SpawnableTileInfos.Count)];
        }

        List<int> spawnableInfoIndexList = SpawnableTileInfoIndexByColumn[column];
        // The cached sum must exist for every key in the per-column map, so Initialize has to run
        // after that map is set.
        var sumOfProbability = m_sumOfSpawnProbabilityByColumn[column];

        // 예외 처리.
        if (spawnableInfoIndexList == null )
        {
            cantSpawn = true;
            return new TileInfo((int)TileKind.none, 0, 0, 0);
        }

        // A single candidate is still returned, but cantSpawn tells the caller there is no
        // alternative tile for this column.
        if (spawnableInfoIndexList.Count == 1)
            cantSpawn = true;

        if (spawnableInfoIndexList.Count == 0)
        {
            cantSpawn = true;
            return new TileInfo((int)TileKind.none, 0, 0, 0);
        }
            

        // If the column's weights are all 0, one of its listed indexes is picked uniformly.
        if (m_sumOfSpawnProbabilityByColumn[column] == 0)
            return SpawnableTileInfos[spawnableInfoIndexList[Random.Range(0, spawnableInfoIndexList.Count)]];

        //              sumOfProbability
        //              |---------------|
        // |--------|---|------|--------|
        // |<<<<<<<<|<<<|<<<<<<|<未満<<<<|
        // 0      rand;
        int randomValue = Random.Range(0, sumOfProbability);
        // Example: column list [0, 2] with weights 30 and 5 gives a sum of 35; a randomValue of 32
        // skips index 0 (32 is not below 30) and returns index 2 (32 is below 35).
        int value = 0;
        foreach (int idx in spawnableInfoIndexList)
        {
            value += SpawnableTileInfos[idx].probability;
            if (randomValue < value)
                return SpawnableTileInfos[idx];
        }
        // This fallback draws from the whole stage table, not from the column's list.
        return SpawnableTileInfos[Random.Range(0, SpawnableTileInfos.Count)];
    }

    /// <summary>
    /// 타일 랩퍼 Preset 타입을 알려주는 함수
    /// None일 경우 빈칸 Preset 타입일경우 랩퍼를 씌워줄 예정
    /// 뒷 param는 카운트의 개념이며 단일 Wrapper는 count에 모든 값이 할당되며 복합은 count에 2개의 구분이 필요하다.
    /// </summary>
    public TileKind GetTileWrapper(int row, int column, out byte count)
    {
        // count stays 0 whenever the wrapper data or the cell is missing.
        count = 0;

        if (TileWrapperPreset == null)
            return TileKind.none;

        if (row < 0 || row >= Row || column < 0 || column >= Column)
            return TileKind.none;

        // The count array is optional; without it the kind is still read and count stays 0.
        if (TileWrapperCountPreset != null)
            count = TileWrapperCountPreset[row * Column + column];

        return (TileKind)TileWrapperPreset[row * Column + column];
    }

    /// <summary>
    /// 타일 언더레이 Preset 타입을 알려주는 함수
    /// None일 경우 빈칸
    /// </summary>
    public TileKind GetTileUnderlay(int row, int column, out byte count)
    {
        // count stays 0 whenever the underlay data or the cell is missing.
        count = 0;

        if (TileUnderlayPreset == null)
            return TileKind.none;

        if (row < 0 || row >= Row || column < 0 || column >= Column)
            return TileKind.none;

        // The count array is optional; without it the kind is still read and count stays 0.
        if (TileUnderlayCountPreset != null)
            count = TileUnderlayCountPreset[row * Column + column];

        return (TileKind)TileUnderlayPreset[row * Column + column];
    }

    /// <summary>
    /// 포탈이 있는지 체크
    /// </summary>
    /// <returns>포탈이 있는지 체크</returns>
    public bool HasPortal()
    {
        if (PortalList == null || PortalList.Count == 0)
            return false;

        return true;
    }    

    /// <summary>
    /// 매직 햇을 통해 생성되는 타일을 반환합니다.
    /// </summary>
    /// <returns></returns>
    public TileInfo GetRandomTileInfoCreatedByMagicHat()
    {
        // A null or empty stage table defers entirely to the shared default table.
        if (MagicHatTileInfos == null || MagicHatTileInfos.Count == 0)
        {
            return TMonoSingleton<LogicDataManager>.Instance.MagicHatDefaultSpawnTableStorage.GetRandomTileInfoCreatedByMagicHatDefault();
        }

        // Uses the total from Initialize. If all weights are 0, Random.Range(0, 0) returns 0, no
        // entry matches, and the default table is used.
        int randomValue = Random.Range(0, m_sumOfMagicHatProbability);

        int preProbabilityAccumulation = 0;
        foreach (var tileInfo in MagicHatTileInfos)
        {
            preProbabilityAccumulation += tileInfo.probability;
            if (randomValue < preProbabilityAccumulation)
            {
                if (tileInfo.color == (int)TileColorInfo.random)
                {
                    TileColorInfo color;
                    // The color comes from GameManager's spawnable-info roll rather than from this
                    // stage's per-kind tables.
                    TMonoSingleton<GameManager>.Instance.GetRandomColorBasedOnSpawnableInfo(out color);
                    // The rolled color goes into a copy, so the shared entry stays random.
                    return new TileInfo(tileInfo.kind, (int)color, tileInfo.count, tileInfo.probability);
                }

                return tileInfo;
            }
        }

        return TMonoSingleton<LogicDataManager>.Instance.MagicHatDefaultSpawnTableStorage.GetRandomTileInfoCreatedByMagicHatDefault();
    }

    /// <summary>
    /// 블럭 메이커를 통해 생성되는 타일을 반환합니다.
    /// </summary>
    /// <returns></returns>
    public TileInfo GetRandomTileInfoCreatedByBlockMaker(bool exceptItem = false)
    {
        if (MagicHatTileInfos == null || MagicHatTileInfos.Count == 0)
        {
            return TMonoSingleton<LogicDataManager>.Instance.MagicHatDefaultSpawnTableStorage.GetRandomTileInfoCreatedByMagicHatDefault();
        }

        // Without exceptItem, the draw is the same weighted walk that the magic hat uses.
        if (false == exceptItem)
        {
            int randomValue = Random.Range(0, m_sumOfMagicHatProbability);

            int preProbabilityAccumulation = 0;
            foreach (var tileInfo in MagicHatTileInfos)
            {
                preProbabilityAccumulation += tileInfo.probability;
                if (randomValue < preProbabilityAccumulation)
                {
                    if (tileInfo.color == (int)TileColorInfo.random)
                    {
                        TileColorInfo color;
                        TMonoSingleton<GameManager>.Instance.GetRandomColorBasedOnSpawnableInfo(out color);
                        return new TileInfo(tileInfo.kind, (int)color, tileInfo.count, tileInfo.probability);
                    }

                    return tileInfo;
                }
            }
        }
        else
        {
            TileColorInfo color;
            // The returned success flag is ignored; on false, color keeps the uniform random value
            // set at the start of the call.
            GetRandomColorBasedOnSpawnableInfo(TileKind.normal, out color);
            // With exceptItem set, only a plain normal tile is made, but this branch is still
            // reached only when MagicHatTileInfos is non-empty.
            return new TileInfo((int)TileKind.normal, (int)color, 0, 0);
        }


        // Reached when the weighted walk finds no entry, for example when all weights are 0.
        return TMonoSingleton<LogicDataManager>.Instance.MagicHatDefaultSpawnTableStorage.GetRandomTileInfoCreatedByMagicHatDefault();
    }
    #endregion
}   // class StageSpec.
