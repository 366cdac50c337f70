/*
 * Lists the supported languages as toggles and applies the chosen one. Initialize finds the
 * content list and has to run before the other methods. ToggleLanguage records a pending pick,
 * ApplyLanguage commits it to the string bag and RevertLanguage drops it.
 */
using UnityEngine;
using UnityEngine.UI;

using BPClient.Logic;

public class LanguagePanel : MonoBehaviour 
{
    private ToggleGroup m_toggleGroup;

    private GameObject m_contents;

    private SupportLanguage m_toggledLanguage;

    [SerializeField]
    private GameObject m_japanLanguage;

    public void Initialize()
    {
        // Every child under this path needs a LanguageContent, because SetCurrentLanguage reads
        // one from each child.
        Transform contentTransform = transform.Find("Panel/Scroll View/Viewport/Content");
        m_contents = contentTransform.gameObject;

        m_toggleGroup = GetComponent<ToggleGroup>();

        if (StringBagStorage.IsJapanLanguageEnabled)
        {
            m_japanLanguage.SetActive(true);
        }
        else
        {
            m_japanLanguage.SetActive(false);
        }

        SetCurrentLanguage();
    }

    public void SetCurrentLanguage()
    {
        foreach (Transform child in m_contents.transform)
        {
            LanguageContent languageContent = child.GetComponent<LanguageContent>();
            
            // Only the entry that matches the current language is turned on.
            if (languageContent.m_language == LogicDataManager.Instance.StringBagStorage.CurrentLanguage)
            {
                languageContent.SetToggle(true);
            }
            else
            {
                languageContent.SetToggle(false);
            }
        }
    }

    public void ToggleLanguage(LanguageContent toggledContent)
    {
        // Off events are ignored, so when the group moves the check to another entry the pending
        // pick follows the entry that was turned on.
        if (toggledContent.IsOn())
        {
            m_toggledLanguage = toggledContent.m_language;
        }
    }

    public bool ApplyLanguage()
    {
        // Returns false and changes nothing when the pick equals the current language.
        if (m_toggledLanguage == LogicDataManager.Instance.StringBagStorage.CurrentLanguage)
        {
            return false;
        }
        
        LogicDataManager.Instance.StringBagStorage.ChangeLanguage(m_toggledLanguage);
        return true;
    }

    public void RevertLanguage()
    {
        m_toggledLanguage = LogicDataManager.Instance.StringBagStorage.CurrentLanguage;
    }
}
