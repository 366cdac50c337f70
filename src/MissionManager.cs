using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

using ElneFen.Logic;
using BPProtocol;

/// <summary>
/// The day's missions and what the current stage did towards them. The server owns the progress:
/// it sends the missions (login, new day) and their progress (UpdateInfo of any result); the
/// client counts a stage's play and reports it with the stage clear.
/// </summary>
public class MissionManager : TMonoSingleton<MissionManager>
{
    #region Goal Types

    // Values of MissionData.goalType the client knows. Other goals (stages cleared, lives sent,
    // ...) are counted by the server alone.
    public const int kGoalTypeAllMissionClear = 1;      // the day's other missions rewarded; the all-clear mission
    public const int kGoalTypeMakeSpecialBlock = 2;     // special blocks made; objectValue = TileKind, 0 = any
    public const int kGoalTypeBreakBlock = 3;           // blocks broken
    public const int kGoalTypeBreakBlockInOneMove = 4;  // moves that broke at least objectValue blocks
    public const int kGoalTypeUseSkill = 5;             // character skills used

    #endregion

    #region Private Fields

    List<UIMissionItemData> m_missionItemDataList = new List<UIMissionItemData>();
    Dictionary<int, UIMissionItemData> m_missionItemDataDict = new Dictionary<int, UIMissionItemData>();
    UIMissionItemData m_allClearMission;

    // What the stage being played did.
    Dictionary<TileKind, int> m_specialBlockCreationDict = new Dictionary<TileKind, int>();
    int m_brokenBlockCount;
    List<int> m_blockDestroyCountPerMove = new List<int>();

    #endregion

    #region Properties

    /// <summary>
    /// The day's missions without the all-clear mission.
    /// </summary>
    public List<UIMissionItemData> MissionItemDataList { get { return m_missionItemDataList; } }

    /// <summary>
    /// Every mission of the day by id, the all-clear mission included.
    /// </summary>
    public Dictionary<int, UIMissionItemData> MissionItemDataDict { get { return m_missionItemDataDict; } }

    /// <summary>
    /// The mission rewarded for clearing the day's others. Until the server sends one it is a
    /// placeholder marked as taken, so it never shows as claimable.
    /// </summary>
    public UIMissionItemData AllClearMission { get { return m_allClearMission; } }

    #endregion

    #region Override Methods

    public override void Initialize()
    {
        ResetAll();
    }

    public override void Destroy()
    {
    }

    #endregion

    #region Missions

    /// <summary>
    /// Forgets the day's missions and the stage counts (logout, new day).
    /// </summary>
    public void ResetAll()
    {
        m_missionItemDataList.Clear();
        m_missionItemDataDict.Clear();

        m_allClearMission = new UIMissionItemData();
        m_allClearMission.IsAlreadyCleared = true;

        ResetProgres();
    }

    /// <summary>
    /// Adds a mission the server gave, with its progress. An id missing from the mission table is
    /// ignored; a known id is replaced.
    /// </summary>
    public void CreateMission(int missionId, int count, bool isClear)
    {
        MissionData missionData = LogicDataManager.Instance.MissionDataStorage.GetMissionData(missionId);
        if (missionData == null)
        {
            Logger.LogWarning("mission : " + missionId + " doesn't exists!", "#000000");
            return;
        }

        UIMissionItemData itemData = new UIMissionItemData();
        itemData.Initialize(missionData);
        itemData.UpdateProgress(count, isClear);

        UIMissionItemData oldData;
        if (m_missionItemDataDict.TryGetValue(missionId, out oldData))
        {
            m_missionItemDataList.Remove(oldData);
        }
        m_missionItemDataDict[missionId] = itemData;

        if ((int)missionData.goalType == kGoalTypeAllMissionClear)
        {
            m_allClearMission = itemData;
        }
        else
        {
            m_missionItemDataList.Add(itemData);
        }
    }

    /// <summary>
    /// New progress from the server. The mission shows as claimable once its progress reaches the
    /// goal while the reward is not taken, and its notice scrolls then.
    /// </summary>
    public void UpdateProgress(int missionId, int count, bool isClear)
    {
        UIMissionItemData itemData;
        if (!m_missionItemDataDict.TryGetValue(missionId, out itemData))
        {
            return;
        }

        // The progress that makes the mission claimable scrolls its notice.
        bool wasReached = itemData.CurrentMissionProgress >= itemData.MaxMissionProgress;
        if (itemData.UpdateProgress(count, isClear) && !wasReached)
        {
            Sprite sprite;
            TMonoSingleton<SpriteManager>.Instance.MissionSpriteDict.TryGetValue(itemData.MissionData.icon, out sprite);
            TMonoSingleton<NoticeManager>.Instance.CreateNotice(NoticeType.Mission, missionId, sprite,
                LogicDataManager.Instance.StringBagStorage.GetString(itemData.MissionData.name), itemData.GetDescriptionString());
        }
    }

    /// <summary>
    /// The mission's reward was taken.
    /// </summary>
    public void ClearMission(int missionId)
    {
        UIMissionItemData itemData;
        if (m_missionItemDataDict.TryGetValue(missionId, out itemData))
        {
            itemData.UpdateProgress(itemData.CurrentMissionProgress, true);
        }
    }

    #endregion

    #region Stage Play

    /// <summary>
    /// A stage starts: its counts go back to zero.
    /// </summary>
    public void ResetProgres()
    {
        m_specialBlockCreationDict.Clear();
        m_brokenBlockCount = 0;
        m_blockDestroyCountPerMove.Clear();
    }

    public void AddSpecialBlockCreationCount(TileKind kind, int count)
    {
        int current;
        m_specialBlockCreationDict.TryGetValue(kind, out current);
        m_specialBlockCreationDict[kind] = current + count;
    }

    public void AddBrokenBlock(int count)
    {
        m_brokenBlockCount += count;
    }

    public void RecordBlockDestroyCountInOneMove(int count)
    {
        m_blockDestroyCountPerMove.Add(count);
    }

    /// <summary>
    /// The stage's play for the clear report: moves used and left, skills used, and for each open
    /// mission the client can measure, the progress this stage made (Count is an increment).
    /// </summary>
    public PlayLogInfo ReportProgressToServer(int inMove, int remainMove, int skillUseCount)
    {
        PlayLogInfo playLog = new PlayLogInfo();
        playLog.InMove = inMove;
        playLog.RemainMove = remainMove;
        playLog.SkillUseCount = skillUseCount;
        playLog.MissionList = new List<MissionInfo>();

        foreach (var itemData in m_missionItemDataList)
        {
            if (itemData.IsAlreadyCleared)
            {
                continue;
            }

            int progress = getStageProgress(itemData.MissionData, skillUseCount);
            if (progress > 0)
            {
                MissionInfo missionInfo = new MissionInfo();
                missionInfo.MissionID = itemData.MissionData.ID;
                missionInfo.Count = progress;
                missionInfo.IsClear = false;
                playLog.MissionList.Add(missionInfo);
            }
        }

        return playLog;
    }

    int getStageProgress(MissionData missionData, int skillUseCount)
    {
        switch ((int)missionData.goalType)
        {
            case kGoalTypeMakeSpecialBlock:
                {
                    int count = 0;
                    foreach (var pair in m_specialBlockCreationDict)
                    {
                        if (missionData.objectValue == 0 || (int)pair.Key == missionData.objectValue)
                        {
                            count += pair.Value;
                        }
                    }
                    return count;
                }

            case kGoalTypeBreakBlock:
                return m_brokenBlockCount;

            case kGoalTypeBreakBlockInOneMove:
                return m_blockDestroyCountPerMove.FindAll(x => x >= missionData.objectValue).Count;

            case kGoalTypeUseSkill:
                return skillUseCount;
        }

        return 0;
    }

    #endregion
}
