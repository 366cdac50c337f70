/*
 * Wraps the Kakao game SDK session as a singleton: it starts the session, logs in as a guest or
 * Kakao user, connects a guest account to Kakao, and logs out. After a successful session step,
 * setKakaoProfile copies the local player's Kakao profile into fields and downloads the player's
 * picture. It then loads joined friends and one page of invitable friends into two dictionaries,
 * which updateUserInfos fills. Message, invite and story calls check cached profile flags before
 * calling the SDK, and report through success and fail actions, with toasts for most error codes.
 * CallKakaoInit clears IsKakaoDataLoaded and sets it again once the session start, and any profile
 * load it starts, finish.
 */
using Kakaogame.Base;
using Kakaogame.SDK;
using Kakaogame.SDK.Kakao;
using UnityEngine;
using System.Collections;
using PelbeLor.Library;
using System.Collections.Generic;
using System;
using BPProtocol;

/// <summary>
/// Session callbacks start coroutines on this component, so profile, picture and friend loads only
/// progress while the singleton's GameObject is active.
/// </summary>
public class SPASSNSManager : TMonoSingleton<SPASSNSManager>
{
    /// <summary>
    /// Counts automatic Login retries after network or timeout failures. It is reset on success and
    /// when the user retries from the generic failure popup. Starting from 0 with a limit of 3, one
    /// Login call makes at most four SDK attempts before the popup appears.
    /// </summary>
    private int m_responseCount;

    private const int m_kResponseLimit = 3;

    public const int kResetInviteDay = 30; //30일 후 초대 초기화

    /// <summary>
    /// Copied from KGSession.accessToken after session start, login and profile refresh, but not
    /// after KakaoConnect.
    /// </summary>
    public string AccessToken;

    private List<string> m_appPermissions = new List<string>(){
        "public_profile",
        "email",
        "user_friends" //친구 프로필 획득 권한
    };

    /// <summary>
    /// Holds the current player's identity-provider profile. IsLogin, MyUUID, setKakaoProfile and
    /// both send methods cast it to KGKakaoProfile, so read MyUUID only while IsLogin is true.
    /// </summary>
    KGIdpProfile m_idpProfile;
    string m_myPlayerId;

    // 로그인 및 프로필 획득
    string m_myName;
    string m_myProfileURL;
    Texture2D m_myPicture;
    string m_myMemberKey;
    public string MyPlayerId { get { return m_myPlayerId; } }
    public string MyName { get { return m_myName; } }
    public string MyProfileURL { get { return m_myProfileURL; } }
    public Texture2D MyPicture { get { return m_myPicture; } }
    public string MyUUID { get { return ((KGKakaoProfile)m_idpProfile).uuid; } }

    /// <summary>
    /// Copied from the profile in setKakaoProfile. KakaoSendInviteMessage reads the profile's own
    /// remainingInviteCount, not this field.
    /// </summary>
    public int RemainingInviteCount;

    // 친구목록
    Dictionary<string, KakaoUserInfo> m_friendsInfoDict = new Dictionary<string, KakaoUserInfo>();
    /// <summary>
    /// Joined friends are keyed by player ID and invitable friends by profile uuid, because
    /// updateUserInfos falls back to uuid when no player ID is passed.
    /// </summary>
    Dictionary<string, KakaoUserInfo> m_inviteAbleFriendsInfoDict = new Dictionary<string, KakaoUserInfo>();
    public Dictionary<string, KakaoUserInfo> FriendsInfoDict { get { return m_friendsInfoDict; } } // 게임에 같이 가입한 친구
    public Dictionary<string, KakaoUserInfo> InviteAbleFriendsInfoDict { get { return m_inviteAbleFriendsInfoDict; } } // 아직 같이 하지 않은 친구

    /// <summary>
    /// Guest sessions report false even when KGSession is logged in, because the idp code must
    /// match Kakao while ignoring case.
    /// </summary>
    public bool IsLogin { get { return KGSession.isLoggedIn && m_idpProfile != null && m_idpProfile.idpCode.Equals(KGIdpCodeString.Kakao, StringComparison.OrdinalIgnoreCase); } }
    public bool IsKakaoDataLoaded { get { return m_isKakaoDataLoaded; } }
    private bool m_isKakaoDataLoaded; //카카오 프로필 다운로드 인증여부
    public bool IsMessageAllow { get { return m_isMessageAllow; } } //메세지 허용
    public bool IsKakaoStroyUser { get { return m_isKakaoStoryUser; } } //카카오 스토리 사용자 여부
    private bool m_isMessageAllow;
    private bool m_isKakaoStoryUser;
    /// <summary>
    /// Set from result.isSuccess on every session start, so a failed start lets Initialize call
    /// CallKakaoInit again.
    /// </summary>
    private bool m_isKakaoInitialize = false;
    public bool IsKakaoInitiailze { get { return m_isKakaoInitialize; } }

    /// <summary>
    /// Filled once by CallKakaoInit, which maps each message type to a template ID.
    /// KakaoSendMessage indexes kStageUnlock directly, so CallKakaoInit must have run before any
    /// message is sent.
    /// </summary>
    Dictionary<PlatformMessageType, string> m_platformIdDict = new Dictionary<PlatformMessageType, string>();

    /// <summary>
    /// Paging window for invitable friends. The first request uses offset 0 and limit 100. Each
    /// further page sets the offset to the old limit and raises the limit by m_inviteStep, giving
    /// 100/200, then 200/300.
    /// </summary>
    int m_inviteOffset = 0;
    int m_inviteLimit = 100;
    int m_inviteStep = 100;
    /// <summary>
    /// Total count from the last successful invitable-friends response;
    /// CheckGetMoreInviteFriendsProfile compares the limit against it.
    /// </summary>
    int m_inviteTotalCount;
    public const string kInviteMeesageID = "7510";
    bool isDownLoadInviteProfile = false;

    /// <summary>
    /// True only while an SDK login request is in flight. The login callback clears it before
    /// handling any result.
    /// </summary>
    public bool IsLoginTry = false;
    bool m_isInviteAbleFriends = false;

    private delegate void LoadPictureCallback(Texture texture);

    public override void Initialize()
    {
        // Skips a second session start once one has succeeded; a failed start leaves the flag
        // false, so the next Initialize retries.
        if (!m_isKakaoInitialize)
        {
            CallKakaoInit();
        }
    }

    public override void Destroy()
    {
    }

    public Dictionary<PlatformMessageType, string> PlatformIdDict { get { return m_platformIdDict; } }
    public void CallKakaoInit()
    {
        // The ContainsKey guard stops a retry of CallKakaoInit from calling Add with duplicate
        // keys, which would throw.
        if (!m_platformIdDict.ContainsKey(PlatformMessageType.kLifeRequest))
        {
            m_platformIdDict.Add(PlatformMessageType.kLifeRequest, "7511");
            m_platformIdDict.Add(PlatformMessageType.kStageUnlock, "7512");
            m_platformIdDict.Add(PlatformMessageType.kAppStoreReview, "7514");
            m_platformIdDict.Add(PlatformMessageType.kStageClear, "7513");
            m_platformIdDict.Add(PlatformMessageType.kFriendInvite, kInviteMeesageID);
        }

        // Cleared before the asynchronous start, so IsKakaoDataLoaded stays false until the
        // callback decides the outcome.
        m_isKakaoDataLoaded = false;
        KGSession.Start((KGResult result, bool isAuthorized) =>
        {
            m_isKakaoInitialize = result.isSuccess;

            if (result.isSuccess)
            {
                // An authorized session copies the player data and sets the loaded flag only after
                // the profile coroutine finishes. An unauthorized session marks loading done at
                // once with no profile, leaving login to Login.
                if (isAuthorized)
                {
                    m_myPlayerId = KGLocalPlayer.currentPlayer.playerId;
                    AccessToken = KGSession.accessToken;
                    m_idpProfile = KGLocalPlayer.currentPlayer.idpProfile;
                    m_myMemberKey = KGLocalPlayer.currentPlayer.memberKey;
                    StartCoroutine(setKakaoProfile(() => { m_isKakaoDataLoaded = true; }));
                }
                else
                {
                    m_isKakaoDataLoaded = true;
                }
            }
            else
            {
                // On failure the popup's Ok re-runs CallKakaoInit, so retries happen only when the
                // user confirms, with no limit. m_isKakaoDataLoaded stays false meanwhile.
                TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp).GetComponent<UIMessagePopUp>().SetMassegePopUp(BPMessageType.kOk, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), string.Format("카카오톡 인증 실패\n재시도 합니다."), "Ok", "Cancel", "No", true, () =>
                {
                    CallKakaoInit();
                });

                if (result.code == KGResultCode.NetworkFailure ||
                    result.code == KGResultCode.ServerTimeout ||
                    result.code == KGResultCode.ServerConnectionFailed)
                {

                }
                else if (result.code == KGResultCode.NotKakaoTalkUser)
                {
                    // A non-Kakao user gets this toast in addition to the retry popup above.
                    TMonoSingleton<UIManager>.Instance.ShowToastMessage("로그인 한 유저가 '카카오톡' 유저가 아닙니다.");
                }
            }
        });
    }

    /// <summary>
    /// Branch order matters: the network retry is checked first, and once m_responseCount reaches
    /// the limit those codes fall through to the generic popup at the end. On success only
    /// resultCallBack runs, after setKakaoProfile finishes; ActionFail runs only for a user cancel
    /// or a non-Kakao user.
    /// </summary>
    public void Login(bool isGuest, Action resultCallBack = null, Action ActionFail = null)
    {
        KGIdpCode ProviderId = isGuest ? KGIdpCode.Guest : KGIdpCode.Kakao;
        // StageMapManager may not exist yet, so its first-run state is reset only when an instance
        // is present.
        if (TMonoSingleton<StageMapManager>.Instance != null)
        {
            TMonoSingleton<StageMapManager>.Instance.ResetFirstRuntime();
        }

        IsLoginTry = true;

        KGSessionForCustomUI.Login(ProviderId, (KGResult result) =>
        {
            IsLoginTry = false;

            if (result.isSuccess)
            {
                m_myPlayerId = KGLocalPlayer.currentPlayer.playerId;
                AccessToken = KGSession.accessToken;
                m_idpProfile = KGLocalPlayer.currentPlayer.idpProfile;
                m_myMemberKey = KGLocalPlayer.currentPlayer.memberKey;
                // A successful login resets the retry budget so the next failed login gets the
                // full number of automatic retries.
                m_responseCount = 0;
                StartCoroutine(setKakaoProfile(resultCallBack));
            }
            else if ((result.code == KGResultCode.NetworkFailure || result.code == KGResultCode.ServerTimeout || result.code == KGResultCode.ServerConnectionFailed) && m_responseCount < m_kResponseLimit)
            {
                // Network and server-timeout failures retry at once with the same arguments,
                // without asking the user, up to m_kResponseLimit times; then the popup below is shown.
                m_responseCount++;
                Login(isGuest, resultCallBack, ActionFail);
            }
            else if (result.code == KGResultCode.Forbidden)
            {
                // Forbidden shows a popup whose Ok quits the application rather than retrying.
                TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp).GetComponent<UIMessagePopUp>().SetMassegePopUp(BPMessageType.kOk, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), "CBT기간동안 허용된 유저외에는 인증이 불가능 할 수 있습니다.", "Ok", "Cancel", "No", true, () =>
                {
                    Application.Quit();
                });
            }
            else if (result.code == KGResultCode.UserCanceled)
            {
                // A user cancel shows no UI and only reports through ActionFail, which may be
                // null.
                if (ActionFail != null)
                {
                    ActionFail();
                }
            }
            else if (result.code == KGResultCode.NotKakaoTalkUser)
            {
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("로그인 한 유저가 '카카오톡' 유저가 아닙니다.");
                if (ActionFail != null)
                {
                    ActionFail();
                }
            }
            else if (result.code == KGResultCode.NotInitialized)
            {
                // NotInitialized clears the loaded flag and sends the user back to the login scene
                // instead of calling Login again.
                m_isKakaoDataLoaded = false;
                TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp).GetComponent<UIMessagePopUp>().SetMassegePopUp(BPMessageType.kOk, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), string.Format("카카오 인증 실패 : {0} \n 재시도 합니다.", result.code.ToString()), "Ok", "Cancel", "No", true, () =>
                {
                    TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLogin);
                });
            }
            else
            {
                TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp).GetComponent<UIMessagePopUp>().SetMassegePopUp(BPMessageType.kOk, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), string.Format("로그인 실패 : {0} \n 재시도 합니다.", result.code.ToString()), "Ok", "Cancel", "No", true, () =>
                {
                    // The user-confirmed retry resets the counter first, so automatic network
                    // retries are available again on the new attempt.
                    m_responseCount = 0;
                    Login(isGuest, resultCallBack, ActionFail);
                });
            }
        });
    }

    /// <summary>
    /// Sets the default picture first, so MyPicture is never null while the download runs. A
    /// non-Kakao profile calls SuccessCallback at once. A Kakao profile passes SuccessCallback to
    /// GetFriendsProfiles, so it fires after the joined friends' textures finish, not after the
    /// invitable friends load.
    /// </summary>
    IEnumerator setKakaoProfile(Action SuccessCallback = null, Action FailCallBack = null)
    {
        if (SuccessCallback == null)
        {
            // A null callback becomes a no-op so the later calls need no null checks; Login and
            // KakaoConnect may pass null.
            SuccessCallback = () => { };
        }
        m_myPicture = TMonoSingleton<SpriteManager>.Instance.DefaultUserTexture;
        if (m_idpProfile.idpCode.Equals(KGIdpCodeString.Kakao, StringComparison.OrdinalIgnoreCase))
        {
            KGKakaoProfile kakaoProfile = (KGKakaoProfile)m_idpProfile;
            m_isMessageAllow = kakaoProfile.isAllowedMessage;
            m_myName = BPUtillity.ConvertNoEmojiString(kakaoProfile.nickname);
            RemainingInviteCount = kakaoProfile.remainingInviteCount;

            // Not awaited: the story-user flag may still hold its old value when SuccessCallback
            // runs, and it keeps that value if the check fails. ShareKakaoStory depends on it.
            KGKakaoStory.IsKakaoStoryUser((result, iskakaoStoryUser) =>
            {
                if (result.isSuccess)
                {
                    m_isKakaoStoryUser = iskakaoStoryUser;
                }
            });

            m_myProfileURL = string.Empty;
            if (!string.IsNullOrEmpty(kakaoProfile.thumbnailImageUrl))
            {
                m_myProfileURL = kakaoProfile.thumbnailImageUrl;
                // Waiting here makes the friend loads start only after the player's own picture is
                // set.
                yield return StartCoroutine(LoadPictureEnumerator(kakaoProfile.thumbnailImageUrl, (texture) => 
                {
                    m_myPicture = texture;
                }));
            }

            GetFriendsProfiles(SuccessCallback);
            // Requests the invitable-friends page at the current m_inviteOffset and m_inviteLimit;
            // its result does not delay SuccessCallback.
            GetInvitableFriendsProfiles(() =>
            {
            });
        }
        else
        {
            SuccessCallback();
        }
    }

    /// <summary>
    /// Links the current session to a Kakao account. On success it replaces only m_idpProfile; the
    /// player ID, token and member key keep their earlier values. Local client data is then deleted
    /// before the profile reload runs successAction.
    /// </summary>
    public void KakaoConnect(Action successAction, Action failAction)
    {
        KGIdpCode idpCode = KGIdpCode.Kakao;

        KGSessionForCustomUI.Connect(idpCode, (KGResult result) =>
        {
            if (result.isSuccess)
            {
                m_idpProfile = KGLocalPlayer.currentPlayer.idpProfile;
                
                ClientDataManager.Instance.DeleteClientData(true);

                StartCoroutine(setKakaoProfile(successAction));
            }
            else if (result.code == KGResultCode.NotAuthorized)
            {
                failAction();
            }
            else if (result.code == KGResultCode.InvalidState)
            {
                failAction();
            }
            else if (result.code == KGResultCode.AlreadyUsedIDPAccount)
            {
                // failAction runs before the popup. Ok logs out with a reset of user and client
                // data and then returns to the login scene; Cancel does nothing.
                failAction();

                var contentTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.account.transfer");

                var contentString =
                    TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.kakao.account.login");

                var okButton = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");

                var cancelButton = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("character.ui.combine.cancel");

                TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp).GetComponent<UIMessagePopUp>().SetMassegePopUp(BPMessageType.kOkAndCancel, contentTitle, contentString, okButton, cancelButton, string.Empty, true, () =>
                {
                    LogOut(true, () =>
                    {
                        TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLogin);
                    });
                }, () =>
                {

                }, null, MessageXButtonType.kCancel, false);
            }
            else
            {
                failAction();
            }
        });
    }

    /// <summary>
    /// Clears the cached name and picture before the SDK call. The friend dictionaries and
    /// m_idpProfile are kept, so IsLogin then depends on KGSession.isLoggedIn. successAction runs
    /// whether the SDK logout succeeds or fails.
    /// </summary>
    public void LogOut(bool resetClientData = false, Action successAction = null)
    {
        m_myName = string.Empty;
        m_myPicture = null;

        if (resetClientData)
        {
            TMonoSingleton<UserManager>.Instance.ResetUserData();
            ClientDataManager.Instance.DeleteClientData(true);
        }

        KGSessionForCustomUI.Logout((KGResult result) =>
        {
            if (result.isSuccess)
            {
                if (successAction != null)
                {
                    successAction();
                }
            }
            else
            {
                if (successAction != null)
                {
                    successAction();
                }
            }
        });
    }

    public void InviteFriend(Action action)
    {
        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true, false);
    }

    public void ShareLink(string shareTitle, string shareMessage)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
        }
    }

    // update Kakao User Info
    void updateUserInfos(Texture2D texture, KGKakaoProfile profile, bool isInviteFriend = false, string playerID = "")
    {
        // Builds a new entry keyed by playerID, or by profile.uuid when playerID is empty, and
        // replaces any existing entry so repeated loads do not throw on a duplicate key. For
        // example, a friend with player ID "p1" lands at m_friendsInfoDict["p1"], and an invitable
        // profile with uuid "u9" lands at m_inviteAbleFriendsInfoDict["u9"].
        KakaoUserInfo tempInfo = new KakaoUserInfo();
        tempInfo.UserKakaoID = string.IsNullOrEmpty(playerID) ? profile.uuid : playerID;
        tempInfo.UserName = BPUtillity.ConvertNoEmojiString(profile.nickname);
        tempInfo.texture = texture;
        tempInfo.profile = profile;

        var target = isInviteFriend ? m_inviteAbleFriendsInfoDict : m_friendsInfoDict;
        
        if (target.ContainsKey(tempInfo.UserKakaoID))
        {
            target[tempInfo.UserKakaoID] = tempInfo;
        }
        else
        {
            target.Add(tempInfo.UserKakaoID, tempInfo);
        }
    }

    /// <summary>
    /// The callback runs once, after the download ends. By default the texture goes through
    /// BPUtillity.ResizeTexture with bilinear filtering and 0.7f; with isResize false the
    /// downloaded texture is applied and passed on unchanged.
    /// </summary>
    IEnumerator LoadPictureEnumerator(string url, Action<Texture2D> callback, bool isResize = true)
    {
        WWW www = new WWW(url);
        
        yield return www;

        if (isResize)
        {
            callback(BPUtillity.ResizeTexture(www.texture, BPUtillity.ImageFilterMode.Biliner, 0.7f));
        }
        else
        {
            www.texture.Apply();
            callback(www.texture);
        }
    }

    /// <summary>
    /// Stores the unresized picture through updateUserInfos, which puts a new KakaoUserInfo in the
    /// invite dictionary, so an entry a caller already holds does not get the texture.
    /// StartDownLoadInviteFriendTexture writes to the caller's instance instead.
    /// </summary>
    public void GetInviteFriendsTexture(KGKakaoProfile profile, Action SuccessAction)
    {
        StartCoroutine(LoadPictureEnumerator(profile.thumbnailImageUrl, (texture) =>
        {
            updateUserInfos(texture, profile, true);
            SuccessAction();
        }, false));
    }

    /// <summary>
    /// Looks only in the joined-friends dictionary, whose keys are player IDs. A null or unknown
    /// key returns the default user texture rather than null.
    /// </summary>
    public Texture2D GetFriendTexture(string uuid)
    {
        KakaoUserInfo data; 
        if (uuid != null && FriendsInfoDict.TryGetValue(uuid, out data))
        {
            return data.texture;
        }

        return TMonoSingleton<SpriteManager>.Instance.DefaultUserTexture;
    }

    /// <summary>
    /// Clears only the two dictionaries; the invite paging offset, limit and total are left as they
    /// were.
    /// </summary>
    public void ClearFirendsList()
    {
        m_friendsInfoDict.Clear();
        m_inviteAbleFriendsInfoDict.Clear();
    }

    /// <summary>
    /// successCallBack runs exactly once: after every friend texture is stored when the SDK returns
    /// a list, or at once when the list is null or the request fails.
    /// </summary>
    public void GetFriendsProfiles(Action successCallBack)
    {
        var friendList = new List<KGPlayer>();

        KGPlayer.LoadFriendPlayers((result, players) =>
        {
            if (result.isSuccess)
            {
                if (players != null)
                {
                    StartCoroutine(getFriendTextures(players, successCallBack));
                }
                else
                {
                    successCallBack();
                }
            }
            else
            {
                successCallBack();
            }
        });
    }

    /// <summary>
    /// Downloads pictures one at a time. Waiting on each nested coroutine lets its callback run
    /// before the shared profile variable is reassigned, so each texture is stored with its own
    /// profile. Friends without a thumbnail get the default texture.
    /// </summary>
    IEnumerator getFriendTextures(List<KGPlayer> fList, Action successCallBack)
    {
        KGKakaoProfile profile = null;

        foreach (KGPlayer friend in fList)
        {
            profile = (KGKakaoProfile)friend.idpProfile;

            if (string.IsNullOrEmpty(profile.thumbnailImageUrl))
            {
                updateUserInfos(TMonoSingleton<SpriteManager>.Instance.DefaultUserTexture, profile, false, friend.playerId);
            }
            else
            {
                yield return StartCoroutine(LoadPictureEnumerator(profile.thumbnailImageUrl, (texture) => 
                {
                    updateUserInfos(texture, profile, false, friend.playerId);
                }));
            }
        }

        successCallBack();
    }

    public void CheckGetMoreInviteFriendsProfile(int index, Action successAction)
    {
        // Keeps a second page request from starting while one is running. The flag is cleared when
        // the page request returns.
        if(isDownLoadInviteProfile)
            return;

        isDownLoadInviteProfile = true;

        // Returns without a request while the index is more than 10 short of the loaded limit, or
        // once the limit has reached the total. With limit 100 and total 250, index 85 gives 95 <
        // 100 and returns; index 90 gives 100, and 100 < 250, so page 100/200 is requested.
        if (index + 10 < m_inviteLimit || m_inviteLimit >= m_inviteTotalCount)
        {
            isDownLoadInviteProfile = false;
            return;
        }

        m_inviteOffset = m_inviteLimit;
        m_inviteLimit += m_inviteStep;


        // Shows the loading overlay for the page request; GetInvitableFriendsProfiles does not
        // hide it.
        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true, false);

        GetInvitableFriendsProfiles(successAction);
    }


    public void GetInvitableFriendsProfiles(Action successCallBack)
    {
        // Clears the in-flight flag on every response. Each profile is added with a null texture,
        // which a later picture load fills in. Pages build up in the dictionary because it is
        // never cleared here.
        KGKakaoProfile.LoadRecommendedInvitableFriendProfiles(m_inviteOffset, m_inviteLimit, (result, totalCount, idpProfiles) =>
        {
            isDownLoadInviteProfile = false;
            if (result.isSuccess)
            {
                m_inviteTotalCount = totalCount;
                if (idpProfiles != null)
                {
                    foreach (KGKakaoProfile profile in idpProfiles)
                    {
                        updateUserInfos(null, profile, true);
                    }
                    successCallBack();
                }
            }
            else if (result.code == KGResultCode.NotKakaoTalkUser)
            {
                successCallBack();
            }
            else
            {
                successCallBack();
            }
        });
    }

    public void ShowKakaoAllowMessageView(Action successAction)
    {
        // Updates the cached allow flag only on success. successAction runs on every outcome, with
        // an extra toast for a non-Kakao user.
        KGKakaoTalkMessage.ShowAllowMessageSettingView((result, isAllowed) =>
        {
            if (result.isSuccess)
            {
                m_isMessageAllow = isAllowed;
                successAction();
            }
            else if (result.code == KGResultCode.NotKakaoTalkUser)
            {
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("로그인 한 유저가 '카카오톡' 유저가 아닙니다.");
                successAction();
            }
            else
            {
                successAction();
            }
        });
    }

    /// <summary>
    /// A coroutine that callers must start, and it ends before the SDK answers; outcomes arrive
    /// only through the actions. A recipient who blocks messages counts as success for the
    /// stage-unlock template, with no send and no toast. For other templates it gets a toast and a
    /// failure, and an unknown recipient OS fails silently.
    /// </summary>
    public IEnumerator KakaoSendMessage(string templateID, KGKakaoProfile kakaoProfile, Dictionary<string, object> argumentDic, Action successAction, Action failedAction)
    {
        KGKakaoProfile MyProfile = ((KGKakaoProfile)m_idpProfile);

        if (!kakaoProfile.isAllowedMessage)
        {
            if (PlatformIdDict[PlatformMessageType.kStageUnlock] == templateID)
            {
                successAction();
                yield break;
            }

            TMonoSingleton<UIManager>.Instance.ShowToastMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.kakao.message.error.block"));

            failedAction();
            yield break;
        }

        if (kakaoProfile.kakaoTalkOS == KGOSType.Unknown)
        {
            failedAction();
            yield break;
        }

        KGKakaoTalkMessage.SendGameMessage(kakaoProfile, templateID, argumentDic, (result) =>
        {
            if (result.isSuccess)
            {
                successAction();
            }
            else if (result.code == KGResultCode.MessageSettingDisabled)
            {
                // A send that the recipient's message setting refuses follows the same
                // stage-unlock rule as the check before sending.
                if (PlatformIdDict[PlatformMessageType.kStageUnlock] == templateID)
                {
                    successAction();
                }
                else
                {
                    TMonoSingleton<UIManager>.Instance.ShowToastMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.kakao.message.error.block"));
                    failedAction();
                }
            }

            else if (result.code == KGResultCode.ExceedDailyUsage)
            {
                failedAction();
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("하루에 보낼 수 있는 메시지 수량을 초과하였습니다.");
            }
            else if (result.code == KGResultCode.ExceedMonthlyUsage)
            {
                failedAction();
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("한 달 동안 같은 친구에게 보낼 수 있는 메시지 수량을 초과하였습니다.");
            }
            else if (result.code == KGResultCode.NotKakaoTalkUser)
            {
                failedAction();
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("로그인 한 유저가 '카카오톡' 유저가 아닙니다.");
            }
            else
            {
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("카카오톡 채팅 메시지 보내기를 실패하였습니다");
                failedAction();
            }
        });
    }

    /// <summary>
    /// A coroutine with three checks before sending: the recipient allows messages, the recipient's
    /// OS is known, and the sender has invites left. The count comes from the sender's cached
    /// profile as of the last login or refresh and is not reduced here.
    /// </summary>
    public IEnumerator KakaoSendInviteMessage(KGKakaoProfile kakaoProfile, Action successAction, Action failedAction)
    {
        KGKakaoProfile MyProfile = ((KGKakaoProfile)m_idpProfile);

        if (!kakaoProfile.isAllowedMessage)
        {
            failedAction();
            yield break;
        }

        if (kakaoProfile.kakaoTalkOS == KGOSType.Unknown)
        {
            failedAction();
            yield break;
        }

        if (MyProfile.remainingInviteCount == 0)
        {
            TMonoSingleton<UIManager>.Instance.ShowToastMessage("하루에 보낼 수 있는 메시지 수량을 초과하였습니다.");
            failedAction();
            yield break;
        }

        // The template argument is filled with the player's own nickname.
        var argumentDic = new Dictionary<string, object>() {
                        {"sender_name", MyProfile.nickname }
                    };

        KGKakaoTalkMessage.SendInviteMessage(kakaoProfile, kInviteMeesageID, argumentDic, (result) =>
        {
            if (result.isSuccess)
            {
                successAction();
            }
            else if (result.code == KGResultCode.MessageSettingDisabled)
            {
                failedAction();
                TMonoSingleton<UIManager>.Instance.ShowToastMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.kakao.message.error.block"));
            }

            else if (result.code == KGResultCode.ExceedDailyUsage)
            {
                failedAction();
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("하루에 보낼 수 있는 메시지 수량을 초과하였습니다.");
            }
            else if (result.code == KGResultCode.ExceedMonthlyUsage)
            {
                failedAction();
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("한 달 동안 같은 친구에게 보낼 수 있는 메시지 수량을 초과하였습니다.");
            }
            else if (result.code == KGResultCode.NotKakaoTalkUser)
            {
                failedAction();
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("로그인 한 유저가 '카카오톡' 유저가 아닙니다.");
            }
            else
            {
                TMonoSingleton<UIManager>.Instance.ShowToastMessage("카카오톡 채팅 메시지 보내기를 실패하였습니다");
                failedAction();
            }
        });
    }

    /// <summary>
    /// Returns null for an unknown key. The key must not be null, because Dictionary.TryGetValue
    /// throws on a null key. The key is a uuid for invitable friends and a player ID for joined
    /// friends.
    /// </summary>
    public KGKakaoProfile GetKakaoFriendProfile(string uid, bool isInvite = false)
    {
        KakaoUserInfo data;
        var target = isInvite ? m_inviteAbleFriendsInfoDict : m_friendsInfoDict;
        
        if (target.TryGetValue(uid, out data))
        {
            return data.profile;
        }

        return null;
    }

    public void ShareKakaoStory(Texture2D texture, string content, Action successAction, Action failAction)
    {
        // When the story-user flag is false, neither successAction nor failAction is called.
        if (m_isKakaoStoryUser)
        {
            KGKakaoStory.PostCustomStory(texture, content, (result) =>
            {
                // Every failure code, including invalid state and oversize uploads, ends in
                // failAction.
                if (result.isSuccess)
                {
                    successAction();
                }
                else if (result.code == KGResultCode.InvalidState)
                {
                    failAction();
                }
                else if (result.code == KGResultCode.ExceedMaxUploadSize)
                {
                    failAction();
                }
                else
                {
                    failAction();
                }
            });
        }
    }

    public void StartDownLoadInviteFriendTexture(KakaoUserInfo kInfo, Action successAction)
    {
        // Writes the unresized picture, or the default texture when there is no URL, straight to
        // the given kInfo instead of going through updateUserInfos. successAction runs after the
        // texture is set.
        if (!string.IsNullOrEmpty(kInfo.profile.thumbnailImageUrl))
        {
            StartCoroutine(LoadPictureEnumerator(kInfo.profile.thumbnailImageUrl, (texture) =>
            {
                kInfo.texture = texture;
                successAction();
            }, false));
        }
        else
        {
            kInfo.texture = TMonoSingleton<SpriteManager>.Instance.DefaultUserTexture;
            successAction();
        }
    }

    public void RefreshLocalIdpProfile()
    {
        // Re-reads the player ID, token, profile and member key on success. It does not re-run
        // setKakaoProfile, so the name, picture, RemainingInviteCount and message flag keep their
        // earlier values.
        KGIdpProfile.RefreshLocalIdpProfile((result) =>
        {
            if (result.isSuccess)
            {
                m_myPlayerId = KGLocalPlayer.currentPlayer.playerId;
                AccessToken = KGSession.accessToken;
                m_idpProfile = KGLocalPlayer.currentPlayer.idpProfile;
                m_myMemberKey = KGLocalPlayer.currentPlayer.memberKey;
            }
        });
    }
}
