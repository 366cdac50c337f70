/*
 * Shows one mailbox post in a pooled scroll list. Setup fills the title, description, sender
 * picture and reward from the PostInfo at the given index and resets the countdown cache. Update
 * then redraws the remaining time only when the shown fields change. OnClickItem either claims the
 * reward through the network manager or, once the post has expired, only removes it from the main
 * state list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BPProtocol;

/// <summary>
/// Wraps one PostInfo so it can serve as the data type of the pooled list.
/// </summary>
public class UIMailData
{
    public PostInfo PostInfo;

    public UIMailData(PostInfo postInfo)
    {
        PostInfo = postInfo;
    }
}

public class UIMailItem : PooledScrollRectElement<UIMailData> {
    [SerializeField]
    private RawImage m_senderImage;

    [SerializeField]
    private Image m_itemImage;

    [SerializeField]
    private TextMeshProUGUI m_textTitle;

    [SerializeField]
    private TextMeshProUGUI m_textDescription;

    [SerializeField]
    private TextMeshProUGUI m_textItemValue;

    [SerializeField]
    private TextMeshProUGUI m_textTime;

    [SerializeField]
    private Text m_textUserName;

    /// <summary>
    /// Edge length passed to BPUtillity.SetImageNativeFixedSize for the reward icon.
    /// </summary>
    public const float KItemImageSIze = 98f;

    /// <summary>
    /// The post that is drawn now; it is replaced whenever the pooled element is set up for another
    /// index.
    /// </summary>
    private UIMailData m_currentData;

    // 날짜 갱신 이전의 상태를 저장하는 변수
    private int preDays;
    private int preHours;
    private int preMinutes;
    private int preSeconds;
    /// <summary>
    /// Time left until expiry, recomputed every frame while the post is still valid.
    /// </summary>
    System.TimeSpan remainTime;
    /// <summary>
    /// Set once the expired text is shown; it stops Update from redrawing and makes OnClickItem
    /// skip the claim.
    /// </summary>
    private bool isShowExpired;

    public override void Setup(int placement, System.Collections.Generic.List<UIMailData> allData)
    {
        // An index outside the list leaves the element showing its previous data.
        if (placement < 0 || placement >= allData.Count ) {
            return;
        }

        m_currentData = allData[placement];

        // Both title widgets are reset because a reused element may still have the friend-name
        // layout from its previous post.
        m_textTitle.gameObject.SetActive(true);
        m_textUserName.gameObject.SetActive(false);
        
        // kPara titles are keys into the string bag, and kFriendName titles are looked up as a
        // friend's name and shown in the separate user-name text; any other type is shown as it
        // is.
        switch(m_currentData.PostInfo.TitleType)
        {
            case StringType.kPara:
                m_textTitle.text = LogicDataManager.Instance.StringBagStorage.GetString(m_currentData.PostInfo.Title);
                break;
            case StringType.kFriendName:
                m_textTitle.gameObject.SetActive(false);
                m_textUserName.gameObject.SetActive(true);

                m_textUserName.text = ClientDataManager.Instance.GetFriendName(m_currentData.PostInfo.Title);
                break;
            default:
                m_textTitle.text = m_currentData.PostInfo.Title;
                break;
        }

        // A kRankingPara description gets the raw text here and is then replaced just below by the
        // ranking template, with that text as its argument.
        m_textDescription.text = (m_currentData.PostInfo.DescriptionType == StringType.kPara)
            ? LogicDataManager.Instance.StringBagStorage.GetString(m_currentData.PostInfo.Description) : m_currentData.PostInfo.Description;

        if( m_currentData.PostInfo.DescriptionType == StringType.kRankingPara )
        {
            m_textDescription.text = string.Format(LogicDataManager.Instance.StringBagStorage.GetString("main.ui.sidepanel.mailbox.weeklyranking.reward.contents"), m_currentData.PostInfo.Description);
        }

        // A non-friend post uses an NPC profile picked by the Sender parsed as an integer; a
        // friend post uses the friend's post texture keyed by Title.
        Texture2D profile = SpriteManager.Instance.DefaultUserTexture;

        if (m_currentData.PostInfo.PostType != PostType.kFriend)
        {
            int pId = 1;
            int.TryParse(m_currentData.PostInfo.Sender, out pId);

            profile = SpriteManager.Instance.GetDefalutNPCProfileTexture(pId);
        }

        m_senderImage.texture = (m_currentData.PostInfo.PostType == PostType.kFriend)
            ? ClientDataManager.Instance.GetFriendPostTexture(m_currentData.PostInfo.Title) : profile;

        // Freeze time is shown in hours, e.g. Amount 3 gives "3h"; a character rescue shows no
        // number; other rewards show the plain amount.
        if (m_currentData.PostInfo.Reward.RewardType == RewardType.kFreezeTime)
        {
            m_textItemValue.text = string.Format("{0}h", m_currentData.PostInfo.Reward.Amount);
        }
        else if (m_currentData.PostInfo.Reward.RewardType == RewardType.kCharacter_Rescue)
        {
            m_textItemValue.text = string.Empty;
        }
        else
        {
            m_textItemValue.text = string.Format("{0}", m_currentData.PostInfo.Reward.Amount);
        }

        m_itemImage.sprite = SpriteManager.Instance.GetRouletteRewardSprite(m_currentData.PostInfo.Reward.RewardType, m_currentData.PostInfo.Reward.TypeID);
        BPUtillity.SetImageNativeFixedSize(m_itemImage, KItemImageSIze);

        // -1 matches no real time part, so the first Update after each Setup always draws the
        // time, even if the reused element had drawn the same values before.
        preDays = -1;
        preHours = -1;
        preMinutes = -1;
        preSeconds = -1;
        isShowExpired = false;
    }

    void Update()
    {
        if (m_currentData != null )
        {
            // The countdown is measured against server-based UTC time.
            if (m_currentData.PostInfo.ExpiredTime > ElneFen.Data.TimeUtility.ServerBaseUtcNow)
            {
                remainTime = m_currentData.PostInfo.ExpiredTime - ElneFen.Data.TimeUtility.ServerBaseUtcNow;

                // The format follows the largest nonzero unit: 2 days 5 hours gives "02d 05h", 3
                // hours 7 minutes gives "03h 07m", and under an hour shows minutes and seconds.
                // Each branch skips the redraw while both of its shown values are unchanged.
                if (remainTime.Days > 0)
                {
                    if (preDays == remainTime.Days && preHours == remainTime.Hours)
                    {
                        return;
                    }
                    m_textTime.text = string.Format("{0:D2}d {1:D2}h", remainTime.Days, remainTime.Hours);
                    preDays = remainTime.Days;
                    preHours = remainTime.Hours;
                }
                else if (remainTime.Hours > 0)
                {
                    if (preHours == remainTime.Hours && preMinutes == remainTime.Minutes)
                    {
                        return;
                    }
                    m_textTime.text = string.Format("{0:D2}h {1:D2}m", remainTime.Hours, remainTime.Minutes);
                    preHours = remainTime.Hours;
                    preMinutes = remainTime.Minutes;
                }
                else
                {
                    if (preMinutes == remainTime.Minutes && preSeconds == remainTime.Seconds)
                    {
                        return;
                    }
                    m_textTime.text = string.Format("{0:D2}m {1:D2}s", remainTime.Minutes, remainTime.Seconds);
                    preMinutes = remainTime.Minutes;
                    preSeconds = remainTime.Seconds;
                }
            }
            else if(!isShowExpired)
            {
                // The expired text is written only once; after that Update does nothing for this
                // post.
                m_textTime.text = LogicDataManager.Instance.StringBagStorage.GetString("ui.mail.expired");
                isShowExpired = true;
            }
        }
	}

    public void OnClickItem()
    {
        SoundManager.Instance.PlayFX(SoundType.UIButtonTouched);

        // The receive call takes a list of post UIDs; here it holds only this post.
        List<string> uidList = new List<string>();

        uidList.Add(m_currentData.PostInfo.UID);

        if (!isShowExpired)
        {
            // A life reward that would overfill the hearts is refused before any request is sent,
            // e.g. 4 lives plus 2 against a MaxLife of 5 gives 6, so the popup shows and nothing
            // is sent.
            if(m_currentData.PostInfo.Reward.RewardType == RewardType.kLife)
            {
                int resultLife = ClientDataManager.Instance.LifeInfo.Value + m_currentData.PostInfo.Reward.Amount;

                if(resultLife > LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData.MaxLife)
                {
                    ((UIMessagePopUp)UIManager.Instance.Open(UIType.kMessagePopUp)).SetMassegePopUp(BPMessageType.kOk,
                                                                                                    LogicDataManager.Instance.StringBagStorage.GetString("common.stage.bonus.notice"),
                                                                                                    LogicDataManager.Instance.StringBagStorage.GetString("common.ui.noheartleft.full"),
                                                                                                    LogicDataManager.Instance.StringBagStorage.GetString("common.ui.ok"),
                                                                                                    "Cancel",
                                                                                                    "No"
                                                                                                    );
                    return;
                }
            }
            // Captured so the callback acts on the clicked post even if this pooled element is set
            // up with other data before the response arrives.
            UIMailData clickedData = m_currentData;
            BPNetworkManager.Instance.SendPostReceive(uidList, delegate (RewardResultInfo rewards) {
                // On success the post first leaves the main state list, then the rewards are
                // applied, and a character rescue also opens the event reward popup for that
                // character.
                UIMainState ui = (UIMainState)UIManager.Instance.GetUI(UIType.kMainState);
                if (ui != null)
                {
                    ui.DeleteMailItem(clickedData);
                }

                ClientDataManager.Instance.GiveReward(rewards);

                if(clickedData.PostInfo.Reward.RewardType == RewardType.kCharacter_Rescue)
                {
                    UIEventRewardPopup popup = (UIEventRewardPopup)UIManager.Instance.GetUI(UIType.kEventRewardPopup);
                    popup.SetInfoRewardCharacter(clickedData.PostInfo.Reward.TypeID);

                    popup.Open();
                }
                

            }, (string resultMessage, string errorType) => {
                // On failure the post stays in the list and the error message is shown.
                UIManager.Instance.OpenErrorMessage(resultMessage, errorType);
            });
        }
        else
        {
            // An expired post is only removed from the list; nothing is sent to the server.
            UIMainState ui = (UIMainState)UIManager.Instance.GetUI(UIType.kMainState);
            if (ui != null)
            {
                ui.DeleteMailItem(m_currentData);
            }
        }
    }
}
