/*
 * Shows the stored user ID and auth code in two text fields and lets each be copied to the
 * clipboard through UniClipboard. After each copy, an OK message popup shows the notice title and
 * the copied message from the string bag. The fields are filled once in Start, so later changes to
 * the user data are not shown. Open and Close only toggle the panel's active state.
 */
using UnityEngine;
using PelbeLor.Library;
using TMPro;

public class AccountInfoPanel : MonoBehaviour 
{
    [SerializeField] private TextMeshProUGUI m_accountIDText;
    [SerializeField] private TextMeshProUGUI m_authCodeText;

	public void Start() 
    {
        m_accountIDText.text = TMonoSingleton<UserManager>.Instance.UserProperty.userID;
        m_authCodeText.text = TMonoSingleton<UserManager>.Instance.UserProperty.userPW;
    }

    public void CopyAccountID()
    {
        // The copy takes the text as shown, which is the value read in Start.
        UniClipboard.SetText(m_accountIDText.text);
        UIMessagePopUp go = TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp;

        // If the popup cannot be opened, the text is still copied and only the message is skipped.
        if (go != null)
        {
            go.SetMassegePopUp(
                BPMessageType.kOk,
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_clipboardcopied"),
                "Ok", "Cancel", "No", true);
        }

    }

    public void CopyAuthCode()
    {
        UniClipboard.SetText(m_authCodeText.text);
        UIMessagePopUp go = TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp;

        if (go != null)
        {
            go.SetMassegePopUp(
                BPMessageType.kOk,
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"),
                TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_clipboardcopied"),
                "Ok", "Cancel", "No", true);
        }
    }

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
