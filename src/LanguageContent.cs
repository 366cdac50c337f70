/*
 * One entry in the language list: a toggle that can join a shared ToggleGroup, plus the language
 * it stands for, which the panel reads.
 */
using UnityEngine;
using UnityEngine.UI;

using BPClient.Logic;

public class LanguageContent : MonoBehaviour 
{
    /// <summary>
    /// 체크 이미지
    /// </summary>
    [SerializeField]
    private Toggle m_checkImage;

    [SerializeField]
    private Image m_flagImage;

    [SerializeField]
    private Text m_text;

    public SupportLanguage m_language;

    public void SetContent(ToggleGroup toggleGroup)
    {
        m_checkImage.group = toggleGroup;
    }

    public void SetToggle(bool value)
    {
        m_checkImage.isOn = value;
    }

    public bool IsOn()
    {
        return m_checkImage.isOn;
    }
}
