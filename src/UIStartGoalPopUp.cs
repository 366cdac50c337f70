/*
 * Shows the stage's clear goals in a popup when a level starts, then flies each goal icon to the
 * game HUD and hands control to the tutorial or the start-item state. Open fills up to four slots
 * from the clear-condition dictionary, hides the HUD goal images and starts a three-second timer
 * that calls Close; a screen tap calls Close sooner. The isClosed flag lets Close run once per
 * opening: it launches the flying icons, plays the close animation and, after 1.1 seconds, changes
 * game state, starts the stage and shows the HUD goal images again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using PelbeLor.Library;
using TMPro;
using DG.Tweening;

public class UIStartGoalPopUp : UIPopupBase {
	Image[] m_imageGoalItems;
	TextMeshProUGUI[] m_textGoalItems;

	Dictionary<int, int> m_clearConditionDictionary;

	Animator m_animator;
	TextMeshProUGUI m_textTitle;

	#region override
	public override void Initialize() {
		// Each slot must exist as PanelBack/Grid/Item0 to Item3 with an ItemNum text child; a
		// missing child makes Find return null and GetComponent throw.
		m_imageGoalItems = new Image[4];
		m_textGoalItems = new TextMeshProUGUI[4];

		m_animator = GetComponent<Animator>();
		m_textTitle = transform.Find("PanelBack/Title").GetComponent<TextMeshProUGUI>();

		for ( int i = 0; i < 4; ++i ) {
			m_imageGoalItems[i] = transform.Find("PanelBack/Grid/Item" + i).GetComponent<Image>();
			m_textGoalItems[i] = m_imageGoalItems[i].transform.Find("ItemNum").GetComponent<TextMeshProUGUI>();
		}
	}

	public void setGoalInfo() {
		m_clearConditionDictionary = GameManager.Instance.m_clearConditionChecker.m_clearCondition.m_clearConditionDictionary;

		// All slots are hidden first so goals from an earlier stage don't linger; only slots the
		// dictionary fills are shown again.
		for ( int i = 0; i < 4; ++i ) {
			m_imageGoalItems[i].gameObject.SetActive(false);
			m_textGoalItems[i].gameObject.SetActive(true);
		}

		// With a null dictionary every slot stays hidden and Close flies no icons.
		if ( m_clearConditionDictionary != null ) {
			int i = 0;
			// Slots fill in the dictionary's enumeration order, one per entry, so the arrays' four
			// slots bound how many entries can be shown.
			foreach ( KeyValuePair<int, int> data in m_clearConditionDictionary ) {
				m_imageGoalItems[i].sprite = SpriteManager.Instance.GetClearTileSprite(data.Key);
				m_textGoalItems[i].text = data.Value.ToString();
				m_imageGoalItems[i].gameObject.SetActive(true);
				i++;
			}
		}
	}

	/// <summary>
	/// Both the timer and a tap call Close, so this flag makes the later call return at once.
	/// </summary>
	bool isClosed = false;
	public override void Open() {
		base.Open();

		setGoalInfo();
		StartCoroutine(closeCorutine());
		isClosed = false;

		UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
		gameUI.SetGoalImageActive(false);

		SoundManager.Instance.PlayFX(SoundType.UILevelStart);
		SoundManager.Instance.PlayFX(SoundType.UIGoalPanelIn);
	}

	public override void Close() {
		if ( isClosed ) {
			return;
		}

		isClosed = true;

		StopCoroutine("closeCorutine");

		int count = 0;
		UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
		// count pairs each goal with the HUD slot of the same index, matching the order
		// setGoalInfo used since both walk the same field.
		foreach ( KeyValuePair<int, int> data in m_clearConditionDictionary ?? new Dictionary<int, int>() ) {
			GameObject missionIcon = EffectManager.Instance.ShowEffect(EffectType.FlyingMissionObject, m_imageGoalItems[count].transform.position);
			Vector3 targetPosition = gameUI.GetGoalImagePosition(count);
			// z is zeroed so the icon flies on the z = 0 plane rather than to the HUD element's
			// depth.
			targetPosition.z = 0;
			missionIcon.transform.DOMove(targetPosition, 0.5f).SetEase(Ease.InQuad).OnComplete(() => {
				EffectManager.Instance.ShowEffect(EffectType.FlyingMissionObjectArrived, targetPosition);
			});

			missionIcon.GetComponentInChildren<SpriteRenderer>().sprite =  gameUI.GetGoalImage(count);

			m_imageGoalItems[count].gameObject.SetActive(false);
			count++;
		}



		SoundManager.Instance.PlayFX(SoundType.UIGoalPanelFly);

		// The 1.1 s delay outlasts the 0.5 s flight, so the arrival effects play before the HUD
		// goal images are turned back on.
		StartCoroutine(BPUtillity.SleepEndEvent(() => {
			// The stage number and the game-start check decide whether a tutorial runs first;
			// otherwise the game goes straight to start-item setting.
			if ( TutorialMananger.Instance.CheckTutorial(StageManager.Instance.CurrentStageNum, Tutorial.CheckType.kGameStart) ) {
				GameManager.Instance.ChangeGameState(GameState.Tutorial);
				TutorialMananger.Instance.ShowTutorial();
			} else {
				GameManager.Instance.ChangeGameState(GameState.StartItemSetting);
			}

			GameManager.Instance.PlayCharacterAnimation(AnimatorHash.Hello);
			GameManager.Instance.StageStart();

			ClosePopUp(m_animator, false);
			UIManager.Instance.ClearPopUpList();
			gameObject.SetActive(false);

			gameUI.SetGoalImageActive(true);

		}, 1.1f));

		m_animator.SetTrigger(m_kCloseTriggerHashID);
		SoundManager.Instance.PlayFX(SoundType.UIGoalPanelOut);
	}

	public override void Dispose() {

	}
	#endregion

	IEnumerator closeCorutine() {
		yield return Yielders.WaitForSeconds(3.0f);
		Close();
	}

	public void OnClickScreen() {
		Close();
	}

	public override UIType GetUIType() {
		return UIType.kStartGoalPopUp;
	}

	public override bool OnBackPressed() {
		return true;
	}
}
