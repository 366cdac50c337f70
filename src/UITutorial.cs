/*
 * Drives the tutorial overlay: a black backdrop image, a transparent backdrop object, a text panel
 * with a character image, and an arrow or finger pointer. Initialize caches the children by path
 * and hides the text panel; Open shows the overlay, hides both pointers, fades the black backdrop
 * in if it was off and turns off the transparent one. Callers then place the pointer with
 * SetArrow, fill the panel with SetTutorialUI and reparent objects under OverUI with SetOverUI.
 * DisableTutorialTouch turns the transparent backdrop on and can fade the black one out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using PelbeLor.Library;
using BPClient.Logic;
public class UITutorial : UIBase {

    const float m_kDislabeTextPanelPos = 9999.0f;
    Transform m_tutorialOverUITrnasform;
    Transform m_TextPanel;
    TextMeshProUGUI m_textDescription;
    Image m_CharacterImage;
    Image m_touchDisableBlackBack;    
    GameObject m_alphaDisableTouchBack;
    Transform m_arrowTransform;
    Transform m_FingerTransform;
    /// <summary>
    /// One-shot flag set by setColorTutorial and consumed by the next Open, which calls
    /// SetActiveDummy(true) on the game UI and then clears it.
    /// </summary>
    bool m_isColorTutorial = false;

    #region override

    public override void Initialize()
    {
        m_tutorialOverUITrnasform = transform.Find("OverUI");

        m_TextPanel = transform.Find("TextPanel");
        m_CharacterImage = transform.Find("TextPanel/PanelBack/BgGroup/CharcterImage").GetComponent<Image>();
        m_touchDisableBlackBack = transform.Find("PopUpTouchDisableBackground").GetComponent<Image>();
        m_textDescription = transform.Find("TextPanel/PanelBack/BgGroup/Text").GetComponent<TextMeshProUGUI>();
        m_alphaDisableTouchBack = transform.Find("AlphaTouchDisabled").gameObject;

        m_arrowTransform = transform.Find("Arrow");
        m_FingerTransform = transform.Find("Finger");

        m_TextPanel.gameObject.SetActive(false);


    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        m_arrowTransform.gameObject.SetActive(false);
        m_FingerTransform.gameObject.SetActive(false);

        if(false == m_touchDisableBlackBack.gameObject.activeSelf)
        {
            // Alpha is zeroed before activation so the 0.2 s fade starts from transparent; a
            // backdrop that is already active keeps its alpha and gets no second fade.
            m_touchDisableBlackBack.canvasRenderer.SetAlpha(0.0f);
            m_touchDisableBlackBack.gameObject.SetActive(true);
            m_touchDisableBlackBack.CrossFadeAlpha(1.0f, 0.2f, false);
        }        

        m_alphaDisableTouchBack.SetActive(false);
                
        if (m_isColorTutorial)
        {
            var gameUi = (UIGame)PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
            if (gameUi != null)
            {
                gameUi.SetActiveDummy(true);
            }

            m_isColorTutorial = false;
        }
    }

    /// <summary>
    /// isBlock is always true, so this returns true while the tutorial object is active and false
    /// otherwise.
    /// </summary>
    public override bool OnBackPressed()
    {
        bool isBlock = true;

        if (isBlock == gameObject.activeSelf)
            return true;

        return false;
    }

    public void setColorTutorial(bool isColorTutorial)
    {
        m_isColorTutorial = isColorTutorial;
    }

    #endregion

    public override void Dispose() { }

    public void SetOverUI(GameObject go)
    {
        go.transform.SetParent(m_tutorialOverUITrnasform);
    }

    public void DisableTutorialTouch(bool isEnable, bool isDisableBalckBack = false)
    {
        // With the flag set, the text panel hides at once and the black backdrop fades out; the
        // pointers are hidden in every case.
        if (isDisableBalckBack)
        {
            m_TextPanel.gameObject.SetActive(false);
            StartCoroutine(CloseTouchDisableBlackBack());
        }
            

        m_alphaDisableTouchBack.SetActive(true);
        m_arrowTransform.gameObject.SetActive(false);
        m_FingerTransform.gameObject.SetActive(false);

    }

    /// <summary>
    /// The wait matches the 0.2 s fade, so the object is deactivated only once it is fully
    /// transparent.
    /// </summary>
    IEnumerator CloseTouchDisableBlackBack()
    {
        m_touchDisableBlackBack.CrossFadeAlpha(0.0f, 0.2f, false);
        yield return Yielders.WaitForSeconds(0.2f);
        
        m_touchDisableBlackBack.gameObject.SetActive(false);
    }



    public override UIType GetUIType()
    {
        return UIType.kTutorial;
    }

    /// <summary>
    /// spriteID 1 shows the arrow and 2 the finger; any other value shows neither but both are
    /// still moved and rotated.
    /// </summary>
    public void SetArrow(Vector3 pos, Tutorial.ArrowDirection aType, int spriteID)
    {
        if(spriteID == 1)
        {
            m_arrowTransform.gameObject.SetActive(true);
        } else if(spriteID == 2)
        {
            m_FingerTransform.gameObject.SetActive(true);
        }
        m_arrowTransform.position = pos;

        // A direction not listed here leaves the arrow's previous rotation in place.
        switch (aType)
        {
            case Tutorial.ArrowDirection.kDown:
                m_arrowTransform.localRotation = Quaternion.Euler(0, 0, 90);
                break;

            case Tutorial.ArrowDirection.kUp:
                m_arrowTransform.localRotation = Quaternion.Euler(0, 0, -90);
                break;
            
            case Tutorial.ArrowDirection.kLeft:
                m_arrowTransform.localRotation = Quaternion.Euler(0, 0, 0);
                break;

            case Tutorial.ArrowDirection.kRight:
                m_arrowTransform.localRotation = Quaternion.Euler(0, 0, 180);
                break;

            case Tutorial.ArrowDirection.kBlock:
                m_arrowTransform.localRotation = Quaternion.Euler(0, 0, -45);
                break;
        }
        // The finger copies the arrow's placement, so both pointers always share one position and
        // rotation.
        m_FingerTransform.position = m_arrowTransform.position;
        m_FingerTransform.localRotation = m_arrowTransform.localRotation;
    }
    
   

    public void SetTutorialUI(TutorialData tData)
    {

        // A TextPanelPos of 0 means no text panel for this step.
        if (0 != tData.TextPanelPos)
        {
            Vector3 pos = Vector3.zero;
            // 화면 높이에 해당되는 픽셀은 UI SCALE에 따라 다를수 있으므로 화면 비율을 맞춰줍니다.
            pos.y = tData.TextPanelPos + PelbeLor.Library.TMonoSingleton<UIManager>.Instance.ResoultionMargin / 2.0f;
            m_TextPanel.GetComponent<RectTransform>().anchoredPosition = pos;
            // 튜토리얼 기본 텍스트 설정
            
            m_TextPanel.gameObject.SetActive(true);
            // The description is looked up by DescriptionID from the string storage each time a
            // step is shown.
            m_textDescription.text = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(tData.DescriptionID);

        }
        else
        {
            m_TextPanel.gameObject.SetActive(false);
        }



    }


    



}
