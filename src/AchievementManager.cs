using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

using ElneFen.Logic;

/// <summary>
/// The player's achievements as the server sends them (login, reward results, UpdateInfo of any
/// result). An achievement that reaches its goal is also reported to the platform's achievements.
/// </summary>
public class AchievementManager : TMonoSingleton<AchievementManager>
{
    #region Private Fields

    List<UIAchievementItemData> m_achievementItemDataList = new List<UIAchievementItemData>();
    Dictionary<int, UIAchievementItemData> m_achievementItemDataDict = new Dictionary<int, UIAchievementItemData>();

    #endregion

    #region Properties

    public List<UIAchievementItemData> AchievementItemDataList { get { return m_achievementItemDataList; } }
    public Dictionary<int, UIAchievementItemData> AchievementItemDataDict { get { return m_achievementItemDataDict; } }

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

    #region Achievements

    public void ResetAll()
    {
        m_achievementItemDataList.Clear();
        m_achievementItemDataDict.Clear();
    }

    /// <summary>
    /// Adds an achievement the server gave, with its progress. An id missing from the table is
    /// ignored; a known id is replaced.
    /// </summary>
    public void CreateAchievement(int achievementId, int count, bool isClear)
    {
        AchievementData achievementData = LogicDataManager.Instance.AchievementDataStorage.GetAchievementData(achievementId);
        if (achievementData == null)
        {
            Logger.LogWarning("achievement : " + achievementId + " doesn't exists!", "#000000");
            return;
        }

        UIAchievementItemData itemData = new UIAchievementItemData();
        itemData.Initialize(achievementData);
        itemData.UpdateProgress(count, isClear);

        UIAchievementItemData oldData;
        if (m_achievementItemDataDict.TryGetValue(achievementId, out oldData))
        {
            m_achievementItemDataList.Remove(oldData);
        }
        m_achievementItemDataDict[achievementId] = itemData;
        m_achievementItemDataList.Add(itemData);
    }

    /// <summary>
    /// New progress from the server. When it makes the achievement claimable, the platform is told
    /// the achievement is complete and its notice scrolls.
    /// </summary>
    public void UpdateProgress(int achievementId, int count, bool isClear)
    {
        UIAchievementItemData itemData;
        if (!m_achievementItemDataDict.TryGetValue(achievementId, out itemData))
        {
            return;
        }

        bool wasReached = itemData.CurrentProgress >= itemData.MaxProgress;
        if (itemData.UpdateProgress(count, isClear) && !wasReached)
        {
            reportToPlatform(itemData.AchievementData);

            Sprite sprite;
            TMonoSingleton<SpriteManager>.Instance.MissionSpriteDict.TryGetValue(itemData.AchievementData.icon, out sprite);
            TMonoSingleton<NoticeManager>.Instance.CreateNotice(NoticeType.Achievement, achievementId, sprite,
                LogicDataManager.Instance.StringBagStorage.GetString(itemData.AchievementData.name), itemData.GetDescriptionString());
        }
    }

    /// <summary>
    /// The achievement's reward was taken.
    /// </summary>
    public void ClearAchievement(int achievementId)
    {
        UIAchievementItemData itemData;
        if (m_achievementItemDataDict.TryGetValue(achievementId, out itemData))
        {
            itemData.UpdateProgress(itemData.CurrentProgress, true);
        }
    }

    #endregion

    #region Platform

    /// <summary>
    /// The achievement's id on this device's store: the Kakao build's id when the table has one,
    /// else the plain store id; empty when the achievement has none.
    /// </summary>
    string getPlatformAchievementID(AchievementData achievementData)
    {
        string id;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            id = string.IsNullOrEmpty(achievementData.achievementKakaoAppleID) ? achievementData.achievementAppleID : achievementData.achievementKakaoAppleID;
        }
        else
        {
            id = string.IsNullOrEmpty(achievementData.achievementKakaoGoogleID) ? achievementData.achievementGoogleID : achievementData.achievementKakaoGoogleID;
        }
        return id == null ? string.Empty : id;
    }

    void reportToPlatform(AchievementData achievementData)
    {
        string platformId = getPlatformAchievementID(achievementData);
        if (string.IsNullOrEmpty(platformId) || GameCenterManager.Instance == null)
        {
            return;
        }

        // 100 percent: the achievement is complete.
        GameCenterManager.Instance.ReportAchievement(platformId, 100.0, (result) => { });
    }

    #endregion
}
