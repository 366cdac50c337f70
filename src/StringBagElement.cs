/*
 * Sets the text of any TextMeshPro, TextMeshProUGUI or legacy UI Text on the same GameObject to
 * the string looked up by StringBagKey in LogicDataManager's StringBagStorage.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using PelbeLor.Library;

public class StringBagElement : MonoBehaviour
{
	public string StringBagKey;

	private TextMeshPro			m_targetTMPro;
	private TextMeshProUGUI		m_targetTMProUGUI;
	private UnityEngine.UI.Text	m_targetUGUIText;

	/// <summary>
	/// Components are cached and the text is written only once, here. Changing StringBagKey
	/// afterwards does not refresh the displayed text.
	/// </summary>
	void Start()
	{
		m_targetTMPro = GetComponent<TextMeshPro>();
		m_targetTMProUGUI = GetComponent<TextMeshProUGUI>();
		m_targetUGUIText = GetComponent<UnityEngine.UI.Text>();

		LoadFromStringBag();
	}

	void LoadFromStringBag()
	{
		if (m_targetTMPro != null)
			m_targetTMPro.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(StringBagKey);

		if (m_targetTMProUGUI != null)
			m_targetTMProUGUI.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(StringBagKey);

		if (m_targetUGUIText != null)
			m_targetUGUIText.text = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(StringBagKey);
	}

	/// <summary>
	/// Does a fresh lookup on each call, using the current key rather than whatever text was
	/// written in Start.
	/// </summary>
	public string GetString()
	{
		return TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(StringBagKey);
	}
}
