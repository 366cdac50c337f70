/*
 * Shows an event banner loaded from a downloaded asset bundle, with a don't-show-again toggle and
 * a tap shortcut. SetPopupData stores the data and the delay callback and starts the download.
 * Open resets the image and toggle before playing the open animation. Close stops the download
 * and, when the toggle is on, hands the data to the callback. A tap first checks a minimum client
 * version, then navigates according to the shortcut type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneFen.Logic;
using PelbeLor.Library;

public class UIEventPopup : UIPopupBase
{
	private Animator m_animator;

	[SerializeField] private RawImage m_contentImage;
	[SerializeField] private Toggle m_toggle;

	private Action<EventPopupData> m_setDelayFunc;

	private EventPopupData m_data;

	public override void Initialize()
	{
		m_animator = GetComponent<Animator>();
	}

	public override void Dispose()
	{

	}

	public override UIType GetUIType()
	{
		return UIType.kEventPopup;
	}

	public void SetPopupData(EventPopupData data, Action<EventPopupData> setDelayFunc)
	{
		m_data = data;
		m_setDelayFunc = setDelayFunc;

		// Started by name so that Close can stop it by the same name.
		StartCoroutine("downloadBanner", data);
	}

	private IEnumerator downloadBanner(EventPopupData eData)
	{
		// The URL is the data's path, then "iOS" on iPhone or "Android" otherwise, then "/" and
		// the lowercased resource name. The same lowercased name is the asset loaded from the
		// bundle.
		string fullPath = string.Format("{0}{1}/{2}", eData.kakao_path, Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android", eData.kakao_resource.ToLower());

		float time = 0;
		WWW www = new WWW(fullPath);

		// Stops waiting after about five seconds of frame time. If the download is unfinished or
		// reports an error, the image stays disabled.
		while (!www.isDone)
		{
			time += Time.deltaTime;
			if (time > 5f)
			{
				break;
			}
			yield return null;
		}

		if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
		{
			m_contentImage.texture = www.assetBundle.LoadAsset<Texture>(eData.kakao_resource.ToLower());
			m_contentImage.enabled = true;
			// Unload(false) releases the bundle but keeps the texture already loaded from it.
			www.assetBundle.Unload(false);
		}
		www.Dispose();
	}

	public override void Open()
	{
		m_contentImage.texture = null;
		m_toggle.isOn = false;
		m_contentImage.enabled = false;
		m_contentImage.raycastTarget = true;

		base.Open();
		OpenAnimationPopup(m_animator, m_kPlayPopupHashID);
	}

	public override void Close()
	{
		StopCoroutine("downloadBanner");

		if (m_toggle.isOn && m_setDelayFunc != null)
		{
			m_setDelayFunc(m_data);
		}

		ClosePopUp(m_animator);
	}

	public void OnClickContentImage()
	{
		// Blocks further taps on the image until Open re-enables it.
		m_contentImage.raycastTarget = false;

		// A version of 0 means no requirement. Otherwise the last dotted part of the client
		// version is compared: "1.2.35" gives 35, and a data version of 40 opens the update popup
		// with a store link and stops there.
		if (m_data.version != 0)
		{
			var currentVersionString = ApplicationMain.ClientVersion.Split('.');
			var currentVersion = int.Parse(currentVersionString[currentVersionString.Length - 1]);
			if (currentVersion < m_data.version)
			{
				UIMessagePopUp messagePopUp = TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp;
				messagePopUp.SetMassegePopUp(BPMessageType.kOk, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"),
					TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.update.02"),
					TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("error.message.update.button"), "Cancel", "No", false,
					() =>
					{
						Application.OpenURL(TMonoSingleton<UIManager>.Instance.StoreURL);
					}, null, null, MessageXButtonType.kOk, false, () => { });

				return;
			}
		}

		// kInvaild and kEventMap return before the click sound plays. Every other case stops the
		// notice popup and closes this one before navigating.
		switch ((ShortCutType)m_data.shortcut)
		{
			case ShortCutType.kInvaild:
				return;

			case ShortCutType.kCharacter:
				TMonoSingleton<EventPopupManager>.Instance.SeStopNoticePopup();
				Close();
				TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kCharacter);
				break;

			case ShortCutType.kDailyRewardPopup:
				TMonoSingleton<EventPopupManager>.Instance.SeStopNoticePopup();
				Close();
				UIDailyReward uiDailyReward = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kDailyReward) as UIDailyReward;
				uiDailyReward.InitRoulette();
				break;

			case ShortCutType.kDecoScene:
				TMonoSingleton<EventPopupManager>.Instance.SeStopNoticePopup();
				Close();
				TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kUserHome);
				break;

			case ShortCutType.kEventMap:
				TMonoSingleton<EventPopupManager>.Instance.SeStopNoticePopup();
				Close();
				ClientDataManager.Instance.IsMaxEventStageCleared = false;
				TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kEventStage);
				return;

			case ShortCutType.kGachaPopup:
				TMonoSingleton<EventPopupManager>.Instance.SeStopNoticePopup();
				Close();
				TMonoSingleton<UIManager>.Instance.Open(UIType.kGachaPopup);
				break;

			case ShortCutType.kShop:
				TMonoSingleton<EventPopupManager>.Instance.SeStopNoticePopup();
				Close();
				TMonoSingleton<UIManager>.Instance.Open(UIType.kShopPopup);
				break;

            case ShortCutType.kUnitGacha:
                TMonoSingleton<EventPopupManager>.Instance.SeStopNoticePopup();
                Close();
                TMonoSingleton<UIManager>.Instance.Open(UIType.kCharacterGachaPopup);
                break;
        }

		TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.UIButtonTouched, true);
	}

	public void OnClickCancel()
	{
		Close();
	}
}
