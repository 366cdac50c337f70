/*
 * Runs a daily roulette popup. Opening it fills each slot from ClientDataManager.DailyRewardInfo,
 * and InitRoulette can refresh that list from the server first. It then sets the start button to
 * either the free-spin label or the configured price. Pressing start checks affordability, locks
 * close and global touch, and asks the server for a reward. On success it builds the result text,
 * updates the currency display, and starts a coroutine that spins the board, points the hand at
 * the matching slot, unlocks input and grants the reward. The close animation ends in
 * aniEventDisableObject, which restores the shared currency panel and refreshes the main screen
 * buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PelbeLor.Library;
using BPProtocol;

public class UIDailyReward : UIPopupBase
{
	[SerializeField] private Transform m_hiddenHand;
	[SerializeField] private Animator m_animator;
	[SerializeField] private Animator m_rouletteBoardAnimator;

	/// <summary>
	/// Animator state name that is replayed from time zero on every spin.
	/// </summary>
	private const string m_kRouletteAni = "RouletteBoard";
	/// <summary>
	/// Number of wheel slots, so each slot spans 360 / 8 = 45 degrees; slot index 3 maps to 3 * 360
	/// / 8 = 135 degrees.
	/// </summary>
	private const int m_kRewardCount = 8;

	[SerializeField] private Button m_ButtonClose;
	[SerializeField] private Button m_ButtonStart;
	[SerializeField] private Image m_imageRewardItem;
	[SerializeField] private TextMeshProUGUI m_textReward;
	[SerializeField] private GameObject m_dialogPanel;
	[SerializeField] private Image m_priceIcon;
    [SerializeField] private TextMeshProUGUI m_textButtonStart;
	[SerializeField] private List<UIDailyRewardItem> m_dailyRewardItems;
	[SerializeField] private Animator m_resultPanelAnimator;

	
	[SerializeField] private GameObject m_description;
	[SerializeField] private GameObject m_descriptionWithText;
	[SerializeField] private GameObject m_disableButtonGo;
	[SerializeField] private TextMeshProUGUI m_textDisableButtonStart;

	/// <summary>
	/// Looked up once in Initialize under the roulette board's child path. rouletteAnimation writes
	/// its rotation after every spin, so Initialize must run before any spin.
	/// </summary>
	private Transform m_boardPivotTransform;

	// ---------
	public override void Initialize()
	{
		m_boardPivotTransform = m_rouletteBoardAnimator.transform.Find("HiddenHand/BoradPivot");
	}

	public override UIType GetUIType()
	{
		return UIType.kDailyReward;
	}

	public override void Dispose()
	{

	}

	// ---------

	public override bool OnBackPressed()
	{
		// Back is always consumed. While a spin has the close button disabled, or while the popup
		// is hidden, it does nothing else.
		if (m_ButtonClose.interactable == false || gameObject.activeSelf == false)
			return true;
		// With the result dialog showing, back closes only that dialog and leaves the roulette
		// open.
		if (m_dialogPanel.gameObject.activeSelf == true)
		{
			m_resultPanelAnimator.Play(AnimatorHash.Close);
			return true;
		}

		m_animator.Play(AnimatorHash.Close);
		return true;
	}

	public override void Open()
	{
		gameObject.SetActive(true);
		// Switches the shared currency panel to the double layout and moves it above this popup;
		// aniEventDisableObject undoes this with ReturnBaseSetting.
		TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCurrency).GetComponent<UICurrency>().SetPanelInfo(UICurrency.alignType.kDouble);
		TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCurrency).GetComponent<UICurrency>().SetLastSibliing(transform);

		SetImage();
		// SetText must run before updateGetDailyRewardState, which overwrites the button labels
		// with the price when the spin is not free.
		SetText();
		updateGetDailyRewardState();
	}

	public override void Close()
	{
		// Has no effect during a spin, because OnClickStart disables the close button until the
		// result is shown or the error callback runs.
		if (m_ButtonClose.interactable == true)
		{
			m_animator.Play(AnimatorHash.Close);
		}
	}

	/// <summary>
	/// Opens the popup through UIManager. When ClientDataManager reports that a refresh is due, it
	/// fetches a new reward list from the server first and opens only after that succeeds.
	/// </summary>
	public void InitRoulette()
	{
		if (ClientDataManager.Instance.NeedDailyRewardRefresh() == true)
		{
			RefreshDailyReward();
		}
		else
		{
			TMonoSingleton<UIManager>.Instance.Open(UIType.kDailyReward);
		}
	}

	/// <summary>
	/// The list and expiry time are stored before Open is called, so SetImage in Open reads the
	/// fresh list. On failure an error message is shown and its callback calls Close.
	/// </summary>
	private void RefreshDailyReward()
	{
		TMonoSingleton<BPNetworkManager>.Instance.RefreshDailyReward((refreshResult) =>
		{
			ClientDataManager.Instance.DailyRewardInfo = refreshResult.RoulletteList;
			ClientDataManager.Instance.DailyRewardExpireTime = refreshResult.ExpireTime;

			TMonoSingleton<UIManager>.Instance.Open(UIType.kDailyReward);
		}, (requestType, errorType) =>
		{
			TMonoSingleton<UIManager>.Instance.OpenErrorMessage("Error", errorType.ToString(), string.Empty, () =>
			{
				Close();
			});
		});
	}

	private void SetImage()
	{
		// If the server list length differs from the slot count, every slot keeps its previous
		// contents instead of being partly filled.
		if (ClientDataManager.Instance.DailyRewardInfo.Count != m_dailyRewardItems.Count)
		{
			return;
		}

		for (int i = 0; i < ClientDataManager.Instance.DailyRewardInfo.Count; i++)
		{
			m_dailyRewardItems[i].SetInformation(ClientDataManager.Instance.DailyRewardInfo[i]);
		}
	}
		
	private void SetText()
    {
        m_textButtonStart.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.dailyreward.freespin");
        m_textDisableButtonStart.text = m_textButtonStart.text;
    }

    /// <summary>
    /// Free spin: free-spin label and the plain description. Paid spin: price-type sprite, price
    /// number and the description with text. The enabled and disabled start buttons always get the
    /// same label.
    /// </summary>
    private void updateGetDailyRewardState()
    {
        if (ClientDataManager.Instance.IsDailyRewardFree())
        {
            m_textButtonStart.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.dailyreward.freespin");
            m_textDisableButtonStart.text = m_textButtonStart.text;
			m_description.SetActive(true);
			m_descriptionWithText.SetActive(false);
		}
        else
        {
            m_priceIcon.sprite = TMonoSingleton<SpriteManager>.Instance.GetPriceTypeSprite(TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.DailyRewardRefreshPriceType);
            m_textButtonStart.text = TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.DailyRewardRefreshPrice.ToString();
            m_textDisableButtonStart.text = m_textButtonStart.text;
			m_description.SetActive(false);
			m_descriptionWithText.SetActive(true);
		}
    }
    // ---------

    public void OnClickOk()
	{
        // Re-evaluates free or paid, because the spin just finished may have used up the free one.
        // It then re-enables close and touch, which rouletteAnimation had already restored.
        updateGetDailyRewardState();
		m_ButtonClose.interactable = true;
		TMonoSingleton<UIManager>.Instance.TouchEnable();

		m_resultPanelAnimator.Play(AnimatorHash.Close);
	}

	public void OnClickStart()
	{
		// A paid spin needs enough of the configured currency. Otherwise the shop popup opens and
		// no request is sent.
		if (ClientDataManager.Instance.IsDailyRewardFree() == false)
		{
			var currency = (CurrencyType)TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.DailyRewardRefreshPriceType;
			var amount = TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.DailyRewardRefreshPrice;

			if (ClientDataManager.Instance.CheckBuyAbleCurrency(currency, amount) == false)
			{
				TMonoSingleton<UIManager>.Instance.Open(UIType.kShopPopup);
				return;
			}
		}

		// Swaps the start button for its disabled look and blocks close and all touch. These stay
		// in place until rouletteAnimation finishes or the error callback undoes each one.
		m_ButtonStart.gameObject.SetActive(false);
		m_disableButtonGo.SetActive(true);
		m_ButtonClose.interactable = false;
		TMonoSingleton<UIManager>.Instance.TouchDisable();

		TMonoSingleton<BPNetworkManager>.Instance.GetDailyReward((rewardInfo, resultInfo) =>
		{
			setRewardInfo(rewardInfo, resultInfo);
		},
		(requestType, errorType) =>
		{
			// On failure the four locked states are restored and the popup closes. A message popup
			// then appears, and its OK callback re-runs updateGetDailyRewardState.
			m_ButtonClose.interactable = true;
			m_ButtonStart.gameObject.SetActive(true);
			m_disableButtonGo.SetActive(false);
			TMonoSingleton<UIManager>.Instance.TouchEnable();
			Close();

			var messagePopUp = TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp;
			if (messagePopUp != null)
			{
				messagePopUp.SetMassegePopUp(BPMessageType.kOk,
					requestType, errorType,
					TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), "Cancel", "No", false,
					() =>
					{
						updateGetDailyRewardState();
					}, null, null);
			}
		});
	}

	/// <summary>
	/// Returns the first slot index whose stored type, id and amount all equal the given values, or
	/// -1 when none does.
	/// </summary>
	private int FindMatchedItem(RewardType rewardType, int typeID, int amount)
	{
		for (int i = 0; i < m_dailyRewardItems.Count; i++)
		{
			if (m_dailyRewardItems[i].IsEqual(rewardType, typeID, amount) == true)
			{
				return i;
			}
		}

		return -1;
	}

	private void setRewardInfo(RewardInfo rewardInfo, RewardResultInfo resultInfo)
	{
		// Character-type rewards leave the result sprite unchanged and the name empty. An
		// inventory reward builds its key from its id, so TypeID 12 gives "reward.item.12".
		string rewardName = string.Empty;
		switch (rewardInfo.RewardType)
		{
			case RewardType.kRewardTypeGold:
				m_imageRewardItem.sprite = TMonoSingleton<SpriteManager>.Instance.DailyRewardItemGold;
				rewardName = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("reward.gold");
				break;

			case RewardType.kRewardTypeCash:
				m_imageRewardItem.sprite = TMonoSingleton<SpriteManager>.Instance.DailyRewardItemDiamond;
				rewardName = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("reward.cash");
				break;

			case RewardType.kLife:
				m_imageRewardItem.sprite = TMonoSingleton<SpriteManager>.Instance.DailyRewardItemApple;
                rewardName = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("reward.life");
				break;

			case RewardType.kCharacter_Rescue:
				break;

            case RewardType.kRewardTypePickedCharacter:
				break;

			case RewardType.kRewardTypeCharacterFragment:
				break;

			case RewardType.kInventory:
				m_imageRewardItem.sprite = TMonoSingleton<SpriteManager>.Instance.GetItemSprite((IngameItemType)rewardInfo.TypeID);
                rewardName = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("{0}{1}", "reward.item.", rewardInfo.TypeID));
				break;
		}

        // The reward name and amount are passed to the localized format string as arguments 0 and
        // 1.
        m_textReward.text = string.Format(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("main.ui.dailyreward.resultmessage"), rewardName, rewardInfo.Amount);
        var matchedIndex = FindMatchedItem(rewardInfo.RewardType, rewardInfo.TypeID, rewardInfo.Amount);
		// The currency display refreshes here, before the animation, while GiveReward runs only at
		// the end of rouletteAnimation.
		var uiCurrency = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCurrency) as UICurrency;
		if (uiCurrency != null)
		{
			uiCurrency.UpdateCurrency(true);
		}
		StartCoroutine(rouletteAnimation(matchedIndex, rewardInfo, resultInfo));
	}

	/// <summary>
	/// Timeline: spin sound and board animation restart, a 1.5 s wait, then the hand turns from 0
	/// to the target angle over about one second. After a further 5.5 s wait the result is shown,
	/// roughly eight seconds in total.
	/// </summary>
	private IEnumerator rouletteAnimation(int resultValue, RewardInfo rewardInfo, RewardResultInfo resultInfo)
	{
		TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.UIWheelSpin);

		m_rouletteBoardAnimator.Play(m_kRouletteAni, -1, 0.0f);

		float angle = resultValue * 360 / m_kRewardCount;

		yield return Yielders.WaitForSeconds(1.5f);

		// When no slot matched, slot 0 is overwritten with the reward, both on screen and in
		// DailyRewardInfo, so the hand at 0 degrees points at it.
		if (resultValue == -1)
		{
			angle = 0;

			m_dailyRewardItems[0].SetInformation(rewardInfo);
			ClientDataManager.Instance.DailyRewardInfo[0] = rewardInfo;
		}

		float elapsedTime = 0f;
		// The last frame can push elapsedTime slightly past 1, overshooting the angle; the
		// rotation is set exactly afterwards.
		while (elapsedTime < 1.0f)
		{
			elapsedTime += Time.deltaTime;
			m_hiddenHand.eulerAngles = new Vector3(0, 0, angle * elapsedTime);
			yield return null;
		}

		yield return Yielders.WaitForSeconds(5.5f);

		m_hiddenHand.eulerAngles = new Vector3(0, 0, angle);

		// 4320 degrees is twelve full turns, so the pivot ends up in the same orientation as 0
		// degrees.
		m_boardPivotTransform.eulerAngles = new Vector3(0, 0, 4320);

		m_dialogPanel.SetActive(true);
		m_ButtonStart.gameObject.SetActive(true);
		m_disableButtonGo.SetActive(false);
		m_ButtonClose.interactable = true;
		TMonoSingleton<UIManager>.Instance.TouchEnable();

		TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.UIWheelChosen);

		// The reward is applied to client data only after the animation, then the button is
		// updated for the next spin.
		ClientDataManager.Instance.GiveReward(resultInfo);
		updateGetDailyRewardState();
	}

	/// <summary>
	/// Runs at the end of the close animation. It restores the currency panel, hides the popup and
	/// result dialog, refreshes the main-state buttons and removes this popup from UIManager.
	/// </summary>
	public override void aniEventDisableObject()
	{
		base.aniEventDisableObject();

		TMonoSingleton<UIManager>.Instance.GetUI(UIType.kCurrency).GetComponent<UICurrency>().ReturnBaseSetting();
		gameObject.SetActive(false);
		m_dialogPanel.SetActive(false);

        var ui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kMainState) as UIMainState;
        if(ui != null)
        {
            ui.RefreshButtons();
        }
		TMonoSingleton<UIManager>.Instance.ClosePopUp(this);
	}
}
