/*
 * Plays a character reward sequence. SetInfoRewardCharacter replaces the pivot's children with the
 * character prefab and sets its name and grade icon. Open starts a timed coroutine that blocks
 * touch and shows an intro only in the event stage scene. It then plays the end animation and
 * finally shows the result panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ElneFen.Logic;
using PelbeLor.Library;

public class UIEventRewardPopup : UIPopupBase
{
	[SerializeField] private GameObject m_resultStartAniGo;
	[SerializeField] private GameObject m_resultEndAniGo;
	[SerializeField] private Transform m_characterPivot;
	[SerializeField] private GameObject m_reusltPanelGo;

	[SerializeField] private Image m_imageGrade;
	[SerializeField] private TextMeshProUGUI m_textCharacterName;

	// ---------
	public override void Dispose()
	{

	}

	public override UIType GetUIType()
	{
		return UIType.kEventRewardPopup;
	}

	public override void Initialize()
	{

	}

	// ---------
	// ---------
	public void OnClickOk()
	{
		m_reusltPanelGo.SetActive(false);
	}

	public override void Open()
	{
		base.Open();
		StartCoroutine(rewardAniStart());
	}

	public override void Close()
	{
		ClosePopUp();
		m_reusltPanelGo.SetActive(false);
		gameObject.SetActive(false);
	}

	public void SetInfoRewardCharacter(int charID)
	{
		CharacterData charData;
		// An unknown character id returns early and leaves the previous contents in place.
		if (TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict.TryGetValue(charID, out charData) == false)
		{
			return;
		}

		m_reusltPanelGo.SetActive(false);

		for (int i = 0; i < m_characterPivot.childCount; i++)
		{
			Destroy(m_characterPivot.GetChild(i).gameObject);
		}

		GameObject charAniPrefab = TMonoSingleton<SpriteManager>.Instance.GetCharacterPrefab(charData.ID);

		if (charAniPrefab != null)
		{
			charAniPrefab.transform.SetParent(m_characterPivot, false);
			BPUtillity.SetSortingLayer(charAniPrefab, SortingLayer.NameToID("OverCharacterUI"));
			m_textCharacterName.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(charData.name);

			m_imageGrade.sprite = TMonoSingleton<SpriteManager>.Instance.GetGradeIconSprite(charData.grade);
			m_imageGrade.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Touch stays disabled for 5 + 7.22 + 0.5 = 12.72 seconds in the event stage scene and 7.72
	/// seconds elsewhere.
	/// </summary>
	private IEnumerator rewardAniStart()
	{
		TMonoSingleton<UIManager>.Instance.TouchDisable();

		if (TMonoSingleton<SceneManager>.Instance.CurrentScene == SceneType.kEventStage)
		{
			m_resultStartAniGo.SetActive(true);
			yield return Yielders.WaitForSeconds(5.0f);
			m_resultStartAniGo.SetActive(false);
		}

		m_resultEndAniGo.SetActive(true);

		yield return Yielders.WaitForSeconds(7.22f);
		m_reusltPanelGo.SetActive(true);

		yield return Yielders.WaitForSeconds(0.5f);
		TMonoSingleton<UIManager>.Instance.TouchEnable();
		yield break;
	}

	public override bool OnBackPressed()
	{
		// Back is swallowed while UIManager has touch disabled, so the sequence cannot be
		// interrupted.
		if (TMonoSingleton<UIManager>.Instance.IsTouchDisabled())
		{
			return true;
		}

		return base.OnBackPressed();
	}
}
