/*
 * Opens and closes the gacha probability panel and writes the four grade rates into it as percent
 * text.
 */
using UnityEngine;
using TMPro;

public class GachaProbPanel : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI m_textSGrade;
    [SerializeField]
    private TextMeshProUGUI m_textAGrade;
    [SerializeField]
    private TextMeshProUGUI m_textBGrade;
    [SerializeField]
    private TextMeshProUGUI m_textCGrade;

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void SetGrade(int s, int a, int b, int c)
    {
        // Rates are whole numbers with a percent sign added, e.g. SetGrade(1, 9, 30, 60) shows
        // "1%", "9%", "30%" and "60%".
        m_textSGrade.text = string.Format("{0}%", s);
        m_textAGrade.text = string.Format("{0}%", a);
        m_textBGrade.text = string.Format("{0}%", b);
        m_textCGrade.text = string.Format("{0}%", c);
    }
}
