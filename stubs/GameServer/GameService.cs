// Stand-in game server: decodes each RequestPacket, answers it from the accounts in memory and the logic tables.
using System;
using System.Collections.Generic;
using System.Linq;

using BPProtocol;
using BPProtocol.Utility;
using ElneFen.Data;
using ElneFen.Logic;

namespace GameServer
{
    /// <summary>
    /// One answer: the outcome, the typed result (or none) and pushed mission/achievement progress.
    /// </summary>
    public class Reply
    {
        public RequestErrorType Error;
        public MessagePacket Message;
        public UpdateInfo Update;
        public string Note;
    }

    /// <summary>
    /// Error codes are chosen among those BPNetworkManager.ShowOnFailedErrorType hands to the
    /// caller: ItemIsNotEnough (short of currency, items, lives), NotFoundId (unknown account, id,
    /// coupon or mail), AlreadyHasEffect (already owned or claimed), LogicalError (any other refusal),
    /// EventTypeMisMatch (event or season over), and Session for a session key the server does not
    /// know, which makes the client log in again and resend. An account transfer is refused with
    /// kUnknownAccountPassword or kAlreadyExistAccount, the codes TransferAccountPanel shows.
    /// </summary>
    public partial class GameService
    {
        const int kDailyMissionCount = 3;
        const int kRouletteSlots = 8;
        const int kRankingStageMax = 6;
        const int kAttendanceMaxDay = 7;
        const int kGoalTypeAllMissionClear = 1;
        const int kGoalTypeStageClear = 6;
        const int kGradeC = 1;

        readonly GameTables m_tables;
        readonly ServerSettings m_settings;
        readonly Random m_random = new Random();
        readonly object m_lock = new object();

        readonly Dictionary<string, Account> m_accountsById = new Dictionary<string, Account>();
        readonly Dictionary<string, Account> m_accountsByUid = new Dictionary<string, Account>();
        int m_nextUid = 100001;

        public GameService(GameTables tables, ServerSettings settings)
        {
            m_tables = tables;
            m_settings = settings;
        }

        /// <summary>
        /// Decodes the posted base64url text, answers, and returns the base64url ResultPacket; note
        /// receives one line for the log.
        /// </summary>
        public string Handle(string body, out string note)
        {
            RequestPacket packet;
            try
            {
                packet = ProtobufUtility.Deserialize<RequestPacket>(HttpBinaryEncodingUtility.FromBase64UrlString(body));
            }
            catch (Exception e)
            {
                note = "undecodable request: " + e.Message;
                return encode(new Reply { Error = RequestErrorType.LogicalError, Message = emptyMessage(MessageType.None) });
            }

            if (packet == null || packet.RequestMessage == null)
            {
                note = "request without a message";
                return encode(new Reply { Error = RequestErrorType.LogicalError, Message = emptyMessage(MessageType.None) });
            }

            lock (m_lock)
            {
                var type = packet.RequestMessage.MessageType;
                Account account = null;
                AuthenticationSessionInfo session = null;

                bool needsSession = type != MessageType.UserJoinRequestMessage
                    && type != MessageType.UserLoginRequestMessage
                    && type != MessageType.UserReloginRequestMessage;

                if (needsSession)
                {
                    account = authenticate(packet, out session);
                    if (account == null)
                    {
                        note = type + " -> Session (unknown session)";
                        return encode(new Reply { Error = RequestErrorType.Session, Message = emptyMessage(type) });
                    }

                    // The same built packet sent again (a transport retry) gets the same answer.
                    if (session.RequestNum == account.LastRequestNum && account.LastResponse != null)
                    {
                        note = type + " uid=" + account.UID + " #" + session.RequestNum + " -> repeated answer";
                        return account.LastResponse;
                    }
                }

                Reply reply;
                try
                {
                    reply = dispatch(type, packet, account);
                }
                catch (Exception e)
                {
                    reply = fail(type, RequestErrorType.LogicalError, "server error: " + e.GetType().Name + ": " + e.Message);
                }

                string text = encode(reply);
                if (account != null)
                {
                    account.LastRequestNum = session.RequestNum;
                    account.LastResponse = text;
                }

                note = string.Format("{0}{1} -> {2}{3}", type,
                    account != null ? " uid=" + account.UID : string.Empty,
                    reply.Error,
                    string.IsNullOrEmpty(reply.Note) ? string.Empty : " (" + reply.Note + ")");
                return text;
            }
        }

        Account authenticate(RequestPacket packet, out AuthenticationSessionInfo session)
        {
            session = null;
            if (packet.AuthInfo == null || packet.AuthInfo.AuthType != AuthenticaionType.Session || packet.AuthInfo.Payload == null)
            {
                return null;
            }

            session = ProtobufUtility.Deserialize<AuthenticationSessionInfo>(packet.AuthInfo.Payload);
            Account account;
            if (session == null || session.UID == null || !m_accountsByUid.TryGetValue(session.UID, out account))
            {
                return null;
            }
            return account.SessionKey != null && account.SessionKey == session.SessionKey ? account : null;
        }

        Reply dispatch(MessageType type, RequestPacket packet, Account account)
        {
            byte[] payload = packet.RequestMessage.Payload;
            switch (type)
            {
                case MessageType.UserJoinRequestMessage: return userJoin(read<UserJoinRequestMessage>(payload), packet);
                case MessageType.UserLoginRequestMessage: return userLogin(read<UserLoginRequestMessage>(payload));
                case MessageType.UserReloginRequestMessage: return userRelogin(read<UserReloginRequestMessage>(payload));
                case MessageType.UserSetProfileRequestMessage: return userSetProfile(account, read<UserSetProfileRequestMessage>(payload));
                case MessageType.PlatformJoinRequestMessage: return platformJoin(account, read<PlatformJoinRequestMessage>(payload));
                case MessageType.PlatformLoadAccountRequestMessage: return platformLoadAccount(read<PlatformLoadAccountRequestMessage>(payload));
                case MessageType.PlatformFriendInfoRequestMessage: return platformFriendInfo(read<PlatformFriendInfoRequestMessage>(payload));
                case MessageType.PlatformSignOutRequestMessage: return platformSignOut(account);
                case MessageType.PlatformInviteRequestMessage: return platformInvite(account, read<PlatformInviteRequestMessage>(payload));
                case MessageType.PlatformChangeRequestMessage: return platformChange(account, read<PlatformChangeRequestMessage>(payload));
                case MessageType.PlatformSendLifeRequestMessage: return platformSendLife(account, read<PlatformSendLifeRequestMessage>(payload));
                case MessageType.StageEnterRequestMessage: return stageEnter(account, read<StageEnterRequestMessage>(payload));
                case MessageType.StageClearRequestMessage: return stageClear(account, read<StageClearRequestMessage>(payload));
                case MessageType.StageContinueRequestMessage: return stageContinue(account, read<StageContinueRequestMessage>(payload));
                case MessageType.RankingMapRequestMessage: return rankingMap(account);
                case MessageType.RankingGlobalRequestMessage: return rankingGlobal(account, read<RankingGlobalRequestMessage>(payload));
                case MessageType.RankingFriendsRequestMessage: return rankingFriends(read<RankingFriendsRequestMessage>(payload));
                case MessageType.CharacterGachaBuyRequest: return characterGacha(account, read<CharacterGachaBuyRequest>(payload));
                case MessageType.CharacterCombineRequest: return characterCombine(account, read<CharacterCombineRequest>(payload));
                case MessageType.CharacterChangeRequest: return characterChange(account, read<CharacterChangeRequest>(payload));
                case MessageType.CharacterCollectionCompleteRequest: return collectionComplete(account, read<CharacterCollectionCompleteRequest>(payload));
                case MessageType.DailyRewardRefreshRequest: return dailyRewardRefresh(account);
                case MessageType.DailyRewardClaimRequest: return dailyRewardClaim(account, read<DailyRewardClaimRequest>(payload));
                case MessageType.PostDataRequestMessage: return postData(account);
                case MessageType.PostReceiveRequestMessage: return postReceive(account, read<PostReceiveRequestMessage>(payload));
                case MessageType.StoreStockBuyRequestMessage: return storeStockBuy(account, read<StoreStockBuyRequestMessage>(payload));
                case MessageType.DecoBuyRequest: return decoBuy(account, read<DecoBuyRequest>(payload));
                case MessageType.DecoEquipRequest: return decoEquip(account, read<DecoEquipRequest>(payload));
                case MessageType.MissionRewardRequest: return missionReward(account, read<MissionRewardRequest>(payload));
                case MessageType.MissionInfoRequest: return missionInfo(account);
                case MessageType.AchievementRewardRequest: return achievementReward(account, read<AchievementRewardRequest>(payload));
                case MessageType.ShareRewardRequest: return shareReward(account, read<ShareRewardRequest>(payload));
                case MessageType.AttendanceRewardRequest: return attendanceReward(account, read<AttendanceRewardRequest>(payload));
                case MessageType.IAPReadyRequest: return iapReady(account, read<IAPReadyRequest>(payload));
                case MessageType.IAPValidationRequest: return iapValidation(account, read<IAPValidationRequest>(payload));
                case MessageType.CouponUseRequest: return couponUse(account, read<CouponUseRequest>(payload));
            }
            return fail(type, RequestErrorType.LogicalError, "request type not served");
        }

        #region Encoding

        static T read<T>(byte[] payload)
        {
            return ProtobufUtility.Deserialize<T>(payload);
        }

        static string encode(Reply reply)
        {
            var result = new ResultPacket
            {
                ErrorType = reply.Error,
                ResultMessage = reply.Message ?? emptyMessage(MessageType.None),
                UpdateInfo = reply.Update
            };
            return HttpBinaryEncodingUtility.ToBase64UrlString(result.Encode());
        }

        static MessagePacket emptyMessage(MessageType type)
        {
            return new MessagePacket { MessageType = type, Payload = new byte[0] };
        }

        static Reply ok<T>(T message, string note = null) where T : IEncodable, IMessage
        {
            return new Reply { Error = RequestErrorType.Success, Message = MessagePacket.PackMessage(message), Note = note };
        }

        // Success of a request that has no result message.
        static Reply ok(MessageType type, string note = null)
        {
            return new Reply { Error = RequestErrorType.Success, Message = emptyMessage(type), Note = note };
        }

        static Reply fail(MessageType type, RequestErrorType error, string note)
        {
            return new Reply { Error = error, Message = emptyMessage(type), Note = note };
        }

        #endregion

        #region Shared rules

        static DateTime now { get { return DateTime.UtcNow; } }

        DateTime lastDailyReset { get { return TimeUtility.CalculateLastHourResetTime(now, m_tables.DailyRefreshHour); } }

        DateTime nextDailyReset { get { return lastDailyReset.AddDays(1); } }

        void refreshLives(Account account)
        {
            account.Life.Refresh(m_tables.LifeRefreshAmount, m_tables.LifeRefreshSeconds, m_tables.MaxLife, now);
        }

        static int currencyOf(Account account, CurrencyType type)
        {
            switch (type)
            {
                case CurrencyType.Coin: return account.Gold;
                case CurrencyType.kCurrencyGem: return account.Cash;
            }
            return 0;
        }

        /// <summary>
        /// Takes the price, or leaves everything as it was and answers false when it can't be paid.
        /// </summary>
        static bool charge(Account account, int priceType, int price)
        {
            if (price <= 0)
            {
                return true;
            }
            switch ((CurrencyType)priceType)
            {
                case CurrencyType.Coin:
                    if (account.Gold < price) return false;
                    account.Gold -= price;
                    return true;
                case CurrencyType.kCurrencyGem:
                    if (account.Cash < price) return false;
                    account.Cash -= price;
                    return true;
            }
            return false;
        }

        static string priceText(int priceType, int price)
        {
            return price + " " + (CurrencyType)priceType;
        }

        static RewardInfo rewardOf(RewardData data)
        {
            return new RewardInfo { RewardType = (RewardType)data.RewardType, TypeID = data.RewardId, Amount = data.RewardAmount };
        }

        static RewardResultInfo emptyResult()
        {
            return new RewardResultInfo
            {
                ItemInfos = new List<ItemInfo>(),
                CharacterInfos = new List<CharacterInfo>(),
                DecoInfos = new List<DecoInfo>(),
                UnlimitedLife = DateTime.MinValue
            };
        }

        /// <summary>
        /// Adds the reward to the account and to result, which holds what the client must add.
        /// </summary>
        RewardResultInfo grant(Account account, RewardInfo reward, RewardResultInfo result = null)
        {
            if (result == null)
            {
                result = emptyResult();
            }
            if (reward == null)
            {
                return result;
            }

            int amount = reward.Amount;
            switch (reward.RewardType)
            {
                case RewardType.kRewardTypeGold:
                    account.Gold += amount;
                    result.Gold += amount;
                    break;
                case RewardType.kRewardTypeCash:
                    account.Cash += amount;
                    result.Cash += amount;
                    break;
                case RewardType.kLife:
                case RewardType.FriendSend:
                    refreshLives(account);
                    account.Life.Value += amount;
                    result.Life += amount;
                    break;
                case RewardType.kInventory:
                case RewardType.kRewardTypeCharacterFragment:
                case RewardType.RT_chagne_item:
                    account.AddItem(reward.TypeID, amount);
                    addItem(result.ItemInfos, reward.TypeID, amount);
                    break;
                case RewardType.kCharacter_Rescue:
                case RewardType.kRewardTypePickedCharacter:
                    for (int i = 0; i < Math.Max(1, amount); i++)
                    {
                        result.CharacterInfos.Add(addCharacter(account, reward.TypeID));
                    }
                    break;
                case RewardType.kFreezeTime:
                    var from = account.UnlimitedLife > now ? account.UnlimitedLife : now;
                    account.UnlimitedLife = from.AddHours(amount);
                    result.UnlimitedLife = account.UnlimitedLife;
                    break;
            }
            return result;
        }

        static void addItem(List<ItemInfo> list, int itemId, int count)
        {
            var info = list.Find(x => x.ItemID == itemId);
            if (info == null)
            {
                list.Add(new ItemInfo { ItemID = itemId, Count = count });
            }
            else
            {
                info.Count += count;
            }
        }

        static CharacterInfo addCharacter(Account account, int dataId)
        {
            var info = new CharacterInfo { DataID = dataId, UID = Guid.NewGuid().ToString("N") };
            account.Characters.Add(info);
            if (!account.CollectedCharacters.Contains(dataId))
            {
                account.CollectedCharacters.Add(dataId);
            }
            return info;
        }

        T pickWeighted<T>(IList<T> items, Func<T, int> weight)
        {
            int total = 0;
            foreach (var item in items)
            {
                total += Math.Max(0, weight(item));
            }
            if (total <= 0)
            {
                return items[m_random.Next(items.Count)];
            }
            int roll = m_random.Next(total);
            foreach (var item in items)
            {
                roll -= Math.Max(0, weight(item));
                if (roll < 0)
                {
                    return item;
                }
            }
            return items[items.Count - 1];
        }

        static int starsFor(ProtoBufClientData.StageSpec spec, int score)
        {
            if (spec == null)
            {
                return 0;
            }
            if (spec.Star3Score > 0 && score >= spec.Star3Score) return 3;
            if (spec.Star2Score > 0 && score >= spec.Star2Score) return 2;
            if (score >= spec.Star1Score) return 1;
            return 0;
        }

        ProtoBufClientData.StageSpec specFor(PlayType type, int stage)
        {
            ProtoBufClientData.StageSpec spec = null;
            switch (type)
            {
                case PlayType.Bonus:
                    m_tables.BonusStageSpecs.TryGetValue(stage, out spec);
                    break;
                case PlayType.Event:
                case PlayType.WEEKLY_RANK:
                    m_tables.EventStageSpecs.TryGetValue(stage, out spec);
                    break;
                default:
                    m_tables.StageSpecs.TryGetValue(stage, out spec);
                    break;
            }
            return spec;
        }

        int currentSeason { get { return m_tables.RankingMap != null ? m_tables.RankingMap.GetSeasonID(now) : 0; } }

        EventMapData activeEvent(int eventId)
        {
            EventMapData data;
            if (m_tables.EventMaps == null || !m_tables.EventMaps.EventMapStageNewDataDict.TryGetValue(eventId, out data))
            {
                return null;
            }
            bool started = data.startTime <= now;
            bool running = data.endTime == DateTime.MinValue || data.endTime > now;
            return started && running ? data : null;
        }

        #endregion
    }
}
