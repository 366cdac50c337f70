// Stand-in game server: join, login, relogin, profile, sign-in platform, friends, mail and invites.
using System;
using System.Collections.Generic;
using System.Linq;

using BPProtocol;
using BPProtocol.Utility;
using ElneFen.Logic;

namespace GameServer
{
    public partial class GameService
    {
        Reply userJoin(UserJoinRequestMessage request, RequestPacket packet)
        {
            var type = MessageType.UserJoinRequestMessage;
            if (string.IsNullOrEmpty(request.Id) || string.IsNullOrEmpty(request.Password))
            {
                return fail(type, RequestErrorType.LogicalError, "join without id or password");
            }

            Account existing;
            if (m_accountsById.TryGetValue(request.Id, out existing))
            {
                // The same join sent again is answered as before; another password is refused.
                return existing.Password == request.Password
                    ? ok(new UserJoinResultMessage(), "already joined")
                    : fail(type, RequestErrorType.LogicalError, "id taken");
            }

            var account = new Account
            {
                ID = request.Id,
                Password = request.Password,
                UID = (m_nextUid++).ToString(),
                DeviceID = request.DeviceID ?? packet.DeviceID,
                Region = request.Region ?? packet.Region,
                Version = request.Version ?? packet.Version,
                TrackingLink = request.TrackingLink,
                Platform = request.Platform,
                JoinDate = now,
            };
            startAccount(account);
            m_accountsById[account.ID] = account;
            m_accountsByUid[account.UID] = account;
            return ok(new UserJoinResultMessage(), "uid " + account.UID);
        }

        /// <summary>
        /// What a new player starts with: the DefaultGive table (or the settings), full lives, the
        /// first character of the Character table as the current one, the settings' characters, decorations and gift mails.
        /// </summary>
        void startAccount(Account account)
        {
            var give = m_tables.DefaultGive;
            account.Gold = m_settings.StartGold ?? (give != null ? give.gold : 0);
            account.Cash = m_settings.StartCash ?? (give != null ? give.cash : 0);
            account.Life = new LifeInfo { Value = give != null && give.life > 0 ? give.life : m_tables.MaxLife, LastRefreshTime = now };
            if (m_settings.NewUserUnlimitedLifeHours > 0)
            {
                account.UnlimitedLife = now.AddHours(m_settings.NewUserUnlimitedLifeHours);
            }
            if (give != null)
            {
                foreach (var item in give.item)
                {
                    account.AddItem(item.Key, item.Value);
                }
                foreach (var deco in give.deco)
                {
                    account.Decos.Add(new DecoInfo { DecoID = deco.Key, Index = -1 });
                }
            }

            if (m_tables.Characters != null && m_tables.Characters.CharacterDataDict.Count > 0)
            {
                int first = m_tables.Characters.CharacterDataDict.Keys.Min();
                account.CurrentCharacter = addCharacter(account, first).UID;
            }
            foreach (int id in m_settings.StartCharacters)
            {
                addCharacter(account, id);
            }
            foreach (int id in m_settings.StartDecos)
            {
                account.Decos.Add(new DecoInfo { DecoID = id, Index = -1 });
            }

            if (m_tables.Achievements != null)
            {
                foreach (var data in m_tables.Achievements.AchievementDataDict.Values.OrderBy(x => x.ID))
                {
                    if (data.prerequisiteID == 0)
                    {
                        account.Achievements.Add(new AchievementInfo { AchievementID = data.ID, Count = 0, IsClear = false });
                    }
                }
            }

            foreach (var reward in m_settings.StartPosts)
            {
                account.Posts.Add(systemPost("mail.gift", reward));
            }
        }

        Reply userLogin(UserLoginRequestMessage request)
        {
            var type = MessageType.UserLoginRequestMessage;
            Account account;
            if (request.ID == null || !m_accountsById.TryGetValue(request.ID, out account) || account.Password != request.Password)
            {
                return fail(type, RequestErrorType.NotFoundId, "unknown id or password");
            }

            // Items the client used while it could not reach the server.
            if (request.ItemUse != null)
            {
                foreach (var item in request.ItemUse)
                {
                    account.AddItem(item.ItemID, -item.Count);
                }
            }

            account.SessionKey = Guid.NewGuid().ToString("N");
            account.LastRequestNum = -1;
            account.LastResponse = null;
            account.Version = request.Version ?? account.Version;
            account.Platform = request.Platform;
            refreshLives(account);
            rollDailyIfDue(account);

            var result = new UserLoginResultMessage
            {
                UID = account.UID,
                SessionKey = account.SessionKey,
                StageClearInfos = visibleStageClears(account),
                LastClearStage = account.LastClearStage,
                LifeSendInfo = account.LifeSend,
                DecoList = account.Decos,
                UnlimitedLife = account.UnlimitedLife,
                ShareLastCheck = account.ShareLastCheck,
                ShareCount = account.ShareCount,
                JoinDate = account.JoinDate,
                Platform = account.PlatformType,
                ServerTime = now,
                PlatformMessageSendList = account.MessageSends,
                LifeInfo = account.Life,
                FriendsCacheInfo = new FriendsCacheInfo { FriendInfos = new List<FriendInfo>(), CacheTime = now },
                StarScore = account.StarScore,
                ItemInfos = account.ItemList(),
                LastDailyRewardClaimTime = account.LastDailyRewardClaimTime,
                Cash = account.Cash,
                Gold = account.Gold,
                IAPCountInfo = account.IAPCounts,
                CharacterInfos = account.Characters,
                CurrentCharacter = account.CurrentCharacter,
                CharacterCollectionInfo = new CharacterCollectionInfo { CharacterList = account.CollectedCharacters, CompletedCollectionList = account.CompletedCollections },
                Nickname = account.Nickname,
                NicknameChnageCount = account.NicknameChangeCount,
                ProfileImage = account.ProfileImage,
                ProfilePrivate = account.ProfilePrivate,
                DailyRewardExpireTime = account.DailyRewardExpireTime,
                DailyRewardList = account.DailyRewardList,
                MissionExpireTime = account.MissionExpireTime,
                MissionList = account.Missions,
                AchievementList = account.Achievements,
                PlatformInviteList = account.Invites,
                PlatformInviteRewardReceived = account.InviteRewardsGiven.Count > 0,
                AttendanceList = account.Attendance,
            };
            return ok(result, "uid " + account.UID + ", gold " + account.Gold + ", cash " + account.Cash + ", lives " + account.Life.Value);
        }

        // Weekly-ranking clears of past seasons are left out.
        List<StageClearInfo> visibleStageClears(Account account)
        {
            int season = currentSeason;
            return account.StageClears.FindAll(x =>
            {
                int clearSeason;
                return x.PlayType != PlayType.WEEKLY_RANK || (account.RankSeasonOfStage.TryGetValue(x.Stage, out clearSeason) && clearSeason == season);
            });
        }

        /// <summary>
        /// New daily missions and roulette slots once their day is over.
        /// </summary>
        void rollDailyIfDue(Account account)
        {
            if (now >= account.MissionExpireTime)
            {
                account.Missions = rollMissions();
                account.MissionExpireTime = nextDailyReset;
            }
            if (now >= account.DailyRewardExpireTime || account.DailyRewardList.Count != kRouletteSlots)
            {
                var slots = rollRoulette();
                if (slots != null)
                {
                    account.DailyRewardList = slots;
                    account.DailyRewardExpireTime = nextDailyReset;
                }
            }
        }

        Reply userRelogin(UserReloginRequestMessage request)
        {
            var type = MessageType.UserReloginRequestMessage;
            Account account;
            if (request.ID == null || !m_accountsById.TryGetValue(request.ID, out account) || account.Password != request.Password)
            {
                return fail(type, RequestErrorType.NotFoundId, "unknown id or password");
            }
            account.SessionKey = Guid.NewGuid().ToString("N");
            account.LastRequestNum = -1;
            account.LastResponse = null;
            return ok(new UserReloginResultMessage { SessionKey = account.SessionKey }, "uid " + account.UID);
        }

        Reply userSetProfile(Account account, UserSetProfileRequestMessage request)
        {
            var type = MessageType.UserSetProfileRequestMessage;
            string nickname = request.Nickname ?? string.Empty;
            if (nickname.Length > 0 && nickname != account.Nickname
                && m_accountsByUid.Values.Any(x => x != account && string.Equals(x.Nickname, nickname, StringComparison.OrdinalIgnoreCase)))
            {
                return fail(type, RequestErrorType.SameNicknameExist, "nickname taken");
            }
            if (nickname != account.Nickname)
            {
                account.NicknameChangeCount++;
            }
            account.Nickname = nickname;
            account.ProfileImage = request.ProfileImage ?? string.Empty;
            account.ProfilePrivate = request.IsPrivate;
            return ok(type);
        }

        static string platformPlayerId(PlatformInfo info)
        {
            if (info == null || info.Payload == null || info.Payload.Length == 0)
            {
                return null;
            }
            var kakao = ProtobufUtility.Deserialize<KakaoInfo>(info.Payload);
            return kakao != null && !string.IsNullOrEmpty(kakao.PlayerID) ? kakao.PlayerID : null;
        }

        Account accountOfPlayer(string playerId)
        {
            return playerId == null ? null : m_accountsByUid.Values.FirstOrDefault(x => x.PlatformPlayerID == playerId);
        }

        /// <summary>
        /// Links the platform player to the session's account. A player already linked to this account
        /// answers AlreadyRegistPlatformUser (the client goes on); linked to another account, it answers
        /// NotFoundPlatformUserInDB, and the client then loads that account (PlatformLoadAccount).
        /// </summary>
        Reply platformJoin(Account account, PlatformJoinRequestMessage request)
        {
            var type = MessageType.PlatformJoinRequestMessage;
            string playerId = platformPlayerId(request.PlatformInfo);
            if (playerId == null)
            {
                return fail(type, RequestErrorType.LogicalError, "no platform player");
            }

            var linked = accountOfPlayer(playerId);
            if (linked == account)
            {
                return fail(type, RequestErrorType.AlreadyRegistPlatformUser, "already linked");
            }
            if (linked != null && !request.IsOverwrite)
            {
                return fail(type, RequestErrorType.NotFoundPlatformUserInDB, "player linked to uid " + linked.UID);
            }
            if (linked != null)
            {
                linked.LinkPlatform(null);
            }
            account.LinkPlatform(playerId);
            return ok(type, "linked " + playerId);
        }

        /// <summary>
        /// The player leaves: the account's platform link ends, so the next platform login joins a new account.
        /// </summary>
        Reply platformSignOut(Account account)
        {
            account.LinkPlatform(null);
            return ok(MessageType.PlatformSignOutRequestMessage, "uid " + account.UID + " unlinked");
        }

        Reply platformLoadAccount(PlatformLoadAccountRequestMessage request)
        {
            var type = MessageType.PlatformLoadAccountRequestMessage;
            var linked = accountOfPlayer(platformPlayerId(request.PlatformInfo));
            if (linked == null)
            {
                return fail(type, RequestErrorType.NotFoundPlatformUserInDB, "no account for that player");
            }
            return ok(new PlatformLoadAccountResultMessage { ID = linked.ID, Password = linked.Password }, "uid " + linked.UID);
        }

        FriendInfo friendInfoOf(Account friend)
        {
            return new FriendInfo
            {
                UID = friend.UID,
                PlatformUID = friend.PlatformPlayerID,
                LastClearStage = friend.LastClearStage,
                StarScore = friend.StarScore,
                CurrentCharacter = friend.CurrentCharacter,
                CharacterInfos = friend.Characters,
                DecoInfos = friend.Decos
            };
        }

        Reply platformFriendInfo(PlatformFriendInfoRequestMessage request)
        {
            var friends = new List<FriendInfo>();
            if (request.FriendList != null)
            {
                foreach (string playerId in request.FriendList)
                {
                    var friend = accountOfPlayer(playerId);
                    if (friend != null)
                    {
                        friends.Add(friendInfoOf(friend));
                    }
                }
            }
            return ok(new PlatformFriendInfoResultMessage { FriendInfos = friends }, friends.Count + " friends");
        }

        /// <summary>
        /// Brings the account named by id and auth code (the other device's account) to this device:
        /// the session's credentials and platform link now open it, so the client's next login loads
        /// it; the session's old account is retired and the given code is used up.
        /// </summary>
        Reply platformChange(Account account, PlatformChangeRequestMessage request)
        {
            var type = MessageType.PlatformChangeRequestMessage;
            Account target;
            var auth = request.BaseAuthInfo;
            if (auth == null || auth.ID == null || !m_accountsById.TryGetValue(auth.ID, out target) || target.Password != auth.Password)
            {
                return fail(type, RequestErrorType.kUnknownAccountPassword, "unknown account or code");
            }
            if (target == account)
            {
                return fail(type, RequestErrorType.kAlreadyExistAccount, "same account");
            }

            string playerId = platformPlayerId(request.PlatformInfo) ?? account.PlatformPlayerID;
            if (playerId != null)
            {
                var linked = accountOfPlayer(playerId);
                if (linked != null)
                {
                    linked.LinkPlatform(null);
                }
                target.LinkPlatform(playerId);
            }

            m_accountsById.Remove(target.ID);
            m_accountsById.Remove(account.ID);
            m_accountsByUid.Remove(account.UID);
            target.ID = account.ID;
            target.Password = account.Password;
            target.SessionKey = null;
            m_accountsById[target.ID] = target;
            return ok(new PlatformChangeResultMessage(), "uid " + target.UID + " moved here, uid " + account.UID + " retired");
        }

        Reply platformSendLife(Account account, PlatformSendLifeRequestMessage request)
        {
            int sent = 0;
            if (account.LifeSend.LastSendTime < lastDailyReset)
            {
                account.LifeSend.SendCount = 0;
                account.LifeSend.LifeSendFriendInfos = new List<LifeSendFriendInfo>();
            }

            if (request.FriendList != null)
            {
                foreach (string uid in request.FriendList)
                {
                    Account friend;
                    if (uid == null || uid == account.UID || !m_accountsByUid.TryGetValue(uid, out friend))
                    {
                        continue;
                    }
                    friend.Posts.Add(new PostInfo
                    {
                        UID = Guid.NewGuid().ToString("N"),
                        PostType = PostType.kFriend,
                        TitleType = StringType.kFriendName,
                        Title = account.UID,
                        DescriptionType = StringType.kPara,
                        Description = "mail.gift.desc",
                        Sender = account.UID,
                        ExpiredTime = now.AddDays(7),
                        Reward = new RewardInfo { RewardType = RewardType.kLife, TypeID = 0, Amount = 1 }
                    });

                    var info = account.LifeSend.LifeSendFriendInfos.Find(x => x.UID == uid);
                    if (info == null)
                    {
                        account.LifeSend.LifeSendFriendInfos.Add(new LifeSendFriendInfo { UID = uid, SendCount = 1 });
                    }
                    else
                    {
                        info.SendCount++;
                    }
                    account.LifeSend.SendCount++;
                    sent++;
                }
            }
            // The KakaoTalk message that went with the hearts (the client sends hearts with the stage-unlock template).
            foreach (string uuid in request.PlatformUidList ?? new List<string>())
            {
                account.MessageSends.Add(new PlatformMessageSendInfo { PlatformUID = uuid, PlatformMessageType = PlatformMessageType.kStageUnlock, SendTime = now });
            }
            account.LifeSend.LastSendTime = now;
            return ok(new PlatformSendLifeResultMessage(), sent + " lives sent");
        }

        /// <summary>
        /// Records the invites; every PlatformInviteReward milestone (its id = invites needed) reached
        /// for the first time puts its reward in the mailbox, and the whole mailbox is sent back.
        /// </summary>
        Reply platformInvite(Account account, PlatformInviteRequestMessage request)
        {
            if (request.InviteList != null)
            {
                foreach (string playerId in request.InviteList)
                {
                    if (playerId != null && !account.Invites.Exists(x => x.PlatformUID == playerId))
                    {
                        account.Invites.Add(new PlatformInviteInfo { PlatformUID = playerId, InviteTime = now });
                    }
                }
            }

            bool mailed = false;
            if (m_tables.PlatformInviteReward != null)
            {
                foreach (var data in m_tables.PlatformInviteReward.PlatformInviteRewardDataDict.Values.OrderBy(x => x.dataID))
                {
                    if (data.dataID <= account.Invites.Count && !account.InviteRewardsGiven.Contains(data.dataID))
                    {
                        account.InviteRewardsGiven.Add(data.dataID);
                        account.Posts.Add(systemPost("mail.gift", rewardOf(data.reward)));
                        mailed = true;
                    }
                }
            }

            var result = new PlatformInviteResultMessage
            {
                RewardResult = emptyResult(),
                PostRewardList = mailed ? livePosts(account) : new List<PostInfo>()
            };
            return ok(result, account.Invites.Count + " invited");
        }

        PostInfo systemPost(string title, RewardInfo reward)
        {
            return new PostInfo
            {
                UID = Guid.NewGuid().ToString("N"),
                PostType = PostType.kSystem,
                TitleType = StringType.kPara,
                Title = title,
                DescriptionType = StringType.kPara,
                Description = "mail.gift.desc",
                Sender = string.Empty,
                ExpiredTime = now.AddDays(30),
                Reward = reward
            };
        }

        List<PostInfo> livePosts(Account account)
        {
            account.Posts.RemoveAll(x => x.ExpiredTime <= now);
            return new List<PostInfo>(account.Posts);
        }

        Reply postData(Account account)
        {
            var posts = livePosts(account);
            return ok(new PostDataResultMessage { PostList = posts }, posts.Count + " posts");
        }

        Reply postReceive(Account account, PostReceiveRequestMessage request)
        {
            var type = MessageType.PostReceiveRequestMessage;
            var result = emptyResult();
            int received = 0;
            if (request.PostList != null)
            {
                foreach (string uid in request.PostList)
                {
                    var post = account.Posts.Find(x => x.UID == uid);
                    if (post == null)
                    {
                        continue;
                    }
                    account.Posts.Remove(post);
                    grant(account, post.Reward, result);
                    received++;
                }
            }
            if (received == 0)
            {
                return fail(type, RequestErrorType.NotFoundId, "no such post");
            }
            return ok(new PostReceiveResultMessage { RewardResult = result }, received + " posts received");
        }
    }
}
