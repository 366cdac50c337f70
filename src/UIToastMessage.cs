/*
 * Shows a toast by setting its text and forcing the text and background layouts to rebuild at
 * once, so the background fits the new message.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIToastMessage : MonoBehaviour
{
    [SerializeField] Text m_text;
    [SerializeField] ContentSizeFitter m_textSizeFilter;
    [SerializeField] ContentSizeFitter m_backSizeFilter;        
    
    public void ShowToast(string message)
    {
        // The text fitter is rebuilt before the background one so the background sizes around the
        // already-resized text.
        gameObject.SetActive(false);

        // 메시지 세팅
        m_text.text = message;

        m_textSizeFilter.SetLayoutVertical();
        m_textSizeFilter.SetLayoutHorizontal();
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_textSizeFilter.transform as RectTransform);

        m_backSizeFilter.SetLayoutVertical();
        m_backSizeFilter.SetLayoutHorizontal();
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_backSizeFilter.transform as RectTransform);

        gameObject.SetActive(true);
    }
}
