// Stand-in game server: one player's account, kept in memory.
using System;
using System.Collections.Generic;

using BPProtocol;

namespace GameServer
{
    public class Account
    {
        // Credentials and device
        public string ID;
        public string Password;
        public string UID;
        public string DeviceID;
        public string Region;
        public string Version;
        public string TrackingLink;
        public DevicePlatformType Platform;
        public DateTime JoinDate;

        // Session: the current key, and the last answer by request number so a resent packet gets the same answer
        public string SessionKey;
        public int LastRequestNum = -1;
        public string LastResponse;

        // Linked sign-in platform
        public PlatformType PlatformType = PlatformType.None;
        public string PlatformPlayerID;

        // Profile
        public string Nickname = string.Empty;
        public string ProfileImage = string.Empty;
        public bool ProfilePrivate;
        public int NicknameChangeCount;

        // Currency, lives and items
        public int Gold;
        public int Cash;
        public LifeInfo Life = new LifeInfo();
        public DateTime UnlimitedLife = DateTime.MinValue;
        public Dictionary<int, int> Items = new Dictionary<int, int>();

        // Characters and decorations
        public List<CharacterInfo> Characters = new List<CharacterInfo>();
        public string CurrentCharacter;
        public List<int> CollectedCharacters = new List<int>();
        public List<int> CompletedCollections = new List<int>();
        public List<DecoInfo> Decos = new List<DecoInfo>();

        // Stages
        public int LastClearStage;
        public List<StageClearInfo> StageClears = new List<StageClearInfo>();
        public Dictionary<int, int> RankSeasonOfStage = new Dictionary<int, int>();
        public int ContinueCount;
        public DateTime RankingLastCheck = DateTime.MinValue;

        // Mail
        public List<PostInfo> Posts = new List<PostInfo>();

        // Missions, achievements, attendance, daily roulette
        public List<MissionInfo> Missions = new List<MissionInfo>();
        public DateTime MissionExpireTime = DateTime.MinValue;
        public List<AchievementInfo> Achievements = new List<AchievementInfo>();
        public List<AttendanceInfo> Attendance = new List<AttendanceInfo>();
        public List<RewardInfo> DailyRewardList = new List<RewardInfo>();
        public DateTime DailyRewardExpireTime = DateTime.MinValue;
        public DateTime LastDailyRewardClaimTime = DateTime.MinValue;

        // Sharing, messages, lives sent, invites
        public DateTime ShareLastCheck = DateTime.MinValue;
        public int ShareCount;
        public List<PlatformMessageSendInfo> MessageSends = new List<PlatformMessageSendInfo>();
        public LifeSendInfo LifeSend = new LifeSendInfo { LastSendTime = DateTime.MinValue, LifeSendFriendInfos = new List<LifeSendFriendInfo>() };
        public List<PlatformInviteInfo> Invites = new List<PlatformInviteInfo>();
        public List<int> InviteRewardsGiven = new List<int>();

        // Purchases and coupons
        public List<IAPCountInfo> IAPCounts = new List<IAPCountInfo>();
        public Dictionary<string, IAPOrder> IAPOrders = new Dictionary<string, IAPOrder>();
        public HashSet<string> UsedCoupons = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public int ItemCount(int itemId)
        {
            int count;
            return Items.TryGetValue(itemId, out count) ? count : 0;
        }

        // Links the Kakao player to this account; null ends the link.
        public void LinkPlatform(string playerId)
        {
            PlatformPlayerID = playerId;
            PlatformType = playerId != null ? PlatformType.Kakao : PlatformType.None;
        }

        public void AddItem(int itemId, int count)
        {
            Items[itemId] = Math.Max(0, ItemCount(itemId) + count);
        }

        public int StarScore
        {
            get
            {
                int stars = 0;
                foreach (var info in StageClears)
                {
                    if (info.PlayType == PlayType.NORMAL)
                    {
                        stars += info.StarRate;
                    }
                }
                return stars;
            }
        }

        public StageClearInfo FindStageClear(PlayType type, int stage)
        {
            return StageClears.Find(x => x.PlayType == type && x.Stage == stage);
        }

        public List<ItemInfo> ItemList()
        {
            var list = new List<ItemInfo>();
            foreach (var pair in Items)
            {
                if (pair.Value > 0)
                {
                    list.Add(new ItemInfo { ItemID = pair.Key, Count = pair.Value });
                }
            }
            list.Sort((a, b) => a.ItemID.CompareTo(b.ItemID));
            return list;
        }
    }

    /// <summary>
    /// A purchase opened by IAPReady, waiting for its receipt; Result once validated.
    /// </summary>
    public class IAPOrder
    {
        public int IapID;
        public RewardResultInfo Result;
    }
}
