using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PelbeLor.Library;

using ElneFen.Data;
using ElneFen.Logic;
using BPProtocol;
using BPProtocol.Utility;

/// <summary>
/// The logged-in player's state on the client. BPNetworkManager fills it from the login result and
/// keeps it in step with every later result; the screens read and change it from here.
/// </summary>
public class ClientDataManager : TMonoSingleton<ClientDataManager>
{
    #region Constants

    // PlayerPrefs keys of the values kept on the device.
    const string m_kBGMOnKey = "kSettingBGMOn";
    const string m_kFXOnKey = "kSettingFXOn";
    const string m_kPushOnKey = "kSettingPushOn";
    const string m_kRateShowTimeKey = "kRateShowTime";
    const string m_kAlreadyRateKey = "kAlreadyRate";
    const string m_kClientCashingDataKey = "kClientCashingData";

    // In the stage editor every stage counts as open.
    const int m_kEditorMaxPlayAbleStage = 9999;

    #endregion

    #region Private Fields

    List<Character> m_characterList = new List<Character>();
    Character m_currentCharacter;

    // Character data ids ever collected, and collection ids whose reward was taken.
    HashSet<int> m_collectedCharacterSet = new HashSet<int>();
    List<int> m_completedCollectionList = new List<int>();
    List<int> m_newGachaCharacterList = new List<int>();

    // Game friends keyed by platform uid, and the platform friend ids of the last friend list.
    Dictionary<string, FriendInfo> m_friendInfoDict = new Dictionary<string, FriendInfo>();
    FriendInfo m_selectedFriend;

    List<ItemInfo> m_usedItemInfoList = new List<ItemInfo>();

    ClientCashingData m_clientCashingData;

    // Friend and NPC scores of one stage, best first, with the player's own entry.
    List<ScoreInfo> m_stageScoreList = new List<ScoreInfo>();
    int m_stageScoreListStage = -1;
    // A normal stage cleared before its score board was built, and the player's best before that clear.
    int m_unrankedClearStage = -1;
    int m_bestBeforeClear;

    // Season of each weekly-ranking stage cleared in this session.
    Dictionary<int, int> m_rankStageSeasonDict = new Dictionary<int, int>();

    FriendsCacheInfo m_friendsCacheInfo;

    bool m_pushOn = true;
    bool m_isBeatLevel = false;

    #endregion

    #region Account And Session

    public string UserUID { get; set; }
    public string LastSessionKey { get; set; }
    public BPProtocol.PlatformInfo PlatformInfo { get; set; }
    public BPProtocol.PlatformType PlatformType { get; set; }
    public DateTime JoinDate { get; set; }
    public string Nickname { get; set; }
    public int NicknameChangeCount { get; set; }
    public string ProfileImageUrl { get; set; }
    public bool ProfilePrivate { get; set; }

    #endregion

    #region Currency And Lives

    public int Cash { get; set; }
    public int Gold { get; set; }
    public LifeInfo LifeInfo { get; set; }
    public DateTime UnlimitedLife { get; set; }
    public LifeSendInfo LifeSendInfo { get; set; }

    #endregion

    #region Progress

    public int LastClearedStage { get; set; }
    public int MaxPlayAbleStage { get; set; }
    public int CurrentPlayingStage { get; set; }
    public int LastClearedEventStage { get; set; }
    public bool IsMaxEventStageCleared { get; set; }
    public List<StageClearInfo> StageClearInfos { get; set; }
    public int? StarScore { get; set; }
    public bool IsRankingUp { get; set; }
    public bool IsBeatLevel { get { return m_isBeatLevel; } }

    #endregion

    #region Items, Characters, Decorations

    public List<ItemInfo> ItemInfos { get; set; }
    public List<ItemInfo> UsedItemInfoList { get { return m_usedItemInfoList; } }
    public Character CurrentCharacter { get { return m_currentCharacter; } }
    public List<int> NewGachaCharacterList { get { return m_newGachaCharacterList; } }
    public List<DecoInfo> DecoInfoList { get; set; }

    #endregion

    #region Social

    /// <summary>
    /// The friends the server kept from the last refresh; they stand in until fresh ones come.
    /// </summary>
    public FriendsCacheInfo FriendsCacheInfo
    {
        get { return m_friendsCacheInfo; }
        set
        {
            m_friendsCacheInfo = value;
            if (value != null && value.FriendInfos != null)
            {
                foreach (var friend in value.FriendInfos)
                {
                    if (friend != null && !string.IsNullOrEmpty(friend.PlatformUID))
                    {
                        m_friendInfoDict[friend.PlatformUID] = friend;
                    }
                }
            }
        }
    }
    public FriendInfo SelectedFriend { get { return m_selectedFriend; } }
    public List<PlatformMessageSendInfo> PlatformMessageSendList { get; set; }
    public List<PlatformInviteInfo> PlatformInviteList { get; set; }
    public bool PlatformInviteRewardReceived { get; set; }
    public int ShareCount { get; set; }
    public DateTime ShareLastCheck { get; set; }
    public ClientCashingData ClientCashingData { get { return m_clientCashingData; } }

    #endregion

    #region Rewards, Mail, Shop

    public List<RewardInfo> DailyRewardInfo { get; set; }
    public DateTime DailyRewardExpireTime { get; set; }
    public DateTime LastDailyRewardClaimTime { get; set; }
    public DateTime MissionExpireTime { get; set; }
    public List<AttendanceInfo> AttendanceList { get; set; }
    public List<PostInfo> PostInfos { get; set; }
    public List<IAPCountInfo> IAPCountInfos { get; set; }

    /// <summary>
    /// Rewards waiting to be shown on the world map; StageMapManager shows them once and sets this
    /// back to null.
    /// </summary>
    public List<RewardInfo> GetEventRewardInfoList { get; set; }

    #endregion

    #region Settings

    public bool PushOn { get { return m_pushOn; } }

    #endregion

    #region Override Methods

    public override void Initialize()
    {
        PlatformInfo = new BPProtocol.PlatformInfo();
        resetPlayerData();
        loadSettingValue();
        loadClientCashingData();
    }

    public override void Destroy()
    {
    }

    #endregion

    #region Reset

    /// <summary>
    /// Clears what the previous login left, before a login result is copied in. The platform
    /// credential stays, since the next login sends it.
    /// </summary>
    public void LoginReset()
    {
        resetPlayerData();
    }

    /// <summary>
    /// Forgets the player: state, session and the friend and NPC cache kept on the device. With
    /// isDeleteAll the device settings (sound, push, rating) go back to their defaults too.
    /// </summary>
    public void DeleteClientData(bool isDeleteAll = false)
    {
        resetPlayerData();

        UserUID = string.Empty;
        LastSessionKey = string.Empty;
        PlatformInfo = new BPProtocol.PlatformInfo();
        PlatformType = default(BPProtocol.PlatformType);

        // Cleared in place: NPCManager keeps a reference to this object.
        PlayerPrefs.DeleteKey(m_kClientCashingDataKey);
        m_clientCashingData.MapStageHalfIndex = 0;
        m_clientCashingData.FriendsInfoDict.Clear();
        m_clientCashingData.NPCDataDict.Clear();

        if (isDeleteAll)
        {
            PlayerPrefs.DeleteKey(m_kBGMOnKey);
            PlayerPrefs.DeleteKey(m_kFXOnKey);
            PlayerPrefs.DeleteKey(m_kPushOnKey);
            PlayerPrefs.DeleteKey(m_kRateShowTimeKey);
            PlayerPrefs.DeleteKey(m_kAlreadyRateKey);
            loadSettingValue();
        }

        PlayerPrefs.Save();
    }

    /// <summary>
    /// The stage editor plays without a server: a full stock of lives, nothing owned, every stage
    /// open. StageEditorManager then adds the test character and items.
    /// </summary>
    public void InitPropertiesForEditor()
    {
        resetPlayerData();

        UserUID = "Editor";
        Nickname = "Editor";

        int maxLife = 5;
        if (LogicDataManager.Instance != null && LogicDataManager.Instance.GameConstantsDataStorage != null)
        {
            maxLife = LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData.MaxLife;
        }
        LifeInfo.Value = maxLife;
        LifeInfo.LastRefreshTime = TimeUtility.ServerBaseUtcNow;

        LastClearedStage = 0;
        MaxPlayAbleStage = m_kEditorMaxPlayAbleStage;
        CurrentPlayingStage = 1;
    }

    void resetPlayerData()
    {
        m_characterList.Clear();
        m_currentCharacter = null;
        m_collectedCharacterSet.Clear();
        m_completedCollectionList.Clear();
        m_newGachaCharacterList.Clear();
        m_friendInfoDict.Clear();
        m_selectedFriend = null;
        m_usedItemInfoList.Clear();
        m_stageScoreList.Clear();
        m_stageScoreListStage = -1;
        m_unrankedClearStage = -1;
        m_rankStageSeasonDict.Clear();
        m_isBeatLevel = false;

        Nickname = string.Empty;
        NicknameChangeCount = 0;
        ProfileImageUrl = string.Empty;
        ProfilePrivate = false;
        JoinDate = DateTime.MinValue;

        Cash = 0;
        Gold = 0;
        LifeInfo = new LifeInfo();
        UnlimitedLife = DateTime.MinValue;
        LifeSendInfo = newLifeSendInfo();

        LastClearedStage = 0;
        MaxPlayAbleStage = 1;
        CurrentPlayingStage = 1;
        LastClearedEventStage = 0;
        IsMaxEventStageCleared = false;
        StageClearInfos = new List<StageClearInfo>();
        StarScore = 0;
        IsRankingUp = false;

        ItemInfos = new List<ItemInfo>();
        DecoInfoList = new List<DecoInfo>();

        m_friendsCacheInfo = null;
        PlatformMessageSendList = new List<PlatformMessageSendInfo>();
        PlatformInviteList = new List<PlatformInviteInfo>();
        PlatformInviteRewardReceived = false;
        ShareCount = 0;
        ShareLastCheck = DateTime.MinValue;

        DailyRewardInfo = new List<RewardInfo>();
        DailyRewardExpireTime = DateTime.MinValue;
        LastDailyRewardClaimTime = DateTime.MinValue;
        MissionExpireTime = DateTime.MinValue;
        AttendanceList = new List<AttendanceInfo>();
        PostInfos = new List<PostInfo>();
        IAPCountInfos = new List<IAPCountInfo>();
        GetEventRewardInfoList = null;
    }

    LifeSendInfo newLifeSendInfo()
    {
        LifeSendInfo info = new LifeSendInfo();
        info.LastSendTime = DateTime.MinValue;
        info.SendCount = 0;
        info.LifeSendFriendInfos = new List<LifeSendFriendInfo>();
        return info;
    }

    #endregion

    #region Daily Reset

    GameConstantsData gameConstants
    {
        get { return LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData; }
    }

    /// <summary>
    /// The start of the current day on the server clock: the last DailyRefreshTime o'clock.
    /// </summary>
    DateTime lastDailyResetTime
    {
        get { return TimeUtility.CalculateLastHourResetTime(TimeUtility.ServerBaseUtcNow, gameConstants.DailyRefreshTime); }
    }

    #endregion

    #region Currency

    public int GetCurrency(CurrencyType type)
    {
        switch (type)
        {
            case CurrencyType.kCurrencyGem:
                return Cash;
            case CurrencyType.Coin:
                return Gold;
        }
        return 0;
    }

    public bool CheckBuyAbleCurrency(CurrencyType type, int amount)
    {
        return GetCurrency(type) >= amount;
    }

    /// <summary>
    /// Takes a price paid on the server side off the local balance. A balance never goes below 0.
    /// </summary>
    public void DecreaseCurrency(CurrencyType type, int amount)
    {
        switch (type)
        {
            case CurrencyType.kCurrencyGem:
                Cash = Mathf.Max(0, Cash - amount);
                break;
            case CurrencyType.Coin:
                Gold = Mathf.Max(0, Gold - amount);
                break;
        }
    }

    /// <summary>
    /// Adds what the server granted: every amount in the result is a gain, and a later end of
    /// unlimited lives replaces the held one. Lives may go past the maximum (bought or gifted lives
    /// are kept); the currency panel is refreshed with its effect.
    /// </summary>
    public void GiveReward(RewardResultInfo reward)
    {
        if (reward == null)
        {
            return;
        }

        Cash += reward.Cash;
        Gold += reward.Gold;

        if (reward.Life != 0)
        {
            LifeInfo.Value += reward.Life;
        }

        if (reward.ItemInfos != null)
        {
            foreach (var item in reward.ItemInfos)
            {
                AddUserItem((IngameItemType)item.ItemID, item.Count);
            }
        }

        if (reward.CharacterInfos != null)
        {
            foreach (var character in reward.CharacterInfos)
            {
                AddNewCharacter(character.DataID, character.UID);
            }
        }

        if (reward.DecoInfos != null)
        {
            foreach (var deco in reward.DecoInfos)
            {
                AddDecoInfo(deco);
            }
        }

        if (reward.UnlimitedLife > UnlimitedLife)
        {
            UnlimitedLife = reward.UnlimitedLife;
        }

        if (UIManager.Instance != null)
        {
            var currencyUI = UIManager.Instance.GetUI(UIType.kCurrency) as UICurrency;
            if (currencyUI != null)
            {
                currencyUI.UpdateCurrency(false);
            }
        }
    }

    #endregion

    #region Lives

    /// <summary>
    /// Seconds until the next life comes back, or -1 when the stock is full (UICurrency shows "Max").
    /// Lives come back LifeRefreshAmount at a time, every LifeRefreshMinute minutes after LastRefreshTime.
    /// </summary>
    public int GetLifeRemainTime()
    {
        if (LifeInfo == null || LifeInfo.Value >= gameConstants.MaxLife)
        {
            return -1;
        }

        int interval = Mathf.Max(1, gameConstants.LifeRefreshMinute * 60);
        double elapsed = (TimeUtility.ServerBaseUtcNow - LifeInfo.LastRefreshTime).TotalSeconds;
        if (elapsed < 0)
        {
            return interval;
        }

        return interval - (int)(elapsed % interval);
    }

    /// <summary>
    /// Seconds until the stock is full, or 0 when it is. For example 2 of 5 lives, one life per
    /// 30 minutes and 10 minutes to the next: 600 + 2 * 1800 = 4200.
    /// </summary>
    public int GetLifeMaxRemainTime()
    {
        if (LifeInfo == null || LifeInfo.Value >= gameConstants.MaxLife)
        {
            return 0;
        }

        int interval = Mathf.Max(1, gameConstants.LifeRefreshMinute * 60);
        int amount = Mathf.Max(1, gameConstants.LifeRefreshAmount);
        int refreshCount = (gameConstants.MaxLife - LifeInfo.Value + amount - 1) / amount;

        return GetLifeRemainTime() + (refreshCount - 1) * interval;
    }

    /// <summary>
    /// Starts a new day of life gifts: after the daily reset the gift count and the friends already
    /// given a life are cleared.
    /// </summary>
    public void UpdateLifeSendInfo()
    {
        if (LifeSendInfo == null)
        {
            LifeSendInfo = newLifeSendInfo();
            return;
        }

        if (LifeSendInfo.LifeSendFriendInfos == null)
        {
            LifeSendInfo.LifeSendFriendInfos = new List<LifeSendFriendInfo>();
        }

        if (LifeSendInfo.LastSendTime < lastDailyResetTime)
        {
            LifeSendInfo.SendCount = 0;
            LifeSendInfo.LifeSendFriendInfos.Clear();
        }
    }

    #endregion

    #region Items

    ItemInfo findItem(List<ItemInfo> list, IngameItemType type)
    {
        return list.Find(x => x.ItemID == (int)type);
    }

    public int GetUserItemCount(IngameItemType type)
    {
        if (ItemInfos == null)
        {
            return 0;
        }

        ItemInfo info = findItem(ItemInfos, type);
        return info != null ? info.Count : 0;
    }

    public int GetItemCount(IngameItemType type)
    {
        return GetUserItemCount(type);
    }

    public void AddUserItem(IngameItemType type, int count)
    {
        if (ItemInfos == null)
        {
            ItemInfos = new List<ItemInfo>();
        }

        ItemInfo info = findItem(ItemInfos, type);
        if (info == null)
        {
            info = new ItemInfo();
            info.ItemID = (int)type;
            info.Count = 0;
            ItemInfos.Add(info);
        }
        info.Count += count;
    }

    /// <summary>
    /// Uses one item: the held count drops by one (not below 0) and the use is recorded for the
    /// next stage report. The record is also kept on the device, so a use the server has not
    /// heard of yet goes with the next login.
    /// </summary>
    public void UseUserItem(IngameItemType type)
    {
        if (type == IngameItemType.none)
        {
            return;
        }

        if (ItemInfos != null)
        {
            ItemInfo info = findItem(ItemInfos, type);
            if (info != null && info.Count > 0)
            {
                info.Count--;
            }
        }

        ItemInfo used = findItem(m_usedItemInfoList, type);
        if (used == null)
        {
            used = new ItemInfo();
            used.ItemID = (int)type;
            used.Count = 0;
            m_usedItemInfoList.Add(used);
        }
        used.Count++;

        saveUsedItemInfo();
    }

    /// <summary>
    /// The server has the uses (stage enter or stage clear accepted): the record is dropped here
    /// and on the device.
    /// </summary>
    public void ClearUsedItemInfo()
    {
        m_usedItemInfoList.Clear();

        if (UserManager.Instance != null && UserManager.Instance.UseItemInfoData != null)
        {
            UserManager.Instance.ClearItemUseInfo();
        }
    }

    void saveUsedItemInfo()
    {
        if (UserManager.Instance == null)
        {
            return;
        }

        if (UserManager.Instance.UseItemInfoData == null)
        {
            UserManager.Instance.GetItemUseList();
        }

        List<ItemInfo> copy = new List<ItemInfo>();
        foreach (var item in m_usedItemInfoList)
        {
            ItemInfo info = new ItemInfo();
            info.ItemID = item.ItemID;
            info.Count = item.Count;
            copy.Add(info);
        }
        UserManager.Instance.SetItemUse(copy);
    }

    public bool HasFreeGachaCoupon()
    {
        return GetItemCount(IngameItemType.NormalCoupon) > 0 || GetItemCount(IngameItemType.PremiumCoupon) > 0;
    }

    /// <summary>
    /// The gacha tutorial draws with a normal coupon, so it is shown only while one is held.
    /// </summary>
    public bool IsGachaTutorialAble()
    {
        return GetItemCount(IngameItemType.NormalCoupon) > 0;
    }

    #endregion

    #region Characters

    public Character GetCurrentCharacter()
    {
        return m_currentCharacter;
    }

    /// <summary>
    /// Adds an owned character instance. Its data id joins the collected set; the instance is
    /// returned so callers can show or select it.
    /// </summary>
    public Character AddNewCharacter(int dataId, string uid)
    {
        Character character = m_characterList.Find(x => x.m_uid == uid && x.m_id == dataId);
        if (character == null)
        {
            character = new Character();
            character.m_id = dataId;
            character.m_uid = uid;
            m_characterList.Add(character);
        }

        m_collectedCharacterSet.Add(dataId);
        return character;
    }

    public void SetCurrentCharacter(Character character)
    {
        m_currentCharacter = character;
    }

    /// <summary>
    /// Selects the owned instance with this uid. An unknown uid selects the first owned character,
    /// so a player always has one to play with.
    /// </summary>
    public void SetCurrentCharacter(string uid)
    {
        Character character = m_characterList.Find(x => x.m_uid == uid);
        if (character == null && m_characterList.Count > 0)
        {
            character = m_characterList[0];
        }
        m_currentCharacter = character;
    }

    /// <summary>
    /// The first owned instance of a character data id, or null.
    /// </summary>
    public Character FindCharacter(int dataId)
    {
        if (m_currentCharacter != null && m_currentCharacter.m_id == dataId)
        {
            return m_currentCharacter;
        }
        return m_characterList.Find(x => x.m_id == dataId);
    }

    public int GetCharacterCount(int dataId)
    {
        return m_characterList.FindAll(x => x.m_id == dataId).Count;
    }

    public void RemoveCharacter(string uid)
    {
        m_characterList.RemoveAll(x => x.m_uid == uid);
        if (m_currentCharacter != null && m_currentCharacter.m_uid == uid)
        {
            SetCurrentCharacter(string.Empty);
        }
    }

    /// <summary>
    /// Picks one owned instance for each combine material, never the same one twice and the
    /// current character only when no other instance is left. False when a material is missing.
    /// </summary>
    public bool GetSelectedCharacterUID(List<CharacterData> characterDataList, out List<string> selectedUIDList)
    {
        selectedUIDList = new List<string>();

        foreach (var data in characterDataList)
        {
            List<string> picked = selectedUIDList;
            Character character = m_characterList.Find(x => x.m_id == data.ID && x != m_currentCharacter && !picked.Contains(x.m_uid));
            if (character == null)
            {
                character = m_characterList.Find(x => x.m_id == data.ID && !picked.Contains(x.m_uid));
            }

            if (character == null)
            {
                selectedUIDList.Clear();
                return false;
            }

            selectedUIDList.Add(character.m_uid);
        }

        return selectedUIDList.Count > 0;
    }

    public bool IsCharacterAlreadyGained(int dataId)
    {
        return m_collectedCharacterSet.Contains(dataId) || GetCharacterCount(dataId) > 0;
    }

    public void AddNewGachaCharacterList(int dataId)
    {
        if (!m_newGachaCharacterList.Contains(dataId))
        {
            m_newGachaCharacterList.Add(dataId);
        }
    }

    public bool IsNewGachaCharacter(int dataId)
    {
        return m_newGachaCharacterList.Contains(dataId);
    }

    public void ClearNewGachaCharacterList()
    {
        m_newGachaCharacterList.Clear();
    }

    /// <summary>
    /// Keeps the collection book from the login result: character ids ever collected and the
    /// collections whose reward was taken.
    /// </summary>
    public void StoreCollection(List<int> characterList, List<int> completedCollectionList)
    {
        m_collectedCharacterSet.Clear();
        if (characterList != null)
        {
            foreach (var id in characterList)
            {
                m_collectedCharacterSet.Add(id);
            }
        }
        foreach (var character in m_characterList)
        {
            m_collectedCharacterSet.Add(character.m_id);
        }

        m_completedCollectionList.Clear();
        if (completedCollectionList != null)
        {
            m_completedCollectionList.AddRange(completedCollectionList);
        }
    }

    /// <summary>
    /// True when the collection's reward has been taken.
    /// </summary>
    public bool IsCollectionComplete(int collectionId)
    {
        return m_completedCollectionList.Contains(collectionId);
    }

    public void AddCollectionComplete(int collectionId)
    {
        if (!m_completedCollectionList.Contains(collectionId))
        {
            m_completedCollectionList.Add(collectionId);
        }
    }

    /// <summary>
    /// True when some collection has every character owned and its reward not yet taken, the
    /// same test the collection screen makes.
    /// </summary>
    public bool HasCompleteButNoRewardCollection()
    {
        foreach (var pair in LogicDataManager.Instance.CharacterCollectionDataStorage.CharacterCollectionDataDict)
        {
            if (IsCollectionComplete(pair.Key))
            {
                continue;
            }

            bool isComplete = pair.Value.characterList.Count > 0;
            foreach (var characterId in pair.Value.characterList)
            {
                if (!LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict.ContainsKey(characterId))
                {
                    continue;
                }
                if (GetCharacterCount(characterId) <= 0)
                {
                    isComplete = false;
                    break;
                }
            }

            if (isComplete)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Decorations

    /// <summary>
    /// Adds a bought decoration. A decoration is owned once, so a second copy of an id is ignored.
    /// </summary>
    public void AddDecoInfo(DecoInfo info)
    {
        if (DecoInfoList == null)
        {
            DecoInfoList = new List<DecoInfo>();
        }

        if (DecoInfoList.Find(x => x.DecoID == info.DecoID) == null)
        {
            DecoInfoList.Add(info);
        }
    }

    #endregion

    #region Stage Clear And Scores

    StageClearInfo findStageClearInfo(PlayType type, int stageNum)
    {
        if (StageClearInfos == null)
        {
            return null;
        }
        return StageClearInfos.Find(x => x.PlayType == type && x.Stage == stageNum);
    }

    /// <summary>
    /// Records a clear: the best score and the most stars are kept, so a weaker replay changes
    /// nothing. A weekly-ranking clear is recorded for the running season.
    /// </summary>
    public void SetStageClearInfo(PlayType type, int stageNum, int score, int starRate)
    {
        m_isBeatLevel = false;

        if (StageClearInfos == null)
        {
            StageClearInfos = new List<StageClearInfo>();
        }

        StageClearInfo info = findStageClearInfo(type, stageNum);
        if (info == null)
        {
            info = new StageClearInfo();
            info.PlayType = type;
            info.Stage = stageNum;
            StageClearInfos.Add(info);
        }

        if (type == PlayType.NORMAL)
        {
            StarScore = StarScore.GetValueOrDefault() + Mathf.Max(0, starRate - info.StarRate);
            m_unrankedClearStage = stageNum;
            m_bestBeforeClear = info.Score;
        }

        info.Score = Mathf.Max(info.Score, score);
        info.StarRate = Mathf.Max(info.StarRate, starRate);

        if (type == PlayType.WEEKLY_RANK)
        {
            m_rankStageSeasonDict[stageNum] = LogicDataManager.Instance.RankingMapDataStorage.GetSeasonID(TimeUtility.ServerBaseUtcNow);
        }
    }

    public int GetStarTier(PlayType type, int stageNum)
    {
        StageClearInfo info = findStageClearInfo(type, stageNum);
        return info != null ? info.StarRate : 0;
    }

    public int GetBestScore(PlayType type, int stageNum)
    {
        StageClearInfo info = findStageClearInfo(type, stageNum);
        return info != null ? info.Score : 0;
    }

    /// <summary>
    /// Stars of a weekly-ranking stage in the given season. The server sends the running season's
    /// clears; a clear made here in another season counts as none.
    /// </summary>
    public int GetWeeklyRankStarTier(int stageNum, int seasonId)
    {
        StageClearInfo info = findStageClearInfo(PlayType.WEEKLY_RANK, stageNum);
        int clearSeasonId;
        if (info == null || (m_rankStageSeasonDict.TryGetValue(stageNum, out clearSeasonId) && clearSeasonId != seasonId))
        {
            return 0;
        }
        return info.StarRate;
    }

    /// <summary>
    /// Sets the event progress from the clears the server holds: the number of stages of the
    /// running event cleared in a row from its first stage.
    /// </summary>
    public void InitLastClearedEventStage()
    {
        LastClearedEventStage = 0;
        IsMaxEventStageCleared = false;

        if (EventStageManager.Instance == null || EventStageManager.Instance.CurrentEventMapData == null)
        {
            return;
        }

        var stageList = EventStageManager.Instance.CurrentEventMapData.eventStageDataList;
        for (int i = 0; i < stageList.Count; ++i)
        {
            if (findStageClearInfo(PlayType.Event, stageList[i].eventStage) == null)
            {
                break;
            }
            LastClearedEventStage = i + 1;
        }
    }

    /// <summary>
    /// Builds the stage's score board: friends (from the server), the NPC rivals and the player,
    /// best first. With isShow the rank panel shows it when it is ready.
    /// </summary>
    public void SetStageScoreList(int stageNum, bool isShow)
    {
        if (BPNetworkManager.Instance == null)
        {
            setStageScoreList(stageNum, new List<ScoreInfo>(), isShow);
            return;
        }

        BPNetworkManager.Instance.GetFriendsStageRanking(stageNum, (stage, friendScoreList) =>
        {
            setStageScoreList(stage, friendScoreList, isShow);
        });
    }

    void setStageScoreList(int stageNum, List<ScoreInfo> friendScoreList, bool isShow)
    {
        List<ScoreInfo> scoreList = new List<ScoreInfo>();

        if (friendScoreList != null)
        {
            foreach (var score in friendScoreList)
            {
                if (score.UID != UserUID)
                {
                    scoreList.Add(score);
                }
            }
        }

        if (NPCManager.Instance != null)
        {
            scoreList.AddRange(NPCManager.Instance.GetCharacterScoreList(stageNum));
        }

        // A clear not yet on a board is put on it from the best before it, so that its rise is seen.
        int myScore = stageNum == m_unrankedClearStage ? m_bestBeforeClear : GetBestScore(PlayType.NORMAL, stageNum);
        if (myScore > 0)
        {
            ScoreInfo mine = new ScoreInfo();
            mine.UID = UserUID;
            mine.Score = myScore;
            scoreList.Add(mine);
        }

        sortScoreList(scoreList);

        m_stageScoreList = scoreList;
        m_stageScoreListStage = stageNum;
        if (stageNum == m_unrankedClearStage)
        {
            UpdateClearedMyScore(stageNum);
        }

        if (isShow && UIManager.Instance != null)
        {
            UIRank rankUI = UIManager.Instance.GetUI(UIType.kRank) as UIRank;
            if (rankUI != null)
            {
                rankUI.ShowCurrentRank(scoreList);
            }
        }
    }

    /// <summary>
    /// Best score first; on a tie the player comes after the others, so a tie passes nobody.
    /// </summary>
    void sortScoreList(List<ScoreInfo> scoreList)
    {
        string myUID = UserUID;
        List<ScoreInfo> ordered = new List<ScoreInfo>(scoreList);
        scoreList.Sort((a, b) =>
        {
            int result = b.Score.CompareTo(a.Score);
            if (result != 0)
            {
                return result;
            }
            bool isAMine = a.UID == myUID;
            bool isBMine = b.UID == myUID;
            if (isAMine != isBMine)
            {
                return isAMine ? 1 : -1;
            }
            return ordered.IndexOf(a).CompareTo(ordered.IndexOf(b));
        });
    }

    /// <summary>
    /// Puts the player's new best score of a normal stage into that stage's score board. When the
    /// player moves up past someone, IsRankingUp is set and the ranking-up screen is given the
    /// one just passed.
    /// </summary>
    public void UpdateClearedMyScore(int stageNum)
    {
        if (m_stageScoreListStage != stageNum)
        {
            return;
        }
        m_unrankedClearStage = -1;

        int oldIndex = m_stageScoreList.FindIndex(x => x.UID == UserUID);
        ScoreInfo mine = oldIndex >= 0 ? m_stageScoreList[oldIndex] : null;
        if (mine == null)
        {
            mine = new ScoreInfo();
            mine.UID = UserUID;
            m_stageScoreList.Add(mine);
            oldIndex = m_stageScoreList.Count - 1;
        }

        mine.Score = GetBestScore(PlayType.NORMAL, stageNum);
        m_stageScoreList.RemoveAt(oldIndex);

        int newIndex = m_stageScoreList.FindIndex(x => x.Score < mine.Score);
        if (newIndex < 0)
        {
            newIndex = m_stageScoreList.Count;
        }
        m_stageScoreList.Insert(newIndex, mine);

        if (newIndex < oldIndex)
        {
            ScoreInfo passed = m_stageScoreList[newIndex + 1];
            IsRankingUp = true;

            if (UIManager.Instance != null)
            {
                UIRankingUp rankingUpUI = UIManager.Instance.GetUI(UIType.kRankingUp) as UIRankingUp;
                if (rankingUpUI != null)
                {
                    rankingUpUI.SetRankingUpInfo(stageNum, newIndex + 1, newIndex + 2, passed);
                }
            }
        }
    }

    /// <summary>
    /// Called when the furthest stage is cleared, before LastClearedStage moves on. A friend whose
    /// progress equals the old progress is now behind: IsBeatLevel is set and the beat-level
    /// screen is given that friend.
    /// </summary>
    public void CheckBeatLevel(int lastClearedStage)
    {
        m_isBeatLevel = false;

        int clearedStage = lastClearedStage + 1;
        foreach (var friend in GetFriendsInfoList())
        {
            if (friend.LastClearStage >= lastClearedStage && friend.LastClearStage < clearedStage)
            {
                m_isBeatLevel = true;

                if (UIManager.Instance != null)
                {
                    UIRankingUp rankingUpUI = UIManager.Instance.GetUI(UIType.kRankingUp) as UIRankingUp;
                    if (rankingUpUI != null)
                    {
                        rankingUpUI.SetBeatLevelInfo(clearedStage, friend);
                    }
                }
                break;
            }
        }
    }

    #endregion

    #region Friends

    /// <summary>
    /// The game friends known from the platform friend list, without the player.
    /// </summary>
    public List<FriendInfo> GetFriendsInfoList()
    {
        List<FriendInfo> list = new List<FriendInfo>();
        foreach (var friend in m_friendInfoDict.Values)
        {
            if (friend.UID != UserUID)
            {
                list.Add(friend);
            }
        }
        return list;
    }

    /// <summary>
    /// Takes the platform friend ids and answers which of them to ask the server about: those not
    /// in the server's friend cache of today. Until the answer comes, friends cached on the device
    /// stand in, so a failed request still leaves a friend list.
    /// </summary>
    public List<string> GetUpdatableFriendList(List<string> platformFriendList)
    {
        List<string> updateList = new List<string>();
        if (platformFriendList == null)
        {
            return updateList;
        }

        foreach (var platformUID in platformFriendList)
        {
            if (string.IsNullOrEmpty(platformUID) || updateList.Contains(platformUID))
            {
                continue;
            }

            if (isFreshInFriendsCache(platformUID))
            {
                continue;
            }
            updateList.Add(platformUID);

            byte[] cached;
            if (!m_friendInfoDict.ContainsKey(platformUID) && m_clientCashingData.FriendsInfoDict.TryGetValue(platformUID, out cached))
            {
                FriendInfo friend = deserializeFriendInfo(cached);
                if (friend != null)
                {
                    m_friendInfoDict[platformUID] = friend;
                }
            }
        }

        return updateList;
    }

    /// <summary>
    /// Keeps the friends the server answered with, and caches them on the device.
    /// </summary>
    public void SetFreindsInfo(List<FriendInfo> friendInfos)
    {
        if (friendInfos == null)
        {
            return;
        }

        foreach (var friend in friendInfos)
        {
            if (friend == null || string.IsNullOrEmpty(friend.PlatformUID))
            {
                continue;
            }

            m_friendInfoDict[friend.PlatformUID] = friend;
            m_clientCashingData.FriendsInfoDict[friend.PlatformUID] = ProtobufUtility.Serialize(friend);
        }

        saveClientCashingData();
    }

    bool isFreshInFriendsCache(string platformUID)
    {
        if (m_friendsCacheInfo == null || m_friendsCacheInfo.FriendInfos == null || m_friendsCacheInfo.CacheTime < lastDailyResetTime)
        {
            return false;
        }
        return m_friendsCacheInfo.FriendInfos.Exists(x => x != null && x.PlatformUID == platformUID);
    }

    FriendInfo findFriendByUID(string uid)
    {
        foreach (var friend in m_friendInfoDict.Values)
        {
            if (friend.UID == uid)
            {
                return friend;
            }
        }
        return null;
    }

    bool isNpc(FriendInfo friend)
    {
        return friend.UID == NPCManager.m_kNPCUID;
    }

    /// <summary>
    /// The friend's platform name. With isCheckNpc an NPC rival is named by its character.
    /// </summary>
    public string GetFriendName(FriendInfo friend, bool isCheckNpc = true)
    {
        if (friend == null)
        {
            return string.Empty;
        }

        if (isCheckNpc && isNpc(friend))
        {
            return friend.CurrentCharacter;
        }

        KakaoUserInfo kakaoInfo;
        if (SPASSNSManager.Instance != null && friend.PlatformUID != null
            && SPASSNSManager.Instance.FriendsInfoDict.TryGetValue(friend.PlatformUID, out kakaoInfo)
            && !string.IsNullOrEmpty(kakaoInfo.UserName))
        {
            return kakaoInfo.UserName;
        }

        return friend.UID;
    }

    /// <summary>
    /// The name of the friend with this game uid (a friend mail's title), or the uid itself.
    /// </summary>
    public string GetFriendName(string uid)
    {
        FriendInfo friend = findFriendByUID(uid);
        return friend != null ? GetFriendName(friend) : uid;
    }

    /// <summary>
    /// The friend's platform picture, or the default picture. With isCheckNpc an NPC rival gets its
    /// character's portrait.
    /// </summary>
    public Texture2D GetFriendTexture(FriendInfo friend, bool isCheckNpc = true)
    {
        if (friend != null && isCheckNpc && isNpc(friend))
        {
            return SpriteManager.Instance.GetNPCProfileTexture(friend.CurrentCharacter);
        }

        if (friend != null && SPASSNSManager.Instance != null)
        {
            return SPASSNSManager.Instance.GetFriendTexture(friend.PlatformUID);
        }

        return SpriteManager.Instance.DefaultUserTexture;
    }

    public Texture2D GetFriendPostTexture(string uid)
    {
        FriendInfo friend = findFriendByUID(uid);
        return friend != null ? GetFriendTexture(friend) : SpriteManager.Instance.DefaultUserTexture;
    }

    public Texture2D getMyTexture()
    {
        if (SPASSNSManager.Instance != null && SPASSNSManager.Instance.MyPicture != null)
        {
            return SPASSNSManager.Instance.MyPicture;
        }
        return SpriteManager.Instance.DefaultUserTexture;
    }

    /// <summary>
    /// The friend whose home is visited; null means the player's own.
    /// </summary>
    public void SetSelectedFriend(FriendInfo friend)
    {
        m_selectedFriend = friend;
    }

    #endregion

    #region Platform Messages, Invites, Share

    /// <summary>
    /// Drops the messages sent before today's reset, so the daily limits count from zero again.
    /// </summary>
    public void RefreshPlatformSendMessageList()
    {
        if (PlatformMessageSendList == null)
        {
            PlatformMessageSendList = new List<PlatformMessageSendInfo>();
            return;
        }

        DateTime resetTime = lastDailyResetTime;
        PlatformMessageSendList.RemoveAll(x => x.SendTime < resetTime);
    }

    /// <summary>
    /// Messages of this kind sent today.
    /// </summary>
    public int GetCountPlatformSendMessage(PlatformMessageType type)
    {
        if (PlatformMessageSendList == null)
        {
            return 0;
        }

        DateTime resetTime = lastDailyResetTime;
        return PlatformMessageSendList.FindAll(x => x.PlatformMessageType == type && x.SendTime >= resetTime).Count;
    }

    /// <summary>
    /// A friend gets one message of each kind a day: false when this kind already went to this
    /// friend today. The daily total is checked apart with GetCountPlatformSendMessage.
    /// </summary>
    public bool CheckSendEnablePlatformSendMessage(string platformUID, PlatformMessageType type)
    {
        if (string.IsNullOrEmpty(platformUID))
        {
            return false;
        }

        if (PlatformMessageSendList == null)
        {
            return true;
        }

        DateTime resetTime = lastDailyResetTime;
        return !PlatformMessageSendList.Exists(x => x.PlatformUID == platformUID && x.PlatformMessageType == type && x.SendTime >= resetTime);
    }

    public void AddPlatformSendMessageInfo(string platformUID, PlatformMessageType type)
    {
        if (PlatformMessageSendList == null)
        {
            PlatformMessageSendList = new List<PlatformMessageSendInfo>();
        }

        PlatformMessageSendInfo info = new PlatformMessageSendInfo();
        info.PlatformUID = platformUID;
        info.PlatformMessageType = type;
        info.SendTime = TimeUtility.ServerBaseUtcNow;
        PlatformMessageSendList.Add(info);
    }

    /// <summary>
    /// A platform friend can be invited when not invited in the last kResetInviteDay days.
    /// </summary>
    public bool GetInviteAbleFriend(string platformUID)
    {
        if (PlatformInviteList == null)
        {
            return true;
        }

        DateTime limitTime = TimeUtility.ServerBaseUtcNow.AddDays(-SPASSNSManager.kResetInviteDay);
        return !PlatformInviteList.Exists(x => x.PlatformUID == platformUID && x.InviteTime > limitTime);
    }

    public void AddInviteFriendFriend(string platformUID)
    {
        if (PlatformInviteList == null)
        {
            PlatformInviteList = new List<PlatformInviteInfo>();
        }

        PlatformInviteInfo info = PlatformInviteList.Find(x => x.PlatformUID == platformUID);
        if (info == null)
        {
            info = new PlatformInviteInfo();
            info.PlatformUID = platformUID;
            PlatformInviteList.Add(info);
        }
        info.InviteTime = TimeUtility.ServerBaseUtcNow;
    }

    /// <summary>
    /// Starts a new day of shares: ShareCount goes back to 0 after the daily reset.
    /// </summary>
    public void UpdateShareCount()
    {
        if (ShareLastCheck < lastDailyResetTime)
        {
            ShareCount = 0;
        }
    }

    #endregion

    #region Daily Reward

    /// <summary>
    /// The roulette needs new slots when it has none or its slots have expired.
    /// </summary>
    public bool NeedDailyRewardRefresh()
    {
        return DailyRewardInfo == null || DailyRewardInfo.Count == 0 || TimeUtility.ServerBaseUtcNow > DailyRewardExpireTime;
    }

    /// <summary>
    /// One free spin a day: free when nothing was claimed since today's reset.
    /// </summary>
    public bool IsDailyRewardFree()
    {
        return LastDailyRewardClaimTime < lastDailyResetTime;
    }

    #endregion

    #region In-App Purchase

    IAPCountInfo findIAPCountInfo(int iapId)
    {
        if (IAPCountInfos == null)
        {
            return null;
        }
        return IAPCountInfos.Find(x => x.IapID == iapId);
    }

    /// <summary>
    /// True while the product can still be bought: it has no purchase limit (buy_count 0) or has
    /// been bought fewer times than the limit.
    /// </summary>
    public bool CheckIAPCount(int iapId)
    {
        IAPData data;
        if (!LogicDataManager.Instance.IAPDataStorage.IAPDataDict.TryGetValue(iapId, out data) || data.buy_count <= 0)
        {
            return true;
        }

        IAPCountInfo info = findIAPCountInfo(iapId);
        int count = info != null ? info.Count : 0;
        return count < data.buy_count;
    }

    public void BuyIAPCount(int iapId)
    {
        if (IAPCountInfos == null)
        {
            IAPCountInfos = new List<IAPCountInfo>();
        }

        IAPCountInfo info = findIAPCountInfo(iapId);
        if (info == null)
        {
            info = new IAPCountInfo();
            info.IapID = iapId;
            info.Count = 0;
            IAPCountInfos.Add(info);
        }
        info.Count++;
    }

    public bool IsBuyPackageItem(int iapId)
    {
        IAPCountInfo info = findIAPCountInfo(iapId);
        return info != null && info.Count > 0;
    }

    #endregion

    #region Settings And Rating

    public void SetPush(bool isOn)
    {
        m_pushOn = isOn;
    }

    /// <summary>
    /// Keeps the sound switches (read from SoundManager) and the push switch on the device.
    /// </summary>
    public void SaveSettingValue()
    {
        if (SoundManager.Instance != null)
        {
            PlayerPrefs.SetInt(m_kBGMOnKey, SoundManager.Instance.IsBGMOn() ? 1 : 0);
            PlayerPrefs.SetInt(m_kFXOnKey, SoundManager.Instance.IsFXOn() ? 1 : 0);
        }
        PlayerPrefs.SetInt(m_kPushOnKey, m_pushOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the kept switches; everything is on by default. The sound switches go to SoundManager
    /// when it exists.
    /// </summary>
    void loadSettingValue()
    {
        m_pushOn = PlayerPrefs.GetInt(m_kPushOnKey, 1) == 1;

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.SetBGM(PlayerPrefs.GetInt(m_kBGMOnKey, 1) == 1);
            SoundManager.Instance.SetFX(PlayerPrefs.GetInt(m_kFXOnKey, 1) == 1);
        }
    }

    /// <summary>
    /// The rating popup shows at most once a day, and never again after the player went to rate.
    /// </summary>
    public bool IsAlreadyRateToday()
    {
        if (PlayerPrefs.GetInt(m_kAlreadyRateKey, 0) == 1)
        {
            return true;
        }

        long ticks;
        if (!long.TryParse(PlayerPrefs.GetString(m_kRateShowTimeKey, string.Empty), out ticks))
        {
            return false;
        }

        return new DateTime(ticks, DateTimeKind.Utc) >= lastDailyResetTime;
    }

    public void SaveRateToday()
    {
        PlayerPrefs.SetString(m_kRateShowTimeKey, TimeUtility.ServerBaseUtcNow.Ticks.ToString());
        PlayerPrefs.Save();
    }

    public void SaveAlreadyRate()
    {
        PlayerPrefs.SetInt(m_kAlreadyRateKey, 1);
        PlayerPrefs.Save();
    }

    #endregion

    #region Device Cache (friends, NPC rivals)

    public Dictionary<int, FriendInfo> GetNPCData()
    {
        Dictionary<int, FriendInfo> npcDataDict = new Dictionary<int, FriendInfo>();
        foreach (var pair in m_clientCashingData.NPCDataDict)
        {
            FriendInfo friend = deserializeFriendInfo(pair.Value);
            if (friend != null)
            {
                npcDataDict.Add(pair.Key, friend);
            }
        }
        return npcDataDict;
    }

    public void SaveNpcData(Dictionary<int, FriendInfo> npcDataDict)
    {
        m_clientCashingData.NPCDataDict.Clear();
        foreach (var pair in npcDataDict)
        {
            m_clientCashingData.NPCDataDict.Add(pair.Key, ProtobufUtility.Serialize(pair.Value));
        }
        saveClientCashingData();
    }

    FriendInfo deserializeFriendInfo(byte[] bytes)
    {
        try
        {
            return ProtobufUtility.Deserialize<FriendInfo>(bytes);
        }
        catch (Exception)
        {
            return null;
        }
    }

    void loadClientCashingData()
    {
        m_clientCashingData = new ClientCashingData();

        string text = PlayerPrefs.GetString(m_kClientCashingDataKey, string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        try
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(text))))
            {
                ClientCashingData data = new ClientCashingData();
                data.MapStageHalfIndex = reader.ReadInt32();

                int friendCount = reader.ReadInt32();
                for (int i = 0; i < friendCount; ++i)
                {
                    string key = reader.ReadString();
                    data.FriendsInfoDict[key] = reader.ReadBytes(reader.ReadInt32());
                }

                int npcCount = reader.ReadInt32();
                for (int i = 0; i < npcCount; ++i)
                {
                    int key = reader.ReadInt32();
                    data.NPCDataDict[key] = reader.ReadBytes(reader.ReadInt32());
                }

                m_clientCashingData = data;
            }
        }
        catch (Exception)
        {
            // A damaged cache is dropped; it only saves requests.
            m_clientCashingData = new ClientCashingData();
        }
    }

    void saveClientCashingData()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(m_clientCashingData.MapStageHalfIndex);

                writer.Write(m_clientCashingData.FriendsInfoDict.Count);
                foreach (var pair in m_clientCashingData.FriendsInfoDict)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value.Length);
                    writer.Write(pair.Value);
                }

                writer.Write(m_clientCashingData.NPCDataDict.Count);
                foreach (var pair in m_clientCashingData.NPCDataDict)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value.Length);
                    writer.Write(pair.Value);
                }
            }

            PlayerPrefs.SetString(m_kClientCashingDataKey, Convert.ToBase64String(stream.ToArray()));
        }
        PlayerPrefs.Save();
    }

    #endregion
}
