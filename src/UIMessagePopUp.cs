/*
 * A reusable message box with up to three buttons and an X button, configured by SetMassegePopUp
 * after UIManager opens it. Each button handler closes the popup before running its stored action.
 * Close sets m_inputDisable, so further taps are ignored until Open or SetMassegePopUp clears it.
 * The X button and the back key fall back to one of the three buttons, chosen by the stored
 * MessageXButtonType.
 */
using System;
using TMPro;
using UnityEngine;

public class UIMessagePopUp : UIPopupBase
{
    [SerializeField]
    private Animator m_animator;

    private Action m_actionOk;
    private Action m_actionCancel;
    private Action m_actionNo;
    private Action m_actionXbutton;

    [SerializeField]
    private GameObject m_buttonOk;
    [SerializeField]
    private GameObject m_buttonCancel;
    [SerializeField]
    private GameObject m_buttonNo;
    [SerializeField]
    private GameObject m_xButtonGo;

    [SerializeField]
    private TextMeshProUGUI m_textOk;
    [SerializeField]
    private TextMeshProUGUI m_textCancel;
    [SerializeField]
    private TextMeshProUGUI m_textNo;
    [SerializeField]
    private TextMeshProUGUI m_title;
    [SerializeField]
    private TextMeshProUGUI m_message;

    [SerializeField]
    private UnityEngine.UI.Text m_kakaoMessage;

    private MessageXButtonType m_xButtonType;

    [SerializeField]
    private GameObject m_disabledBack;


    /// <summary>
    /// Set by Close and cleared by Open and SetMassegePopUp; every click handler checks it first,
    /// so repeated taps after a close do nothing.
    /// </summary>
    private bool m_inputDisable = false;
    public override void Initialize()
    {
        m_disabledBack.SetActive( false );
    }

    public override void Dispose() {}

    public override UIType GetUIType()
    {
        return UIType.kMessagePopUp;
    }

    public override void Open()
    {
        base.Open();
        base.OpenAnimationPopup(m_animator, m_kPlayPopupHashID);
        m_inputDisable = false;
    }

    public override void Close()
    {
        ClosePopUp(m_animator, false, true);
        m_inputDisable = true;
    }

    public void SetMassegePopUp(BPMessageType mType = BPMessageType.kOk,
                                string title = "Title",
                                string message = "",
                                string buttonYesText = "Ok",
                                string buttonCancelText = "Cancel",
                                string ButtonNoText = "No",
                                bool   isOver = false,
                                Action actionOk = null, 
                                Action actionCancel = null, 
                                Action actionNo = null, 
                                MessageXButtonType xType = MessageXButtonType.kOk,
                                bool XbuttonHide = false,
                                Action actionXButton = null, // XbuttonHide 랑 사용 불가.
                                bool isKakao = false)
    {
        m_inputDisable = false;

        // Types outside these three cases leave the buttons as the previous message set them.
        switch(mType)
        {
            case BPMessageType.kOk:
                m_buttonOk.SetActive(true);
                m_buttonCancel.SetActive(false);
                m_buttonNo.SetActive(false);
            break;
            case BPMessageType.kOkAndCancel :
                m_buttonOk.SetActive(true);
                m_buttonCancel.SetActive(true);
                m_buttonNo.SetActive(false);
            break;
            case BPMessageType.kOkNoCancel :
                m_buttonOk.SetActive(true);
                m_buttonCancel.SetActive(true);
                m_buttonNo.SetActive(true);
            break;
        }

        m_xButtonGo.SetActive(!XbuttonHide);

        m_textOk.text = buttonYesText;
        m_textCancel.text = buttonCancelText;
        m_textNo.text = ButtonNoText;

        m_message.text = message;
        m_title.text = title;

        m_actionOk = actionOk;
        m_actionCancel = actionCancel;
        m_actionNo = actionNo;

        m_actionXbutton = actionXButton;
        m_xButtonType   = xType;
         
        // With isKakao, the message goes to the UI.Text field and the TextMeshPro message is
        // hidden. When that field isn't assigned, only the hiding applies.
        if (null != m_kakaoMessage)
        {
            m_kakaoMessage.text = message;
            m_kakaoMessage.gameObject.SetActive(isKakao);
        }

        m_message.gameObject.SetActive(!isKakao);

        // isOver shows the blocker behind the popup, and OffdisabledBack hides it again.
        m_disabledBack.SetActive(isOver);

        var resizer = GetComponent<UIContentSizeRebuilder>();
        if (null != resizer)
        {
            resizer.ContentResize();
        }
    }

    public void OnClickOk()
    {
        if (m_inputDisable) return;
        // The popup closes before the action runs. An action that reconfigures this popup through
        // SetMassegePopUp gets input back, because that call clears m_inputDisable.
        Close();

        if( null != m_actionOk )
            m_actionOk();
    }

    public void OnClickCancel()
    {
        if (m_inputDisable) return;
        Close();

        if( null != m_actionCancel )
            m_actionCancel();
    }

    public void OnClickNo()
    {
        if (m_inputDisable) return;
        Close();
        
        if( null != m_actionNo )
            m_actionNo();
    }

    public void OffdisabledBack()
    {
        m_disabledBack.SetActive(false);
    }

    public void OnclickXbutton()
    {
        if (m_inputDisable) return;
        // Without an X action, the press acts as the button chosen by m_xButtonType. kInvaild
        // ignores it, and any other unlisted type behaves as Ok.
        if (null == m_actionXbutton )
        {
        
            if (MessageXButtonType.kInvaild == m_xButtonType)
                return;
            else if ( MessageXButtonType.kNo    == m_xButtonType )
                this.OnClickNo();
            else if (MessageXButtonType.kCancel == m_xButtonType)
                this.OnClickCancel();
            else
                this.OnClickOk();
        }
        else
        {
            // Closes first, as the other buttons do, so the action can open another message.
            this.Close();
            m_actionXbutton();
        }
    }

    public override bool OnBackPressed()
    {
        // Not Close Popup
        if (m_xButtonGo.activeSelf == false)
            return true;
            
        OnclickXbutton();

        return true;
    }
}
