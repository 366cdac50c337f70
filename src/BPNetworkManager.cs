#region Import

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using PelbeLor.Library;

using BPProtocol.Utility;
using ElneFen.Data;
using Stores;

#if UNITY_ANDROID || UNITY_IOS || UNITY_METRO || UNITY_WSA || UNITY_WSA_10_0
using PureUtil;
#endif

#endregion

/// <summary>
/// 서버 연결, 프로토콜 처리, 오류 처리 관리 매니저
/// </summary>
public class BPNetworkManager : TMonoSingleton<BPNetworkManager>
{
    #region Constants And Readonly Fields

    private readonly int m_ktryNetworkMax = 3;
    #endregion 

    #region Enums & Delegates & Events

    #endregion 

    #region Static Fields

    #endregion 

    #region Private Fields

    private bool isGetFriendData;
    private bool isFirstLogin;
    private bool m_isSendingStageEnter;

    #endregion 

    #region Events

    #endregion 

    #region Public Properties

    public bool IsDeveleopment;
    public bool IsGuestKakaoLogin;

    public bool IsLoggedIn { get; set; }
    public bool IsNoneServer { get; set; }
    #endregion

    #region Override Methods

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Initialize()
    {
        TMonoSingleton<NetworkManager>.Create();

        TMonoSingleton<NetworkManager>.Instance.SetRetryActions(ShowRetryReqeustMessage);
        TMonoSingleton<NetworkManager>.Instance.SetShowNetworkErrorAction(ShowOnFailedErrorType);
        TMonoSingleton<NetworkManager>.Instance.SessionKeyInvalidRecieved = (errorType) =>
        {
            var titleMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
            var OkMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.sessionkeyinvalid");
            var OkTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");

            (TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp).SetMassegePopUp(BPMessageType.kOk, titleMessage, OkMessage, OkTitle, "Cancel", "No", true, () =>
            {
                SceneManager.Instance.ChangeScene(SceneType.kLogin, null, false);
            }, null, null, MessageXButtonType.kOk, true);
        };

        ClientDataManager.Instance.PlatformInfo = new BPProtocol.PlatformInfo();
        IsLoggedIn = false;
    }

    public void ShowOnFailedErrorType(BPProtocol.RequestErrorType errorType, System.Action<BPProtocol.RequestErrorType> OnFailed)
    {
        m_isSendingStageEnter = false;
        switch (errorType)
        {
            case BPProtocol.RequestErrorType.ClosingServer:
            case BPProtocol.RequestErrorType.UpdateAvailable:
            case BPProtocol.RequestErrorType.UpdateRequired:
            case BPProtocol.RequestErrorType.VersionMismatch:
            case BPProtocol.RequestErrorType.VersionInCorrect:
            case BPProtocol.RequestErrorType.AlreadyHasEffect:
            case BPProtocol.RequestErrorType.BPPacketLengthTooBig:
            case BPProtocol.RequestErrorType.DBInsertError:
            case BPProtocol.RequestErrorType.DBUpdateError:
            case BPProtocol.RequestErrorType.DBSelectError:
            case BPProtocol.RequestErrorType.DBDeleteError:
            case BPProtocol.RequestErrorType.DBMergeError:
            case BPProtocol.RequestErrorType.ItemIsNotEnough:
            case BPProtocol.RequestErrorType.ProfanityErrorNickname:
            case BPProtocol.RequestErrorType.SameNicknameExist:
            case BPProtocol.RequestErrorType.LogicalError:
            case BPProtocol.RequestErrorType.AlreadyRegistPlatformUser:
            case BPProtocol.RequestErrorType.NotFoundPlatformUserInDB:
            case BPProtocol.RequestErrorType.NotFoundId:
            case BPProtocol.RequestErrorType.kAlreadyExistAccount:
            case BPProtocol.RequestErrorType.kTransferStatusFail:
            case BPProtocol.RequestErrorType.kUnknownAccountPassword:
            // The coupon popup tells each coupon error apart itself.
            case BPProtocol.RequestErrorType.COUON_ERROR_INVALID_COUPON:
            case BPProtocol.RequestErrorType.COUPON_ERROR_COUPON_COUNT_OVER:
            case BPProtocol.RequestErrorType.COUPON_ERROR_COUPON_IS_YOURS:
            case BPProtocol.RequestErrorType.COUPON_ERROR_GROUP_COUPON_USED:
            case BPProtocol.RequestErrorType.COUPON_ERROR_PERIOD_OVER:
            case BPProtocol.RequestErrorType.COUPON_ERROR_WRONG_COUPON:
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                OnFailed(errorType);
                break;
            case BPProtocol.RequestErrorType.HasToPlatformJoin:
                {
                    TryJoinPlatform(
                        () => SceneManager.Instance.ChangeScene(SceneType.kLogin, null, false),
                        (PlatformInvalidErrorType, PlatformInvalidErrorMessage) => { });
                }
                break;
            case BPProtocol.RequestErrorType.Tryagain:
                TMonoSingleton<SPASSNSManager>.Instance.RefreshLocalIdpProfile();
                StartCoroutine(Resend(3.0f));
                break;
            case BPProtocol.RequestErrorType.AccountNumberJoin:
                // session key invalid error 처럼 로그인을 다시 시도하도록 처리한다.
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                {
                    var titleMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
                    var OkMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.sessionkeyinvalid");
                    var OkTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");

                    (PelbeLor.Library.TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp).SetMassegePopUp(BPMessageType.kOk, titleMessage, OkMessage, OkTitle,
                            "Cancel", "No", true, () =>
                            {
                                SceneManager.Instance.ChangeScene(SceneType.kLogin, null, false);
                            }, null, null, MessageXButtonType.kOk, true);
                }

                break;
            case BPProtocol.RequestErrorType.ServerIsFull: // 서버가 가득 찬 경우 잠시 후 마지막 요청을 다시 보낸다
                {
                    StartCoroutine(Resend());
                }
                break;
            case BPProtocol.RequestErrorType.EventTypeMisMatch:
                {
                    var titleMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
                    var OkMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("ranking.ui.description.end");
                    var OkTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");

                    (TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp).SetMassegePopUp(BPMessageType.kOk, titleMessage, OkMessage, OkTitle, "Cancel", "No", true, () =>
                    {
                        TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kMain);
                    }, null, null, MessageXButtonType.kOk, false);
                }
                break;
            default:
                {
                    TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                    var titleMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
                    var OkMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.network2");
                    var OkTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");
                    var CsTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.cs.title");

                    (TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp).SetMassegePopUp(BPMessageType.kOkAndCancel, titleMessage, OkMessage, OkTitle, CsTitle, "No", true, () =>
                    {
                        TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLogin, null, false);
                    }, () =>
                    {
                        SendCS();
                        TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLogin, null, false);
                    }, null, MessageXButtonType.kOk, false);
                }
                break;
        }
    }

    private IEnumerator Resend(float waitTime = 1.0f)
    {
        float time = 0f;
        while (time < waitTime)
        {
            yield return null;
            time += UnityEngine.Time.deltaTime;
        }

        TMonoSingleton<NetworkManager>.Instance.SendLastReqeustAction();
    }

    public void ShowRetryReqeustMessage(int tryCount)
    {
        if (tryCount < m_ktryNetworkMax)
        {
            if (SceneManager.Instance.CurrentScene == SceneType.kWeelkyRank)
            {
                // NOTE: 주간 랭킹에서 fade out 된 상태라서 화면이 까맣게 되는 문제가 발생하여 fadeinout을 꺼준다.
                var fadeInOut = GameObject.FindObjectOfType<SceneTransitionFadeInOut>();
                if (fadeInOut != null)
                {
                    fadeInOut.gameObject.SetActive(false);
                }
            }
            TMonoSingleton<UIManager>.Instance.OpenErrorMessage(
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.network1"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.network1.button"),
                () => TMonoSingleton<NetworkManager>.Instance.SendLastReqeustAction());

        }
        else
        {
            var titleMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
            var OkMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.network2");
            var OkTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");

            (TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp).SetMassegePopUp(BPMessageType.kOk, titleMessage, OkMessage, OkTitle, "Cancel", "No", true, () =>
            {
                TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kLogin, null, false);
            }, null, null, MessageXButtonType.kOk, false);
        }
    }

    public override void Destroy()
    {
    }

    #endregion

    #region Static Methods

    #endregion

    #region Public Methods

    public void initNetwork()
    {

        if (IsNoneServer)
        {
            IsLoggedIn = true;
        }

        // Join 처리
        if (TMonoSingleton<UserManager>.Instance.UserProperty.userID == null || TMonoSingleton<UserManager>.Instance.UserProperty.userID == string.Empty)
        {
            // PC 에디터를 포함하여 머신 바뀜으로 인한 아이디 갱신에 대한 조정을 한다.
            string id = string.Format("{0}{1}", System.Guid.NewGuid().ToString(), SystemInfo.deviceUniqueIdentifier.Substring(0, 5));
            string passwd = System.Guid.NewGuid().ToString();

            isFirstLogin = true;

            JoinBP(id, passwd, () =>
            {
                TMonoSingleton<UserManager>.Instance.SaveUserInfo(id, passwd);
                initLogin();
            }, (requestTypeStr, message) =>
            {
                TMonoSingleton<UIManager>.Instance.OpenErrorMessage(requestTypeStr, message, string.Empty, () => { initNetwork(); });
            });
        }
        else
        {
            isFirstLogin = false;
            initLogin();
        }
    }

    private void initLogin()
    {
        // 아이디 페스워드 복구 유저인지 체크
        if (TMonoSingleton<UserManager>.Instance.IsRecoverID())
        {
            LoginBP(
                TMonoSingleton<UserManager>.Instance.RecoverID, TMonoSingleton<UserManager>.Instance.RecoverPW,
                () =>
                {
                    IsLoggedIn = true;
                    TMonoSingleton<UserManager>.Instance.OverwriteIDandPW();
                },
                (requestTypeStr, message) =>
                {
                    TMonoSingleton<UserManager>.Instance.DeleteRecoverIDandPW();
                    TMonoSingleton<UIManager>.Instance.OpenErrorMessage(requestTypeStr, message, string.Empty, () => { initLogin(); });
                });
        }
        else
        {
            LoginBP(
                TMonoSingleton<UserManager>.Instance.UserProperty.userID, TMonoSingleton<UserManager>.Instance.UserProperty.userPW,
                () => { IsLoggedIn = true; },
                (requestTypeStr, message) =>
                {
                    TMonoSingleton<UIManager>.Instance.OpenErrorMessage(requestTypeStr, message, string.Empty, () => { initLogin(); });
                });
        }
    }

    public void JoinBP(string id, string pw, System.Action joinSuccess, System.Action<string, string> joinFail = null)
    {
        BPProtocol.UserJoinRequestMessage msg = new BPProtocol.UserJoinRequestMessage();
        msg.Id = id;
        msg.Password = pw;
        msg.DeviceID = SystemInfo.deviceUniqueIdentifier;

        msg.Region = ApplicationMain.CountryCode;
        msg.Version = ApplicationMain.ClientVersion;

        msg.TrackingLink = PlayerPrefs.HasKey(SpasInstallTracker.ReferrerKey) ? PlayerPrefs.GetString(SpasInstallTracker.ReferrerKey) : string.Empty;

        msg.Platform = ApplicationMain.Platform;

        if (IsNoneServer)
        {
            joinSuccess();
            return;
        }

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.UserJoinRequestMessage, BPProtocol.UserJoinResultMessage>(msg,
            (joinResultMessage) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                joinSuccess();
            },
            (errorType) =>
            {
                RequestErrorProcess(errorType);
                if (joinFail != null) joinFail(msg.MessageType.ToString(), errorType.ToString());
            }, 10f); // 10 second
    }

    public void LoginBP(string id, string pw, System.Action loginSuccess, System.Action<string, string> loginFail)
    {
        if (IsNoneServer)
        {
            loginSuccess();
            return;
        }

        BPProtocol.UserLoginRequestMessage msg = new BPProtocol.UserLoginRequestMessage();
        msg.ID = id;
        msg.Password = pw;
        msg.DeviceID = SystemInfo.deviceUniqueIdentifier;

        msg.Region = ApplicationMain.CountryCode;
        msg.Version = ApplicationMain.ClientVersion;
        msg.ItemUse = TMonoSingleton<UserManager>.Instance.GetItemUseList();

        msg.Platform = ApplicationMain.Platform;

        m_isSendingStageEnter = false;
        if (Kakaogame.SDK.KGSession.isLoggedIn == false || ClientDataManager.Instance.PlatformInfo.Payload == null)
        {
            ClientDataManager.Instance.PlatformInfo.PlatformType = BPProtocol.PlatformType.None;
            ClientDataManager.Instance.PlatformInfo.Payload = null;
        }

        msg.PlatformInfo = ClientDataManager.Instance.PlatformInfo;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.UserLoginRequestMessage, BPProtocol.UserLoginResultMessage>(msg,
            (loginResultMessage) =>
            {
                ClientDataManager.Instance.LoginReset();

                BPProtocol.AuthenticationSessionInfo session = new BPProtocol.AuthenticationSessionInfo { UID = loginResultMessage.UID, SessionKey = loginResultMessage.SessionKey };
                TMonoSingleton<NetworkManager>.Instance.SetSessionData(session);

                // 서버에 전송후 성공한 유저 아이템 사용 처리
                TMonoSingleton<UserManager>.Instance.ClearItemUseInfo();

                // 마지막 접속 현재 값 저장
                ClientDataManager.Instance.LastSessionKey = loginResultMessage.SessionKey;

                // 스테이지 클리어 현황
                if (loginResultMessage.StageClearInfos != null)
                {
                    ClientDataManager.Instance.StageClearInfos = loginResultMessage.StageClearInfos;
                }
                else
                {
                    ClientDataManager.Instance.StageClearInfos = new List<BPProtocol.StageClearInfo>();
                }

                ClientDataManager.Instance.InitLastClearedEventStage();

                // 클라이언트에서 사용하는 데이터 저장
                ClientDataManager.Instance.LastClearedStage = loginResultMessage.LastClearStage;
                ClientDataManager.Instance.MaxPlayAbleStage = loginResultMessage.LastClearStage + 1;
                ClientDataManager.Instance.CurrentPlayingStage = loginResultMessage.LastClearStage + 1;

                // 라이프 전송
                ClientDataManager.Instance.LifeSendInfo = loginResultMessage.LifeSendInfo;

                // 꾸미기
                ClientDataManager.Instance.DecoInfoList = loginResultMessage.DecoList;

                // 라이프 가이한 상태 변화 정보 (구매 또는 만료)
                ClientDataManager.Instance.UnlimitedLife = loginResultMessage.UnlimitedLife;

                // 공유하기 관련 정보
                ClientDataManager.Instance.ShareLastCheck = loginResultMessage.ShareLastCheck;
                ClientDataManager.Instance.ShareCount = loginResultMessage.ShareCount;

                // 가입일 저장
                ClientDataManager.Instance.JoinDate = loginResultMessage.JoinDate;

                // 플랫폼 타입
                ClientDataManager.Instance.PlatformType = loginResultMessage.Platform;

                TimeUtility.SetServerBaseTime(loginResultMessage.ServerTime);

                // for visiblity system flag
                ClientDataManager.Instance.PlatformMessageSendList = loginResultMessage.PlatformMessageSendList;

                // null check
                if (ClientDataManager.Instance.PlatformMessageSendList == null)
                {
                    ClientDataManager.Instance.PlatformMessageSendList = new List<BPProtocol.PlatformMessageSendInfo>();
                }

                if (ClientDataManager.Instance.DecoInfoList == null)
                {
                    ClientDataManager.Instance.DecoInfoList = new List<BPProtocol.DecoInfo>();
                }

                else
                {
                    //find out redundant koongs
                    List<BPProtocol.DecoInfo> dconVerifyResult = new List<BPProtocol.DecoInfo>();
                    foreach (BPProtocol.DecoInfo dinfo in ClientDataManager.Instance.DecoInfoList)
                    {
                        if (dconVerifyResult.Find((x) => { return x.DecoID == dinfo.DecoID; }) == null)
                        { 
                            dconVerifyResult.Add(dinfo);
                        }
                    }

                    ClientDataManager.Instance.DecoInfoList = dconVerifyResult;
                }

                // 라이프 정보
                if (ClientDataManager.Instance.LifeSendInfo == null)
                {
                    ClientDataManager.Instance.LifeSendInfo = new BPProtocol.LifeSendInfo();
                    ClientDataManager.Instance.LifeSendInfo.LastSendTime = TimeUtility.ServerBaseUtcNow;
                    ClientDataManager.Instance.LifeSendInfo.SendCount = 0;
                    ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos = new List<BPProtocol.LifeSendFriendInfo>();
                }
                else
                {
                    ClientDataManager.Instance.UpdateLifeSendInfo();
                }

                // 만약 서버에서 클리어한 스테이지 수가 실제 스테이지 수보다 많다면 실제 스테이지 수로 맞춘다
                if (ClientDataManager.Instance.LastClearedStage > StageManager.Instance.TotalStages)
                {
                    ClientDataManager.Instance.LastClearedStage = StageManager.Instance.TotalStages;
                    ClientDataManager.Instance.MaxPlayAbleStage = StageManager.Instance.TotalStages;
                    ClientDataManager.Instance.CurrentPlayingStage = StageManager.Instance.TotalStages;
                }

                // 라이프 정보 저장
                ClientDataManager.Instance.LifeInfo = loginResultMessage.LifeInfo;

                if (TMonoSingleton<SPASSNSManager>.Instance.IsLogin)
                {
                    ClientDataManager.Instance.FriendsCacheInfo = loginResultMessage.FriendsCacheInfo;
                }

                // 스타 점수 저장
                ClientDataManager.Instance.StarScore = loginResultMessage.StarScore;

                // 아이템 정보 저장
                if (loginResultMessage.ItemInfos != null)
                {
                    ClientDataManager.Instance.ItemInfos = loginResultMessage.ItemInfos;
                }
                else
                {
                    ClientDataManager.Instance.ItemInfos = new List<BPProtocol.ItemInfo>();
                }

                // UID 정보 저장
                ClientDataManager.Instance.UserUID = loginResultMessage.UID;
                Fabric.Crashlytics.Crashlytics.SetUserIdentifier(ClientDataManager.Instance.UserUID);

                TMonoSingleton<UserManager>.Instance.SaveUserUID(ClientDataManager.Instance.UserUID);

                // 일일 보상 지급 받은 시간 저장
                ClientDataManager.Instance.LastDailyRewardClaimTime = loginResultMessage.LastDailyRewardClaimTime;

                // 보유재화 저장
                ClientDataManager.Instance.Cash = loginResultMessage.Cash;
                ClientDataManager.Instance.Gold = loginResultMessage.Gold;

                // IAPCountInfos 저장
                ClientDataManager.Instance.IAPCountInfos = loginResultMessage.IAPCountInfo;

                // null check
                if (ClientDataManager.Instance.IAPCountInfos == null)
                {
                    ClientDataManager.Instance.IAPCountInfos = new List<BPProtocol.IAPCountInfo>();
                }

                /* 캐릭터 정보 저장 */
                if (loginResultMessage.CharacterInfos != null)
                {
                    foreach (BPProtocol.CharacterInfo info in loginResultMessage.CharacterInfos)
                    {
                        ClientDataManager.Instance.AddNewCharacter(info.DataID, info.UID);
                    }
                }

                // 서버에 저장되어 있는 현재 캐릭터
                ClientDataManager.Instance.SetCurrentCharacter(loginResultMessage.CurrentCharacter);

                if (loginResultMessage.CharacterCollectionInfo != null)
                {
                    // 도감 정보 클라이언트 메모리에 저장
                    ClientDataManager.Instance.StoreCollection(loginResultMessage.CharacterCollectionInfo.CharacterList, loginResultMessage.CharacterCollectionInfo.CompletedCollectionList);
                }

                // 닉네임
                ClientDataManager.Instance.Nickname = loginResultMessage.Nickname;
                // 닉네임 변경 회수 초기화
                ClientDataManager.Instance.NicknameChangeCount = loginResultMessage.NicknameChnageCount;
                // 프로필 이미지 url 주소
                ClientDataManager.Instance.ProfileImageUrl = loginResultMessage.ProfileImage == null ? string.Empty : loginResultMessage.ProfileImage;
                // 프로필 비공개/공개 설정
                ClientDataManager.Instance.ProfilePrivate = loginResultMessage.ProfilePrivate;


                // daily reward time
                ClientDataManager.Instance.DailyRewardExpireTime = loginResultMessage.DailyRewardExpireTime;
                ClientDataManager.Instance.DailyRewardInfo = loginResultMessage.DailyRewardList;

                // 일일 미션 정보 받기
                ClientDataManager.Instance.MissionExpireTime = loginResultMessage.MissionExpireTime;

                if (loginResultMessage.MissionList != null)
                {
                    foreach (var info in loginResultMessage.MissionList)
                    {
                        TMonoSingleton<MissionManager>.Instance.CreateMission(info.MissionID, info.Count, info.IsClear);
                    }
                }

                // 업적 리스트
                if (loginResultMessage.AchievementList != null)
                {
                    foreach (var info in loginResultMessage.AchievementList)
                    {
                        TMonoSingleton<AchievementManager>.Instance.CreateAchievement(info.AchievementID, info.Count, info.IsClear);
                    }
                }

                // 친구 초대 정보들
                ClientDataManager.Instance.PlatformInviteList = loginResultMessage.PlatformInviteList != null ? loginResultMessage.PlatformInviteList : new List<BPProtocol.PlatformInviteInfo>();

                // 전체 친구초대 보상 최초 수령 여부
                ClientDataManager.Instance.PlatformInviteRewardReceived = loginResultMessage.PlatformInviteRewardReceived;

                // 출석 체크 정보 받아서 클라이언트 데이터로 저장
                ClientDataManager.Instance.AttendanceList = loginResultMessage.AttendanceList;

                // null check after recieving from server
                if (ClientDataManager.Instance.AttendanceList == null)
                {
                    ClientDataManager.Instance.AttendanceList = new List<BPProtocol.AttendanceInfo>();
                }

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                loginSuccess();
            },
            (errorType) =>
            {
                RequestErrorProcess(errorType);

                if (errorType == BPProtocol.RequestErrorType.NotFoundId)
                {
                    if (TMonoSingleton<UserManager>.Instance.IsRecoverID())
                    {
                        loginFail(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.account.recover"));
                    }
                    else
                    {

                        var titleMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
                        var message = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.account");
                        var cs = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.cs.title");
                        var ok = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.account.reset");

                        (TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp).SetMassegePopUp(BPMessageType.kOkAndCancel, titleMessage, message, cs, ok, "No", true, () =>
                        {
                            SendCS();
                        }, () =>
                        {
                            if (Kakaogame.SDK.KGSession.isLoggedIn)
                            {
                                TMonoSingleton<SPASSNSManager>.Instance.LogOut(true, () =>
                                {
                                    SceneManager.Instance.ChangeScene(SceneType.kLogin, null, false);
                                });
                            }
                            else
                            {
                                ClientDataManager.Instance.DeleteClientData(true);
                                UserManager.Instance.ResetUserData();
                                SceneManager.Instance.ChangeScene(SceneType.kLogin, null, false);
                            }
                        }, null, MessageXButtonType.kOk, false);
                    }

                }
                else
                {
                    loginFail(msg.MessageType.ToString(), errorType.ToString());
                }
            }, 10f); // 10 second
    }
    
    public void SendCS(bool isNetworkError = false)
    {
        var authType = "카카오 접속오류";
        var playerId = string.Empty;

        if (TMonoSingleton<SPASSNSManager>.Instance != null)
        {
            if (TMonoSingleton<SPASSNSManager>.Instance.IsLogin)
            {
                authType = "카카오";
            }
            else
            {
                authType = "카카오 게스트";
            }

            playerId = TMonoSingleton<SPASSNSManager>.Instance.MyPlayerId;
        }

        var inputInfo = string.Format("{0}\n* 게임회원번호 : {1}", ClientDataManager.Instance.UserUID, playerId);

        var mail = "support@helpdesk.example";
        var title = !isNetworkError ? "[" + TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.cs.mailtitle.error") + "]" : "[Network Unstable]";
        var temp = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.cs.mailmessage");
        var message = string.Format(temp, authType, inputInfo, ApplicationMain.ClientVersion, SystemInfo.operatingSystem, SystemInfo.deviceModel, SystemInfo.deviceUniqueIdentifier);

        Application.OpenURL(string.Format("mailto:{0}?subject={1}&body={2}", mail, escapeURL(title), escapeURL(message)));
    }

    private string escapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void SetKakaoLogin(string playerID, string accessToken)
    {
        var kakaoInfo = new BPProtocol.KakaoInfo();
        kakaoInfo.PlayerID = playerID;
        kakaoInfo.AccessToken = accessToken;

        ClientDataManager.Instance.PlatformInfo.PlatformType = BPProtocol.PlatformType.KakaoWithEncrypt;
        ClientDataManager.Instance.PlatformInfo.Payload = kakaoInfo.Encode();
    }

    /// <summary>
    /// 해당 System.Action을 등록해서 worldplatform 가입 결과를 받을 수 있음
    /// </summary>
    /// <param name="joinSuccess"></param>
    /// <param name="joinFail"></param>
    /// <param name="isOverwirte">정가입자인 경우에 제거</param>
    public void JoinPlatform(bool isOverwirte, System.Action joinSuccess, System.Action<string, string> joinFail, List<string> friendsList = null, bool isLogin = false)
    {
        BPProtocol.PlatformJoinRequestMessage joinPlatformMessage = new BPProtocol.PlatformJoinRequestMessage();
        joinPlatformMessage.PlatformInfo = ClientDataManager.Instance.PlatformInfo;
        joinPlatformMessage.IsOverwrite = isOverwirte;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.PlatformJoinRequestMessage>(joinPlatformMessage, () =>
        {
            TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

            if (friendsList != null && friendsList.Count != 0)
            {
                GetPlatformFriendsInfo(friendsList,
                    () => { joinSuccess(); });
            }
            else
            {
                if (!isGetFriendData)
                {
                    isGetFriendData = true;
                    TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);
                    GetPlatformFriendsInfo(friendsList,
                    () => {
                        TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                        joinSuccess(); 
                    });
                }
                else
                {
                    joinSuccess();
                }
            }
        },
            (errorType) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                if (errorType == BPProtocol.RequestErrorType.NotFoundPlatformUserInDB)
                {
                    if (isFirstLogin && ClientDataManager.Instance.LastClearedStage == 0)
                    {
                        platformLoadAccount(() => { joinSuccess(); }, joinFail);
                    }
                    else
                    {
                        platformLoadAccount(() => { joinSuccess(); }, joinFail);
                    }
                }
                else if (errorType == BPProtocol.RequestErrorType.AlreadyRegistPlatformUser)
                {
                    joinSuccess();
                }
                else
                {
                    RequestErrorProcess(errorType);
                    joinFail(joinPlatformMessage.MessageType.ToString(), errorType.ToString());
                }
            }, 10f);
    }

    public void platformLoadAccount(System.Action successLoad, System.Action<string, string> failLoad)
    {
        BPProtocol.PlatformLoadAccountRequestMessage platformLoadAccountMessage = new BPProtocol.PlatformLoadAccountRequestMessage();
        platformLoadAccountMessage.PlatformInfo = ClientDataManager.Instance.PlatformInfo;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.PlatformLoadAccountRequestMessage, BPProtocol.PlatformLoadAccountResultMessage>(platformLoadAccountMessage,
            (platformLoadAccountResulttMessage) =>
            {

                TMonoSingleton<UserManager>.Instance.SaveUserInfo(platformLoadAccountResulttMessage.ID, platformLoadAccountResulttMessage.Password);

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                successLoad();

            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
                failLoad(platformLoadAccountMessage.MessageType.ToString(), errorType.ToString());
            }, 10f);
    }

    public void KakaoConnect()
    {
        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<SPASSNSManager>.Instance.KakaoConnect(
           ()=> {
            TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
            SceneManager.Instance.ChangeScene(SceneType.kLogin, null, false);
           },
           () => {
               TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
           });
    }


    public void KakaoJoinNework(bool isGuest, System.Action successFunction, System.Action<string, string> failFunction)
    {
        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);


        //이미 로그인되어있으면 로그아웃 시키고 다시 로그인
        if (TMonoSingleton<SPASSNSManager>.Instance.IsLogin)
        {
            TMonoSingleton<SPASSNSManager>.Instance.LogOut(true, () =>
            {
                KakaoJoinNework(isGuest, successFunction, failFunction);
            });

            return;
        }


        TMonoSingleton<SPASSNSManager>.Instance.Login(isGuest, () =>
        {
            //카카오 친구 목록
            List<string> players = new List<string>();
            foreach (var keyValue in TMonoSingleton<SPASSNSManager>.Instance.FriendsInfoDict)
            {
                if (TMonoSingleton<SPASSNSManager>.Instance.MyPlayerId.Equals(keyValue.Key) == false)
                {
                    players.Add(keyValue.Key);
                }
            }

            SetKakaoLogin(TMonoSingleton<SPASSNSManager>.Instance.MyPlayerId, TMonoSingleton<SPASSNSManager>.Instance.AccessToken);

            JoinPlatform(false, () =>
            {
                successFunction();
            }, failFunction, players, false);

        }, () =>
        {

            failFunction(string.Empty, string.Empty);
            TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
        });

    }



    public void TryJoinPlatform(System.Action successFunction, System.Action<string, string> failFunction)
    {
        // 카카오 친구 목록
        List<string> players = new List<string>();
        foreach (var keyValue in TMonoSingleton<SPASSNSManager>.Instance.FriendsInfoDict)
        {
            if (TMonoSingleton<SPASSNSManager>.Instance.MyPlayerId.Equals(keyValue.Key) == false)
            {
                players.Add(keyValue.Key);
            }
        }

        SetKakaoLogin(TMonoSingleton<SPASSNSManager>.Instance.MyPlayerId, TMonoSingleton<SPASSNSManager>.Instance.AccessToken);

        JoinPlatform(false, () =>
        {
            successFunction();
        }, failFunction, players, false);
    }

    public void GetPlatformFriendsInfo(List<string> friendsList, System.Action GetInfoSuccess)
    {
        List<string> updateList = ClientDataManager.Instance.GetUpdatableFriendList(friendsList);
        if (updateList == null || updateList.Count == 0)
        {

            GetInfoSuccess();
            TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
            return;
        }

        BPProtocol.PlatformFriendInfoRequestMessage msg = new BPProtocol.PlatformFriendInfoRequestMessage();
        msg.PlatformInfo = ClientDataManager.Instance.PlatformInfo;
        msg.FriendList = updateList;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.PlatformFriendInfoRequestMessage, BPProtocol.PlatformFriendInfoResultMessage>(msg,
                (platformFriendInfoResultMessage) =>
                {
                    TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                    ClientDataManager.Instance.SetFreindsInfo(platformFriendInfoResultMessage.FriendInfos);

                    GetInfoSuccess();

                }, (errorType) =>
                {
                    RequestErrorProcess(errorType);

                    GetInfoSuccess();

                }, 10f);  // 10 second
    }

    public void SendStageEnter(int stageNum, BPProtocol.PlayType playType = BPProtocol.PlayType.NORMAL,
        List<BPProtocol.ItemInfo> itemList = null,
        System.Action stageEnterSuccess = null, System.Action<string, string> stageEnterFail = null)
    {
        if (IsDeveleopment)
        {
            stageEnterSuccess();
            return;
        }

        if (m_isSendingStageEnter)
        {
            return;
        }

        m_isSendingStageEnter = true;

        BPProtocol.StageEnterRequestMessage stageEnterRequestMessage = new BPProtocol.StageEnterRequestMessage();
        stageEnterRequestMessage.Stage = stageNum;
        stageEnterRequestMessage.PlayType = playType;
        stageEnterRequestMessage.ItemUse = itemList;

        if (playType == BPProtocol.PlayType.WEEKLY_RANK)
        {
            stageEnterRequestMessage.EventID = TMonoSingleton<LogicDataManager>.Instance.RankingMapDataStorage.GetSeasonID(TimeUtility.ServerBaseUtcNow);
        }
        else if (playType == BPProtocol.PlayType.Event)
        {
            stageEnterRequestMessage.EventID = TMonoSingleton<EventStageManager>.Instance.CurrentEventMapData.eventID;
        }

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.StageEnterRequestMessage, BPProtocol.StageEnterResultMessage>(stageEnterRequestMessage,
            (stageEnterResultMessage) =>
            {

                // (나중에 임 모르는 버그를 대비해서 itemInfo 수 만큼만 
                if (itemList != null)
                {
                    for (int i = 0; i < itemList.Count; ++i)
                    {
                        ClientDataManager.Instance.UseUserItem((IngameItemType)itemList[i].ItemID);
                    }
                }

                // 전송후 초기급
                ClientDataManager.Instance.ClearUsedItemInfo();

                // 스토리 스테이지 성공인 경우에 한해서만 처리
                if (stageEnterRequestMessage.PlayType == BPProtocol.PlayType.NORMAL && StageMapManager.Instance != null)
                {
                    StageMapManager.Instance.UpdateCurrentBonusStageStarRate(stageNum, true);
                }

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                stageEnterSuccess();

                m_isSendingStageEnter = false;

            }, (errorType) =>
            {
                m_isSendingStageEnter = false;
                RequestErrorProcess(errorType);

                if (stageEnterFail != null) stageEnterFail(stageEnterRequestMessage.MessageType.ToString(), errorType.ToString());
            }, 10f);  // 10 second
    }

    public void SendStageClear(int stageNum, int Score, int inMove, int remainMove, int skillUseCount, bool isClear, List<BPProtocol.ItemInfo> usedItemList, BPProtocol.PlayType playType = BPProtocol.PlayType.NORMAL,
        System.Action stageClearRequestSuccess = null, System.Action<string, string> stageClearRequestFail = null)
    {
        if (IsDeveleopment)
        {
            stageClearRequestSuccess();
            return;
        }

        BPProtocol.StageClearRequestMessage stageClearRequestMessage = new BPProtocol.StageClearRequestMessage();
        stageClearRequestMessage.Stage = stageNum;
        stageClearRequestMessage.PlayType = playType;
        stageClearRequestMessage.Score = Score;
        stageClearRequestMessage.IsSuccess = isClear;
        stageClearRequestMessage.ItemUse = usedItemList;
        stageClearRequestMessage.PlayLog = TMonoSingleton<MissionManager>.Instance.ReportProgressToServer(inMove, remainMove, skillUseCount);

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        if (playType == BPProtocol.PlayType.Event)
        {
            stageClearRequestMessage.EventID = TMonoSingleton<EventStageManager>.Instance.CurrentEventMapData.eventID;
        }
        else if (playType == BPProtocol.PlayType.WEEKLY_RANK)
        {
            stageClearRequestMessage.EventID = TMonoSingleton<LogicDataManager>.Instance.RankingMapDataStorage.GetSeasonID(TimeUtility.ServerBaseUtcNow);
        }

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.StageClearRequestMessage, BPProtocol.StageClearResultMessage>(stageClearRequestMessage,
            (stageClearResultMessage) =>
            {
                ClientDataManager.Instance.ClearUsedItemInfo();

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                TMonoSingleton<UserManager>.Instance.ClearItemUseInfo();

                if (isClear)
                {
                    if (playType == BPProtocol.PlayType.Bonus)
                    {
                        // for reward save
                        var rewardInfos = stageClearResultMessage.RewardInfos;
                        var stageInfo = ClientDataManager.Instance.StageClearInfos.Find((x) => { return x.PlayType == playType && x.Stage == stageNum; });

                        stageInfo.ReceivedRewardTier = stageClearResultMessage.ReceivedRewardTier;

                        if (rewardInfos != null)
                        {
                            foreach (var reward in rewardInfos)
                            {
                                ClientDataManager.Instance.GiveReward(reward.RewardResult);
                            }
                        }
                    }
                    else if (playType == BPProtocol.PlayType.Event)
                    {
                        var rewardInfos = stageClearResultMessage.RewardInfos;
                        if (rewardInfos != null)
                        {
                            foreach (var reward in rewardInfos)
                            {
                                ClientDataManager.Instance.GiveReward(reward.RewardResult);
                            }

                            TMonoSingleton<EventStageManager>.Instance.SetStageClearReward(rewardInfos);
                        }
                    }

                    if (playType == BPProtocol.PlayType.NORMAL)
                    {
                        if (stageClearRequestMessage.Stage == 1)
                        {
                            var rewardInfos = stageClearResultMessage.RewardInfos;
                            if (rewardInfos != null)
                            {
                                foreach (var reward in rewardInfos)
                                {
                                    ClientDataManager.Instance.GiveReward(reward.RewardResult);
                                }
                            }
                        }

                        if (StageMapManager.Instance != null)
                        {
                            StageMapManager.Instance.UpdateCurrentBonusStageStarRate(stageNum, false);
                        }

                    }
                }

                stageClearRequestSuccess();

            }, (errorType) =>
            {
                RequestErrorProcess(errorType);

                if (stageClearRequestFail != null) stageClearRequestFail(stageClearRequestMessage.MessageType.ToString(), errorType.ToString());
            }, 10f);  // 10 second
    }

    /// <summary>
    /// 전체 스코어 랭킹 요청
    /// </summary>
    public void GetGlobalStageRanking(int stageNum, System.Action<List<BPProtocol.ScoreInfo>, long> rankingRequestMessageSuccess,
        System.Action<string, string> rankingRequestMessageFail = null)
    {
        BPProtocol.RankingGlobalRequestMessage rankingGlobalRequestMessage = new BPProtocol.RankingGlobalRequestMessage();
        rankingGlobalRequestMessage.Stage = stageNum;

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.RankingGlobalRequestMessage, BPProtocol.RankingGlobalResultMessage>(rankingGlobalRequestMessage,
            (rankingGlobalResultMessage) =>
            {
                rankingRequestMessageSuccess(rankingGlobalResultMessage.ScoreInfos, rankingGlobalResultMessage.userRanking);

            }, (errorType) =>
            {
                RequestErrorProcess(errorType);

                if (rankingRequestMessageFail != null)
                {
                    rankingRequestMessageFail(rankingGlobalRequestMessage.MessageType.ToString(), errorType.ToString());
                }
            }, 10f);  // 10 second
    }

    public void GetFriendsStageRanking(int stageNum, System.Action<int, List<BPProtocol.ScoreInfo>> rankingRequestMessageSuccess,
        System.Action<string, string> rankingRequestMessageFail = null)
    {
        var friendsList = ClientDataManager.Instance.GetFriendsInfoList();

        if (friendsList != null)
        {
            if (friendsList.Count == 0)
            {
                rankingRequestMessageSuccess(stageNum, new List<BPProtocol.ScoreInfo>());

                return;
            }

            List<string> uidS = new List<string>();
            BPProtocol.RankingFriendsRequestMessage rankingFriedsRequestMessage = new BPProtocol.RankingFriendsRequestMessage();
            rankingFriedsRequestMessage.Stage = stageNum;

            for (var i = 0; i < friendsList.Count; ++i)
                uidS.Add(friendsList[i].UID);

            rankingFriedsRequestMessage.FriendList = uidS;

            TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.RankingFriendsRequestMessage, BPProtocol.RankingFriendsResultMessage>(rankingFriedsRequestMessage, (rankingFriendsResultMessage) =>
              {
                  if (rankingFriendsResultMessage.ScoreInfos == null)
                  {
                      rankingFriendsResultMessage.ScoreInfos = new List<BPProtocol.ScoreInfo>();
                  }

                  rankingRequestMessageSuccess(stageNum, rankingFriendsResultMessage.ScoreInfos);

              }, (errorType) =>
              {
                  RequestErrorProcess(errorType);
              }, 10f);  // 10 second
        }
        else
        {
            rankingRequestMessageSuccess(stageNum, new List<BPProtocol.ScoreInfo>());
        }

    }

    public void TryGachaCharacter(ElneFen.Logic.GachaStockData gData, bool isCoupon, bool isDiscount = false)
    {
        BPProtocol.CharacterGachaBuyRequest gachaBuyRequestMessage = new BPProtocol.CharacterGachaBuyRequest();
        gachaBuyRequestMessage.GachaType = (BPProtocol.CharacterGachaType)gData.gachaType;
        gachaBuyRequestMessage.StockId = gData.stockId;
        gachaBuyRequestMessage.IsCoupon = isCoupon;
        gachaBuyRequestMessage.isDiscount = isDiscount;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.CharacterGachaBuyRequest, BPProtocol.CharacterGachaBuyResult>(gachaBuyRequestMessage,
            (characterGachaBuyResult) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                var isNew = !ClientDataManager.Instance.IsCharacterAlreadyGained(characterGachaBuyResult.result.DataID);
                if (isNew)
                {
                    ClientDataManager.Instance.AddNewGachaCharacterList(characterGachaBuyResult.result.DataID);	// 가챠로 받은 캐릭터를 추가
                }
                var character = ClientDataManager.Instance.AddNewCharacter(characterGachaBuyResult.result.DataID, characterGachaBuyResult.result.UID);
                if (isCoupon)
                {
                    ClientDataManager.Instance.UseUserItem((IngameItemType)gData.couponID);
                }
                else if (isDiscount)
                {
                    ClientDataManager.Instance.DecreaseCurrency((BPProtocol.CurrencyType)gData.priceType, gData.priceDiscountValue);
                }
                else
                {
                    ClientDataManager.Instance.DecreaseCurrency((BPProtocol.CurrencyType)gData.priceType, gData.priceValue);
                }
                var gachaPopup = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGachaPopup) as UIGachaPopup;
                var charGachaPopup = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCharacterGachaPopup) as UICharacterGachaPopup;
                if (gachaPopup != null && gachaPopup.gameObject.activeSelf)
                {
                    gachaPopup.GachaSuccessResult(gData, character, isNew);
                }
                else if (charGachaPopup != null && charGachaPopup.gameObject.activeSelf)
                {
                    charGachaPopup.GachaSuccessResult(gData, character, isNew);
                }
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
                TMonoSingleton<UIManager>.Instance.OpenErrorMessage("Error", errorType.ToString(), string.Empty, null);
            }, 10f);  // 10 second
    }

    public void Combine(List<ElneFen.Logic.CharacterData> combineCharacterList, ElneFen.Logic.GachaStockData gData)
    {
        // find proper combine table by grade
        ElneFen.Logic.CharacterCombineData combineData;
        if (!TMonoSingleton<LogicDataManager>.Instance.CharacterCombineDataStorage.CharacterCombineDataDict.TryGetValue(combineCharacterList[0].grade, out combineData))
            return;
        // find stock data from pool by combin table
        ElneFen.Logic.GachaStockData stockData =
            TMonoSingleton<LogicDataManager>.Instance.GachaStockDataStorage.GetGachaDataFromPool(combineData.gachaType, TimeUtility.ServerBaseUtcNow);

        // select character data by grade
        List<string> selectedCharacterUID;

        if (!ClientDataManager.Instance.GetSelectedCharacterUID(combineCharacterList, out selectedCharacterUID))
            return;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        // send request
        BPProtocol.CharacterCombineRequest combineRequest = new BPProtocol.CharacterCombineRequest();
        combineRequest.CombineType = (BPProtocol.CharacterCombineType)combineData.combineID;
        combineRequest.StockId = stockData.stockId;
        combineRequest.MaterialCharacters = selectedCharacterUID;

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.CharacterCombineRequest, BPProtocol.CharacterCombineResult>(combineRequest,
            (characterCombineResult) =>
            {

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                ClientDataManager.Instance.AddNewCharacter(characterCombineResult.result.DataID, characterCombineResult.result.UID);
                ClientDataManager.Instance.DecreaseCurrency((BPProtocol.CurrencyType)gData.priceType, gData.priceValue);
                (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCurrency) as UICurrency).UpdateCurrency(true);
                (TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCharacterCombine) as UICharacterCombine).CombineResult(selectedCharacterUID, characterCombineResult.result.DataID);
                TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.UICharacterCombineResult, false);
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
                TMonoSingleton<UIManager>.Instance.OpenErrorMessage("Error", errorType.ToString(), string.Empty, null);
            }, 10f);  // 10 second
    }

    public Character ChangeCharacter(int prevID, int id)
    {
        Character character = ClientDataManager.Instance.FindCharacter(id);

        BPProtocol.CharacterChangeRequest msgChange = new BPProtocol.CharacterChangeRequest();
        msgChange.UID = character.m_uid;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.CharacterChangeRequest>(msgChange,
            () =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                ClientDataManager.Instance.SetCurrentCharacter(character);

                TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.UICharacterSelected, false);

                // 저장 오류가 있을 시 예외처리.
                UICharacterSelect ui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCharacterSelect) as UICharacterSelect;
                if (ui != null)
                {
                    ui.UpdateCurrentCharacter();
                }
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second

        return character;
    }

    /// <summary>
    /// request reset timer to server
    /// </summary>
    public void RefreshDailyReward(System.Action<BPProtocol.DailyRewardRefreshResult> DailyRewardRefreshSuccess,
                                    System.Action<string, string> DailyRewardRefreshFail)
    {
        BPProtocol.DailyRewardRefreshRequest msg = new BPProtocol.DailyRewardRefreshRequest();

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.DailyRewardRefreshRequest, BPProtocol.DailyRewardRefreshResult>(msg,
            (dailyRewardRefreshResult) =>
            {
                DailyRewardRefreshSuccess(dailyRewardRefreshResult);

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);

                DailyRewardRefreshFail(msg.MessageType.ToString(), errorType.ToString());
            }, 10f);  // 10 second
    }

    public void GetDailyReward(System.Action<BPProtocol.RewardInfo, BPProtocol.RewardResultInfo> DailyRewardRequestMessageSuccess,
                                    System.Action<string, string> DailyRewardRequestMessageFail = null)
    {
        bool isFreeSpin = ClientDataManager.Instance.IsDailyRewardFree();

        BPProtocol.DailyRewardClaimRequest dailyRewardClaimRequest = new BPProtocol.DailyRewardClaimRequest();
        dailyRewardClaimRequest.isCash = isFreeSpin ? false : true;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.DailyRewardClaimRequest, BPProtocol.DailyRewardClaimResult>(dailyRewardClaimRequest,
        (dailyRewardClaimResult) =>
        {
            TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
            ClientDataManager.Instance.LastDailyRewardClaimTime = TimeUtility.ServerBaseUtcNow;

            if (!isFreeSpin)
                ClientDataManager.Instance.DecreaseCurrency(
                    (BPProtocol.CurrencyType)TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.DailyRewardRefreshPriceType,
                    TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.DailyRewardRefreshPrice);

            DailyRewardRequestMessageSuccess(dailyRewardClaimResult.ResultRewardInfo, dailyRewardClaimResult.RewardResult);
        }, (errorType) =>
        {
            RequestErrorProcess(errorType);

            if (DailyRewardRequestMessageFail != null) DailyRewardRequestMessageFail(dailyRewardClaimRequest.MessageType.ToString(), errorType.ToString());
        }, 10f);  // 10 second
    }

    public void GetPostData(System.Action successAction)
    {
        BPProtocol.PostDataRequestMessage postDataRequestMessage = new BPProtocol.PostDataRequestMessage();

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.PostDataRequestMessage, BPProtocol.PostDataResultMessage>(postDataRequestMessage,
            (postDataResultMessage) =>
            {
                ClientDataManager.Instance.PostInfos = postDataResultMessage.PostList;

                var mainUI = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kMainState) as UIMainState;
                if (mainUI != null)
                {
                    mainUI.CreateMailItem(ClientDataManager.Instance.PostInfos);
                    successAction();
                }

            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
                successAction();
            }, 10f);  // 10 second
    }

    public void SendPostReceive(List<string> postList, System.Action<BPProtocol.RewardResultInfo> PostReceiveSuccess,
                                    System.Action<string, string> PostReceiveRequestMessageFail = null)
    {
        if (postList.Count == 0)
        {
            return;
        }

        BPProtocol.PostReceiveRequestMessage postReceiveRequestMessage = new BPProtocol.PostReceiveRequestMessage();
        postReceiveRequestMessage.PostList = postList;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.PostReceiveRequestMessage, BPProtocol.PostReceiveResultMessage>(postReceiveRequestMessage,
            (postReceiveResultMessage) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                PostReceiveSuccess(postReceiveResultMessage.RewardResult);

            }, (errorType) =>
            {
                RequestErrorProcess(errorType);

            }, 10f);  // 10 second
    }

    /// <summary>
    /// 라이프 보내기 실행 요청
    /// </summary>
    public void SendPlatformLife(List<string> friendList,
                                List<string> uuidList,
                                System.Action sendLifeSuccess)
    {
        BPProtocol.PlatformSendLifeRequestMessage msg = new BPProtocol.PlatformSendLifeRequestMessage();
        msg.FriendList = friendList;
        msg.PlatformUidList = uuidList;
        msg.PlatformInfo = ClientDataManager.Instance.PlatformInfo;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.PlatformSendLifeRequestMessage, BPProtocol.PlatformSendLifeResultMessage>(msg,
            (resultMessage) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                ClientDataManager.Instance.LifeSendInfo.LastSendTime = TimeUtility.ServerBaseUtcNow;

                if (ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos == null)
                {
                    ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos = new List<BPProtocol.LifeSendFriendInfo>();
                }

                for (int i = 0; i < friendList.Count; ++i)
                {
                    BPProtocol.LifeSendFriendInfo friend = ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos.Find((x) => { return x.UID == friendList[i]; });
                    if (friend == null)
                    {
                        BPProtocol.LifeSendFriendInfo info = new BPProtocol.LifeSendFriendInfo();
                        info.UID = friendList[i];
                        info.SendCount = 1;

                        ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos.Add(info);
                    }
                }

                sendLifeSuccess();
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second
    }

    public void TryStoreStockBuy(int stockId, System.Action storeStockBuySuccess, System.Action<string, string> storeStockBuyFail = null)
    {
        BPProtocol.StoreStockBuyRequestMessage storeStockBuyRequestMessage = new BPProtocol.StoreStockBuyRequestMessage();
        storeStockBuyRequestMessage.StockId = stockId;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.StoreStockBuyRequestMessage, BPProtocol.StoreStockBuyResultMessage>(storeStockBuyRequestMessage,
            (storeStockBuyResultMessage) =>
            {
                ClientDataManager.Instance.GiveReward(storeStockBuyResultMessage.RewardResult);

                storeStockBuySuccess();

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
                if (storeStockBuyFail != null) storeStockBuyFail(storeStockBuyRequestMessage.MessageType.ToString(), errorType.ToString());
            }, 10f);  // 10 second
    }

    public void RequestErrorProcess(BPProtocol.RequestErrorType errorType)
    {
        TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
    }

    public void SendStageContinue(BPProtocol.PlayType playType, int stageNum, System.Action onSuccess)
    {
        BPProtocol.StageContinueRequestMessage stageContinueRequestMessage = new BPProtocol.StageContinueRequestMessage();
        stageContinueRequestMessage.PlayType = playType;
        stageContinueRequestMessage.Stage = stageNum;

        if (playType == BPProtocol.PlayType.Event)
        {
            stageContinueRequestMessage.EventID = TMonoSingleton<EventStageManager>.Instance.CurrentEventMapData.eventID;
        }
        else if (playType == BPProtocol.PlayType.WEEKLY_RANK)
        {
            stageContinueRequestMessage.EventID = TMonoSingleton<LogicDataManager>.Instance.RankingMapDataStorage.GetSeasonID(TimeUtility.ServerBaseUtcNow);
        }

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.StageContinueRequestMessage>(stageContinueRequestMessage,
            onSuccess,
            (errorType) =>
            {
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second
    }

    public void BuyDecorationItem(ElneFen.Logic.DecorationData dData, bool isUnlocked, System.Action buyDecoSueccess, System.Action<string, string> buyDecoFail)
    {
        BPProtocol.DecoBuyRequest decoBuyReqeust = new BPProtocol.DecoBuyRequest();
        decoBuyReqeust.DecoID = dData.DecoID;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.DecoBuyRequest, BPProtocol.DecoBuyResult>(decoBuyReqeust,
            (decoBuyResult) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                ClientDataManager.Instance.DecreaseCurrency((BPProtocol.CurrencyType)(isUnlocked ? dData.CurrencyTypeUnlock : dData.CurrencyTypeOriginal), isUnlocked ? dData.CurrencyValueUnlock : dData.CurrencyValueOriginal);
                BPProtocol.DecoInfo buyinfo = new BPProtocol.DecoInfo();
                buyinfo.DecoID = dData.DecoID;
                buyinfo.Index = -1;
                ClientDataManager.Instance.AddDecoInfo(buyinfo);

                buyDecoSueccess();
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);

                buyDecoFail(decoBuyReqeust.MessageType.ToString(), errorType.ToString());
            }, 10f);  // 10 second
    }

    public void EquipDecorationItem(List<BPProtocol.DecoInfo> dList)
    {
        BPProtocol.DecoEquipRequest decoEquipRequest = new BPProtocol.DecoEquipRequest();
        decoEquipRequest.decoList = dList;

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.DecoEquipRequest, BPProtocol.DecoEquipResult>(decoEquipRequest,
            (decoEquipResult) =>
            {
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second
    }

    private bool m_waitForServer = false;
    public void TryGetMissionReward(int missionID)
    {
        if (m_waitForServer)
        {
            return;
        }

        BPProtocol.MissionRewardRequest missionRewardRequestMessage = new BPProtocol.MissionRewardRequest();
        missionRewardRequestMessage.MissionID = missionID;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);
        m_waitForServer = true;

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.MissionRewardRequest, BPProtocol.MissionRewardResult>(missionRewardRequestMessage,
            (missionRewardResult) =>
            {
                var mainUI = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kMainState) as UIMainState;
                if (mainUI != null)
                {
                    TMonoSingleton<MissionManager>.Instance.ClearMission(missionID);
                    mainUI.UpdateMissionItems();
                }

                ClientDataManager.Instance.GiveReward(missionRewardResult.RewardResult);

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                m_waitForServer = false;
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
                m_waitForServer = false;
            }, 10f);  // 10 second
    }

    public void TryGetNewDailyMission(System.Action onSuccess)
    {
        BPProtocol.MissionInfoRequest missionInfoRequest = new BPProtocol.MissionInfoRequest();
        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);
        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.MissionInfoRequest, BPProtocol.MissionInfoResult>(missionInfoRequest,
            (missionInfoResult) =>
            {
                TMonoSingleton<MissionManager>.Instance.ResetAll();

                foreach (var info in missionInfoResult.MissionInfoList)
                {
                    TMonoSingleton<MissionManager>.Instance.CreateMission(info.MissionID, info.Count, info.IsClear);
                }

                ClientDataManager.Instance.MissionExpireTime = missionInfoResult.MissionExpireTime;

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                onSuccess();
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second
    }

    public void TryGetAchievementReward(int achievementID)
    {
        if (m_waitForServer)
        {
            return;
        }

        BPProtocol.AchievementRewardRequest achievementRewardRequestMessage = new BPProtocol.AchievementRewardRequest();
        achievementRewardRequestMessage.AchievementID = achievementID;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);
        m_waitForServer = true;

        TMonoSingleton<NetworkManager>.Instance.RequestMessageAsync<BPProtocol.AchievementRewardRequest, BPProtocol.AchievementRewardResult>(achievementRewardRequestMessage,
            (achievementRewardResult) =>
            {
                var mainUI = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kMainState) as UIMainState;
                if (mainUI != null)
                {
                    TMonoSingleton<AchievementManager>.Instance.ClearAchievement(achievementID);
                    if (achievementRewardResult.NextAchievement != null)
                    {
                        TMonoSingleton<AchievementManager>.Instance.CreateAchievement(achievementRewardResult.NextAchievement.AchievementID, achievementRewardResult.NextAchievement.Count, achievementRewardResult.NextAchievement.IsClear);
                    }

                    TMonoSingleton<AchievementManager>.Instance.AchievementItemDataList.Sort(
                        (a, b) =>
                        {
                            return a.AchievementData.ID.CompareTo(b.AchievementData.ID);
                        });

                    mainUI.UpdateAchievementItems();
                }

                ClientDataManager.Instance.GiveReward(achievementRewardResult.RewardResult);

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                m_waitForServer = false;
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
                m_waitForServer = false;
            }, 10f);  // 10 second

    }

    public void SendShareMessage(int stageNum, List<string> uuidList, BPProtocol.PlatformMessageType pType, System.Action successShareAction)
    {
        BPProtocol.ShareRewardRequest shareRewardRequest = new BPProtocol.ShareRewardRequest();

        shareRewardRequest.PlatformMessageType = pType;
        shareRewardRequest.PlatformUidList = uuidList;
        shareRewardRequest.Stage = stageNum;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.ShareRewardRequest, BPProtocol.ShareRewardResult>(shareRewardRequest,
            (shareRewardResult) =>
            {
                ClientDataManager.Instance.GiveReward(shareRewardResult.RewardResult);

                // added share las-time & increased share count
                ClientDataManager.Instance.ShareLastCheck = TimeUtility.ServerBaseUtcNow;
                ClientDataManager.Instance.ShareCount++;

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                if (uuidList != null)
                {
                    foreach (var uid in uuidList)
                    {
                        ClientDataManager.Instance.AddPlatformSendMessageInfo(uid, pType);
                    }
                }

                successShareAction();
            }, (errorType) =>
            {
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second
    }

    public void SendSignOutMessage()
    {
        BPProtocol.PlatformSignOutRequestMessage signOutRequestMessage = new BPProtocol.PlatformSignOutRequestMessage();
        signOutRequestMessage.PlatformInfo = ClientDataManager.Instance.PlatformInfo;

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.PlatformSignOutRequestMessage>(signOutRequestMessage,
            () =>
            {
                // 정상적으로 로그아웃 처리 한후에 진행한다 -> 이후에 카카오를 통한 로그인으로 동작하게 처리
                TMonoSingleton<SPASSNSManager>.Instance.LogOut(true, () =>
                {
                    SceneManager.Instance.ChangeScene(SceneType.kLogin, null, false);
                });
            },
            (errorType) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second
    }

    public void SendInviteFriendReward(List<string> inviteList, System.Action suceesAction, System.Action<string> failActtion)
    {
        BPProtocol.PlatformInviteRequestMessage platformInviteRequestMessage = new BPProtocol.PlatformInviteRequestMessage();

        platformInviteRequestMessage.InviteList = inviteList;
        platformInviteRequestMessage.PlatformInfo = ClientDataManager.Instance.PlatformInfo;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);
        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.PlatformInviteRequestMessage, BPProtocol.PlatformInviteResultMessage>(platformInviteRequestMessage,
            (platformInviteResultMessage) =>
            {
                ClientDataManager.Instance.GiveReward(platformInviteResultMessage.RewardResult);
                for (var i = 0; i < inviteList.Count; ++i)
                {
                    ClientDataManager.Instance.AddInviteFriendFriend(inviteList[i]);
                }

                if (platformInviteResultMessage.PostRewardList != null && platformInviteResultMessage.PostRewardList.Count != 0)
                {
                    var mainUI = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kMainState) as UIMainState;
                    if (mainUI != null)
                    {
                        mainUI.CreateMailItem(platformInviteResultMessage.PostRewardList);
                    }
                }

                TMonoSingleton<SPASSNSManager>.Instance.RemainingInviteCount -= inviteList.Count;

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                suceesAction();
            },
            (errorType) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                RequestErrorProcess(errorType);
            }, 10f);// 10 second
    }

    public void RequestTransferAccount(string id, string pwd, System.Action successAction, System.Action<BPProtocol.RequestErrorType> failAction)
    {
        var info = new BPProtocol.AuthenticationUserInfo();
        info.ID = id;
        info.Password = pwd;
        var param = new BPProtocol.PlatformChangeRequestMessage();
        param.BaseAuthInfo = info;
        param.PlatformInfo = ClientDataManager.Instance.PlatformInfo;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.PlatformChangeRequestMessage, BPProtocol.PlatformChangeResultMessage>(param,
            (platformChangeResultMessage) =>
            {
                var titleMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.account.transfer");
                var OkMessage = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.account.transfer.success");
                var OkTitle = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                (TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp).SetMassegePopUp(BPMessageType.kOk, titleMessage, OkMessage, OkTitle, "Cancel", "No", true, () =>
                 {
                     successAction();
                 }, null, null, MessageXButtonType.kOk, true);
            },
            (errorType) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                failAction(errorType);

            }, 10f);  // 10 second
    }

    public void SendAttendanceGetRewardMessage(BPProtocol.AttendanceInfo attendanceInfo, System.Action actionSuccess, System.Action actionFail)
    {
        // anyway, send reward successs message
        BPProtocol.AttendanceRewardRequest attendanceReqeust = new BPProtocol.AttendanceRewardRequest();
        attendanceReqeust.AttendanceID = attendanceInfo.AttendanceID;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.AttendanceRewardRequest, BPProtocol.AttendanceRewardResult>(attendanceReqeust,
            (attendanceRewardResult) =>
            {
                // update attendance item
                if (attendanceInfo.Day == 7)
                {
                    attendanceInfo.Day = 1;
                }
                else
                {
                    attendanceInfo.Day++;
                }

                attendanceInfo.RewardLastcheck = TimeUtility.ServerBaseUtcNow;

                // give reward to player
                TMonoSingleton<ClientDataManager>.Instance.GiveReward(attendanceRewardResult.RewardResult);

                if (attendanceRewardResult.RewardResult.CharacterInfos != null && attendanceRewardResult.RewardResult.CharacterInfos.Count > 0)
                {
                    UIEventRewardPopup ui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kEventRewardPopup) as UIEventRewardPopup;
                    ui.SetInfoRewardCharacter(attendanceRewardResult.RewardResult.CharacterInfos[0].DataID);
                    ui.Open();
                }

                actionSuccess();

                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

            }, (errorType) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);

                actionFail();

                RequestErrorProcess(errorType);

            }, 10f);  // 10 second
    }

    public void SendUserSetProfile(string nickName, string profileUrl, bool isPrivate, System.Action actionSuccess)
    {
        if (string.IsNullOrEmpty(nickName))
        {
            return;
        }

        BPProtocol.UserSetProfileRequestMessage userSetProfileRequest = new BPProtocol.UserSetProfileRequestMessage();
        userSetProfileRequest.Nickname = nickName;
        userSetProfileRequest.ProfileImage = profileUrl;
        userSetProfileRequest.IsPrivate = isPrivate;

        TMonoSingleton<UIManager>.Instance.OnLoadingActive(true);

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.UserSetProfileRequestMessage>(userSetProfileRequest,
            () =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                ClientDataManager.Instance.Nickname = nickName;
                ClientDataManager.Instance.ProfileImageUrl = profileUrl;
                ClientDataManager.Instance.ProfilePrivate = isPrivate;
                ClientDataManager.Instance.NicknameChangeCount = 1;
                actionSuccess();
            },
            (errorType) =>
            {
                TMonoSingleton<UIManager>.Instance.OnLoadingActive(false);
                RequestErrorProcess(errorType);
            }, 10f);  // 10 second
    }

    public void GetRankingMapData(System.Action acttionSuccess)
    {
        BPProtocol.RankingMapRequestMessage requestRankingMapInfo = new BPProtocol.RankingMapRequestMessage();

        TMonoSingleton<NetworkManager>.Instance.RequestMessage<BPProtocol.RankingMapRequestMessage, BPProtocol.RankingMapResultMessage>(requestRankingMapInfo,
            (ranklingMapResultMessage) =>
            {
                TMonoSingleton<WeeklyRankManager>.Instance.SetRankingUserInfoList(ranklingMapResultMessage.RankingUserInfoList);

                acttionSuccess();
            },
            (errorType) =>
            {
                RequestErrorProcess(errorType);
            }, 10f);
    }
#endregion
}
