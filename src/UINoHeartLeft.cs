/*
 * Shows the out-of-lives popup: a countdown to the next life and the price of one life from store
 * data, with routes to buying, the shop or friend features. Initialize looks up the store entry
 * once. Open returns early while the shop is visible, closes the rank screen, plays the popup
 * animation, sets the buttons and starts a countdown coroutine. Open also moves the currency bar
 * in front of this popup in its double layout, and Close restores the bar's base settings.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BPProtocol;
using PelbeLor.Library;

public class UINoHeartLeft : UIPopupBase
{
    Animator m_animator;
    [SerializeField] TextMeshProUGUI m_textSecond;
    [SerializeField] TextMeshProUGUI m_textMinute;
    [SerializeField] TextMeshProUGUI m_textMessage;

    [SerializeField] GameObject m_textDotGo;
    [SerializeField] GameObject m_buttonBuyItemGo;
    [SerializeField] GameObject m_buttonDisableItemGo;

    [SerializeField] Image m_imageCurrency;
    [SerializeField] TextMeshProUGUI m_textCurrencyValue;

    ElneFen.Logic.StoreStockData m_storeStockData;
    public override void Initialize()
    {
        m_animator             = base.GetComponent<Animator>();
        // Takes the first store entry whose reward is a life with id 1. If there is none,
        // FirstOrDefault yields a pair with a null Value and the price display is left unchanged.
        m_storeStockData       = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StoreStockDataStorage.StoreStockDataDict.Where( x => { return x.Value.reward.RewardType == (int)RewardType.kLife && x.Value.reward.RewardId == 1; } ).FirstOrDefault().Value;

        if( null != m_storeStockData )
        {
            var currency = (CurrencyType)m_storeStockData.priceType;
            m_imageCurrency.sprite      = SpriteManager.Instance.GetCurrency( currency , true);
            m_textCurrencyValue.text    = m_storeStockData.priceValue.ToString();
        }
    }

    public override void Dispose()
    {
    }

    public override UIType GetUIType()
    {
        return UIType.kNoHeartLeft;
    }

    public override void Open()
    {
        var uiShopPopup = (UIShopPopup) PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kShopPopup);
        // Does nothing while the shop popup is visible, so the shop stays in front.
        if (null != uiShopPopup && uiShopPopup.gameObject.activeSelf)
        {
            return;
        }

        var uiRank = (UIRank)PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kRank);
        if (null != uiRank && uiRank.gameObject.activeSelf)
        {
            uiRank.Close();
        }

        base.Open();
        OpenAnimationPopup(m_animator, m_kPlayPopupHashID);
        setLifeInfoButtons();

        StartCoroutine(this.updateLifeTime());

        var currencyUI = (UICurrency)TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCurrency);
        currencyUI.SetPanelInfo(UICurrency.alignType.kDouble);
        currencyUI.SetLastSibliing(base.transform);
    }

    private void setLifeInfoButtons()
    {
        // True when the current life count equals MaxLife. Then the disabled button and the full
        // message show, with no timer; otherwise the buy button, the refill message and the timer
        // show.
        var maxLife = ClientDataManager.Instance.LifeInfo.Value == PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.MaxLife;

        m_buttonDisableItemGo.SetActive(maxLife);
        // Reads activeSelf of the object just set, so the buy button is always the opposite of the
        // disabled one.
        m_buttonBuyItemGo.SetActive(!m_buttonDisableItemGo.activeSelf);

        m_textMessage.text = !maxLife ? PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.noheartleft.refilltime") :
                                         PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.noheartleft.full");

        m_textDotGo.SetActive(!maxLife);
        m_textMinute.gameObject.SetActive(!maxLife);
        m_textSecond.gameObject.SetActive(!maxLife);
    }

    public override void Close()
    {
        StopCoroutine(this.updateLifeTime());

        var currencyUI = (UICurrency)TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCurrency);
        currencyUI.ReturnBaseSetting();

        ClosePopUp(m_animator, false);
    }

    private IEnumerator updateLifeTime()
    {
        // Refreshes the timer every 0.1 s; for example, 754 remaining seconds show 12 and 34. When
        // the life value is 5, the timer shows 00:00, the loop ends and the buttons are updated.
        while(true)
        {
            var lifeValue = ClientDataManager.Instance.LifeInfo.Value;
            if (lifeValue == 5)
            {
                m_textMinute.text = "00";
                m_textSecond.text = "00";
                break;
            }

            int totalSecond = ClientDataManager.Instance.GetLifeRemainTime();
            m_textMinute.text = string.Format("{0:D2}", totalSecond / 60);
            m_textSecond.text = string.Format("{0:D2}", totalSecond % 60);
            yield return Yielders.WaitForSeconds(0.1f);
        }

        setLifeInfoButtons();
    }

    public void OnClickAskFriends()
    {
        // A player who isn't logged in gets a toast instead. Otherwise the popup closes and the
        // heart UI opens with SetInfo(true).
        if (SPASSNSManager.Instance.IsLogin == false)
        {
            PelbeLor.Library.TMonoSingleton<UIManager>.Instance.ShowToastMessage(PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.kakao.leave.guest"));
            return;
        }
            
        ClosePopUp(m_animator, true, false);
        UIHeart heart = (UIHeart)PelbeLor.Library.TMonoSingleton<UIManager>.Instance.Open(UIType.kHeart, 0);
        if (null != heart)
            heart.SetInfo(true);
    }

    public void OnClickBuyHeart()
    {
        SoundManager.Instance.PlayFX( SoundType.UIButtonTouched );
        // With enough of the price currency, this popup closes and the buy-item popup buys one
        // life, with kNoHeartLeft passed as the third argument. Otherwise the shop opens through
        // OpenOrderToggle with that currency.
        if ( ClientDataManager.Instance.GetCurrency((CurrencyType)m_storeStockData.priceType) >= m_storeStockData.priceValue)
        {
            // Currency 가 충분하다면 BuyItemPopup으로
            Close(); // 닫지 않으면 KeepUnitPopup 위에 떠있음
            UIBuyItemPopUp popup = (UIBuyItemPopUp)PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kBuyItemPopUp);
            if (null != popup)
            {
                popup.SetItemInfo(RewardType.kLife, 1, UIType.kNoHeartLeft);
                popup.OnClickBuytem(1);
            }
        }
        else
        {
            UIShopPopup popup = (UIShopPopup)PelbeLor.Library.TMonoSingleton<UIManager>.Instance.Open(UIType.kShopPopup);
            popup.OpenOrderToggle((CurrencyType)m_storeStockData.priceType);
            return;
        }
    }

    public void OnBuyUnlimitedHeart()
    {
        // Outside the game scene this popup closes first. In the game scene it stays open while
        // the shop opens with the default CurrencyType.
        if (PelbeLor.Library.TMonoSingleton<SceneManager>.Instance.CurrentScene != SceneType.kGame)
        {
            Close();
        }

        SoundManager.Instance.PlayFX( SoundType.UIButtonTouched );
        var ui = (UIShopPopup) PelbeLor.Library.TMonoSingleton<UIManager>.Instance.Open(UIType.kShopPopup);

        ui.OpenOrderToggle( default(CurrencyType) );
    }

    public void OnInviteFriends()
    {
        // Uses the same login guard as OnClickAskFriends, then closes and opens the invite popup.
        if (SPASSNSManager.Instance.IsLogin == false)
        {
            PelbeLor.Library.TMonoSingleton<UIManager>.Instance.ShowToastMessage(PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.option.kakao.leave.guest"));
            return;
        }


        ClosePopUp(m_animator, true, false);

        UIPlatformInivtePopup popup = (UIPlatformInivtePopup)PelbeLor.Library.TMonoSingleton<UIManager>.Instance.Open( UIType.kInviteReward);
    }
}
