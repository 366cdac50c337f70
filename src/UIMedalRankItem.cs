/*
 * Draws one row of the medal ranking in a pooled scroll list and handles its heart and home
 * buttons. Setup treats a row whose FriendInfo is null as the local player's own row: it hides
 * every button and shows the player's own level and character. Otherwise the row shows the
 * friend's data and whether a heart can still be sent. OnClickSendHeart acts only when Setup found
 * a Kakao profile; after a confirmation popup it sends the Kakao message, then the heart request,
 * then swaps the buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BPProtocol;

using Kakaogame.SDK;

/// <summary>
/// Row data; FriendInfo stays null for the local player's row, and Setup uses that to tell the rows
/// apart.
/// </summary>
public class UIMedalRankData
{
    public FriendInfo FriendInfo;
    public string UserName;
    public int StarScore;
    public Texture UserTexture;

    public UIMedalRankData(string name, int starScore, Texture userTexture, FriendInfo fInfo = null)
    {
        UserName = name;
        StarScore = starScore;
        UserTexture = userTexture;
        FriendInfo = fInfo;
    }
}

public class UIMedalRankItem : PooledScrollRectElement<UIMedalRankData>
{
    [SerializeField]
    private TextMeshProUGUI m_textMedalCount;

    [SerializeField]
    private Text m_textUserName;

    [SerializeField]
    private TextMeshProUGUI m_textRank;

    [SerializeField]
    private TextMeshProUGUI m_textLevel;

    [SerializeField]
    private RawImage m_userImage;

    [SerializeField]
    private Image m_imageCharacter;

    [SerializeField]
    private Image m_imageRank;

    /// <summary>
    /// Backgrounds by rank: entries 0 to 2 belong to the first three places and entry 3 to every
    /// other place, so at least four sprites are needed.
    /// </summary>
    [SerializeField]
    private Sprite[] m_rankBackSprite;

    [SerializeField]
    private GameObject m_buttonSendHeartGo;

    [SerializeField]
    private GameObject m_buttonDisableHeartGo;

    [SerializeField]
    private GameObject m_buttonUserHomeGo;

    /// <summary>
    /// Friend shown in the current row, or null for the local player's row; both click handlers
    /// read it.
    /// </summary>
    private FriendInfo m_fInfo;

    /// <summary>
    /// The friend's Kakao profile; when it is null, the heart button does nothing beyond playing
    /// the click sound.
    /// </summary>
    private Kakaogame.SDK.KGKakaoProfile m_kakaoProfile;

    /// <summary>
    /// Scale passed to BPUtillity.SetImageNativeSize so that character images of different sizes
    /// appear alike.
    /// </summary>
    private float m_kCharacterScaleRate = 0.68f;

    //반복되는 재생성에 대해 같은 동작을 하도록 변경
    public override void Setup(int placement, List<UIMedalRankData> allData)
    {
        if( placement < 0 || placement >= allData.Count )
        {
            return;
        }

        m_fInfo = allData[placement].FriendInfo;
        
        // Ranks count from 1, and the number shows only from fourth place on. For example,
        // placement 0 shows the first background with no text, and placement 5 shows "6" on entry
        // 3.
        m_textRank.text = (placement + 1).ToString();
        m_textRank.gameObject.SetActive(placement >= 3);

        m_imageRank.sprite = (placement < 3) ? m_rankBackSprite[placement] : m_rankBackSprite[3];

        m_textMedalCount.text = allData[placement].StarScore.ToString();
        m_textUserName.text = string.Format("{0}", allData[placement].UserName);
        // A friend row shows LastClearStage; the player's own row shows the local
        // LastClearedStage.
        m_textLevel.text = string.Format("Lv.{0}", m_fInfo != null ? m_fInfo.LastClearStage : ClientDataManager.Instance.LastClearedStage);
        
        m_userImage.texture = allData[placement].UserTexture;

        if (m_fInfo == null)
        {
            m_buttonUserHomeGo.SetActive(false);
            m_buttonSendHeartGo.SetActive(false);
            m_buttonDisableHeartGo.SetActive(false);
            m_imageCharacter.sprite = SpriteManager.Instance.GetCharacterSprite(ClientDataManager.Instance.CurrentCharacter.m_id);
        }
        else
        {
            // The current character is the one among the friend's characters whose UID equals
            // CurrentCharacter.
            BPProtocol.CharacterInfo cInfo = m_fInfo.CharacterInfos.Find(x => { return x.UID == m_fInfo.CurrentCharacter; });
            this.m_kakaoProfile = SPASSNSManager.Instance.GetKakaoFriendProfile(m_fInfo.PlatformUID, false);
            
            //이미 보낸 하트인지 확인
            bool sendAble = null == ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos.Find(x => { return x.UID == m_fInfo.UID; }) ;

            m_buttonUserHomeGo.SetActive(true);

            // Exactly one heart button shows. The send button shows when LifeSendInfo holds no
            // entry with this friend's UID.
            m_buttonDisableHeartGo.SetActive(!sendAble);
            m_buttonSendHeartGo.SetActive(sendAble);

            // Without the friend's current character the row stops here with no character image.
            if (cInfo == null )
            {
                m_imageCharacter.sprite = null;
                return;
            }

            m_imageCharacter.sprite = SpriteManager.Instance.GetCharacterSprite(cInfo.DataID);
        }
        //캐릭터 이미지 사이즈 모두 통일
        BPUtillity.SetImageNativeSize(m_imageCharacter, m_kCharacterScaleRate);
    }
    
    public void OnClickSendHeart()
    {
        SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);

        // The heart request takes a list of friend UIDs and a list of Kakao UUIDs; each holds only
        // this friend.
        List<string> fUIDList = new List<string>();
        fUIDList.Add(this.m_fInfo.UID);
        
        // One message type drives both the daily count for that type and the platform template id
        // used for the Kakao message.
        PlatformMessageType pType = PlatformMessageType.kStageUnlock;
        //카카오 유저인 경우( 프로필을 받아옴 )
        if (m_kakaoProfile != null)
        {
            // The send list is refreshed before the checks so that they count the latest sends.
            ClientDataManager.Instance.RefreshPlatformSendMessageList();
            //이미 보냈는지 확인!
            //서버에서 매칭되지 않는 데이터가 오는 경우가 있어, 체크 후 통신 ( 실제 통신하는 시점에서 다시 한번 검사함 )
            if (ClientDataManager.Instance.CheckSendEnablePlatformSendMessage(m_kakaoProfile.uuid, pType)
            && ClientDataManager.Instance.GetCountPlatformSendMessage(pType) < LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData.KakaoDailyMessageLimit)
            {

                // The confirmation text puts the emoji-free nickname on the first line. The second
                // line, in its own color, says whether the message will be sent or kept, chosen by
                // isAllowedMessage.
                string message = string.Format("{0}\n<color=#ffd700ff>{1}</color>",
                    string.Format(LogicDataManager.Instance.StringBagStorage.GetString("common.kakao.message.heart.send.singular"), BPUtillity.ConvertNoEmojiString(m_kakaoProfile.nickname)),
                    m_kakaoProfile.isAllowedMessage ? LogicDataManager.Instance.StringBagStorage.GetString("common.kakao.message.send") : LogicDataManager.Instance.StringBagStorage.GetString("common.kakao.message.keep"));

                Dictionary<string, object> argDict = new Dictionary<string, object>();

                // sender_name carries the local player's name into the Kakao message template.
                argDict.Add("sender_name", SPASSNSManager.Instance.MyName);

                List<string> UUIDList = new List<string>();
                UUIDList.Add(m_kakaoProfile.uuid);

                ((UIMessagePopUp)UIManager.Instance.Open(UIType.kMessagePopUp)).SetMassegePopUp(BPMessageType.kOkAndCancel,
                                                                 LogicDataManager.Instance.StringBagStorage.GetString("common.stage.bonus.notice"),
                                                                 message,
                                                                 LogicDataManager.Instance.StringBagStorage.GetString("common.ui.ok"),
                                                                 LogicDataManager.Instance.StringBagStorage.GetString("character.ui.combine.cancel"),
                                                                 "No",
                                                                 true,
                                                                 delegate ()
                                                                 {
                                                                     // The steps run in order: first the Kakao message
                                                                     // through a coroutine on this component, then on its
                                                                     // success the heart request to the server, then the
                                                                     // button swap and toast. A failed Kakao send runs an
                                                                     // empty callback, so no heart is sent and the
                                                                     // buttons stay as they were. The coroutine belongs
                                                                     // to this component, so deactivating the component
                                                                     // stops the chain.
                                                                     StartCoroutine(SPASSNSManager.Instance.KakaoSendMessage(SPASSNSManager.Instance.PlatformIdDict[pType], m_kakaoProfile, argDict, delegate ()
                                                                     {
                                                                         //카카오 메시지 전송 완료 일때 서버통신 !, 하트 보냄
                                                                         BPNetworkManager.Instance.SendPlatformLife(fUIDList, UUIDList, delegate ()
                                                                         {
                                                                             // Once the server accepts, the row marks the heart
                                                                             // as sent without waiting for a new Setup.
                                                                             m_buttonSendHeartGo.SetActive(false);
                                                                             m_buttonDisableHeartGo.SetActive(true);

                                                                             if (m_kakaoProfile.isAllowedMessage)
                                                                             {
                                                                                UIManager.Instance.ShowToastMessage(string.Format(
                                                                                LogicDataManager.Instance.StringBagStorage.GetString("common.kakao.message.heart.send.success.singular",
                                                                                BPUtillity.ConvertNoEmojiString(m_kakaoProfile.nickname))
                                                                               ));
                                                                             }
                                                                             else
                                                                             {
                                                                                 UIManager.Instance.ShowToastMessage(string.Format("{0}\n{1}",
                                                                                     string.Format(LogicDataManager.Instance.StringBagStorage.GetString("common.kakao.message.heart.send.success.singular"), BPUtillity.ConvertNoEmojiString(m_kakaoProfile.nickname)),
                                                                                     string.Format(LogicDataManager.Instance.StringBagStorage.GetString("common.kakao.message.keep.result.singular"), BPUtillity.ConvertNoEmojiString(m_kakaoProfile.nickname))
                                                                                     ));
                                                                             }
                                                                         });

                                                                     }, delegate ()
                                                                     {

                                                                     }));
                                                                 },
                                                                 null, null, MessageXButtonType.kCancel,
                                                                 XbuttonHide: false

                                                                 );
            }
            else
            {
                // Shown both when this friend was already messaged for this type and when the
                // daily count has reached KakaoDailyMessageLimit, e.g. a limit of 20 with 20
                // already sent.
                UIManager.Instance.ShowToastMessage(LogicDataManager.Instance.StringBagStorage.GetString("common.kakao.message.error.max"));
            }
        }
    }

    public void OnClickUserHome()
    {
        // The player's own row has no friend, so a click there does nothing.
        if( m_fInfo != null )
        {
            SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);
            // The selected friend is stored before the scene changes.
            ClientDataManager.Instance.SetSelectedFriend(m_fInfo);
            SceneManager.Instance.ChangeScene(SceneType.kUserHome);
        }
    }
}
