/*
 * Keeps a scene's UI screens and popups in one singleton. InitUI resolves each screen listed in
 * the scene data under the "UI Root" object, registers it by UIType and calls Initialize on each
 * one; it must run before Open, GetUI or the touch and loading overlays are used. Open pushes a
 * history entry that closedEvent pops whenever a UIBase closes, and the entry beneath is then
 * displayed again with its stored screen index. A separate popup list drives the back-key order,
 * the pause-popup rule and a dimming background that LateUpdate fades in and out. Helpers cover
 * the iPhone X margin, canvas reference resolutions, error messages, toasts and a random rating
 * prompt.
 */
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : PelbeLor.Library.TMonoSingleton<UIManager>
{
    /// <summary>
    /// One history entry holds the UI that Open showed and the screen index it was displayed with,
    /// so closedEvent can display it the same way again once the entries above it are gone.
    /// </summary>
    [Serializable]
    private class UIHistoryData
    {
        public IUI ui;
        public int uiScreenType;

        public UIHistoryData(IUI ui, int uiScreenType)
        {
            this.ui            = ui;
            this.uiScreenType = uiScreenType;
        }

        public void SetUIScreenType(int index)
        {
            this.uiScreenType = index;
        }
    }
    //==============================================


    public const int     kHeightScreen       = 1334;
    /// <summary>
    /// The portrait reference resolution is 750 wide by 1334 high. SetCanvasScaleOrientation swaps
    /// the pair for landscape, and setResolutionMargin measures screens taller than 1334/750 ≈
    /// 1.7787 against it.
    /// </summary>
    public const int     kWidthScreen        = 750;

    /// <summary>
    /// CheckIphoneXTransform applies these offsets in local units: top elements move down by 88 and
    /// bottom elements move up by 68.
    /// </summary>
    public const float   kIphoneXTopMargin   = 88f;
    public const float   kIphoneXBottomMargin = 68f;

    private CanvasScaler mMainCanvasScaler = null;

    private Transform mUIRoot = null;
    //  UIType to UI
    private Dictionary<UIType, IUI>  mUIDict  = null;
    //  All UIs
    private List<IUI> mUIList = null;
    //  Popups to open
    private List<IUI> mPopupList = null;

    /// <summary>
    /// This dimming image sits behind popups. LateUpdate fades its alpha up to 0.4 while any popup
    /// is listed and back to zero when none are.
    /// </summary>
    private Image mPopUpTouchDisableBackground = null;

    /// <summary>
    /// Full-screen blockers under the UI root. TouchDisable and TouchEnable toggle the first and
    /// OnLoadingActive toggles the second; while the second is active the back key is ignored.
    /// </summary>
    private GameObject mTouchDisabledBack   = null;
    private GameObject mNetworkLoadingBack  = null;

    private RawImage mBlurRawImage = null;

    private UIToastMessage m_toastMessage = null;

    public string StoreURL;

    //==============================================
    //  Resolution Margine
    //==============================================
    private float m_resolutionMargin = 0f;
    public float ResoultionMargin { get { return m_resolutionMargin; } }
    /// <summary>
    /// True only on the iPhone player when setResolutionMargin found a screen taller than the
    /// reference aspect.
    /// </summary>
    public bool IsIphoneX { get { return Application.platform == RuntimePlatform.IPhonePlayer && ResoultionMargin > 0f; } }

    /// <summary>
    /// The lists must be created here before InitUI, AddUI or any closed event uses them. The
    /// closed-event subscription is what pops the history, and Destroy removes it along with the
    /// back-key handler.
    /// </summary>
    public override void Initialize()
    {
        mUIList       = new List<IUI>();
        mUIDict       = new Dictionary<UIType, IUI>();
        mPopupList    = new List<IUI>();
        m_uiHistoris = new List<UIHistoryData>();

        setResolutionMargin();

        SystemManager.Instance.OnBackPressedCallback           += this.OnBackPressed;
        SystemManager.Instance.SetOnApplicationPauseCallback( OnApplicationPauseCallback );

        UIBase.ClosedEvent += closedEvent;
    }

    public override void Destroy()
    {
        SystemManager.Instance.OnBackPressedCallback           -= this.OnBackPressed;

        UIBase.ClosedEvent -= closedEvent;
    }

    /// <summary>
    /// Calls Dispose on each registered UI and empties all three lists and the history, so GetUI
    /// returns null until InitUI or AddUI registers screens again.
    /// </summary>
    public void DisposeUIs()
    {
        foreach (var ui in mUIList)
        {
            ui.Dispose();
        }

        mUIList.Clear();
        mUIDict.Clear();
        mPopupList.Clear();

        m_uiHistoris.Clear();
    }
    //==============================================

    private bool   m_initialized = false;
    public  bool Initialized
    {
        get { return m_initialized; }
    }

    [SerializeField]
    private List<UIHistoryData> m_uiHistoris;

    public void InitUI()
    {
        SceneType ct = SceneManager.Instance.CurrentScene;

        //  Init UI
        var sceneData = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.SceneDataStorage.SceneDataDict[ct];
        // A scene with no listed UIs returns here and leaves the root, the lists and Initialized
        // unchanged.
        if (0 == sceneData.uiList.Count)
            return;

        mUIRoot = GameObject.Find("UI Root").transform;

        mUIList.Clear();
        mUIDict.Clear();

        foreach (var uiData in sceneData.uiList)
        {
            // The component type name is the last path segment. For example, an entry
            // "Canvas/PanelA" looks up the component named "PanelA" on that transform.
            string[] component      = uiData.Value.Split('/');
            string componentStr     = component[component.Length - 1];

            var uiTransform = mUIRoot.Find(uiData.Value);

            // Paths not found under the root are skipped without error, and so are transforms
            // without that component.
            if (null == uiTransform)
                continue;

            var ui = (IUI)uiTransform.GetComponent(componentStr);

            if (null == ui)
            {
                continue;
            }

            mUIList.Add(ui);
            // Dictionary.Add throws if the scene data lists the same UIType twice.
            mUIDict.Add(uiData.Key, ui);
        }

        // Initialize runs only after every screen is registered, so one UI's Initialize can
        // already fetch another through GetUI.
        foreach (var ui in mUIList)
        {
            ui.Initialize();
        }

        if (null != mUIRoot)
        {
            mPopUpTouchDisableBackground = mUIRoot.Find("CanvasPopUp/PopUpTouchDisableBackground").GetComponent<Image>();
            mUIRoot.Find("CanvasOverUI").gameObject.SetActive(true);
            mTouchDisabledBack   = mUIRoot.Find("CanvasOverUI/AlphaTouchDisabled").gameObject;
            mNetworkLoadingBack  = mUIRoot.Find("TopmostCanvas/UINetworkWait").gameObject;


            var canvas = this.mUIRoot.Find("TopmostCanvas");

            var toast = canvas.Find("UIToastMessage");
            // An existing toast under the topmost canvas is reused. Otherwise one is built from
            // the Resources prefab and parented with worldPositionStays false, so it keeps the
            // prefab's local layout.
            if ( null == toast )
            {
                GameObject prefab = GameObject.Instantiate( Resources.Load<GameObject>("Prefabs/UI/UIToastMessage") ) as GameObject;
                prefab.name = "UIToastMessage";

                prefab.transform.SetParent(canvas, false);
                
                m_toastMessage = prefab.GetComponent<UIToastMessage>();
            }
            else
                m_toastMessage = toast.GetComponent<UIToastMessage>();

            // The network wait overlay starts hidden after InitUI.
            mNetworkLoadingBack.SetActive(false);
        }

        initMainCanvasScaler();

        m_initialized   = true;
    }

    /// <summary>
    /// Registers a UI created outside InitUI. Like InitUI, it throws on a duplicate UIType, and it
    /// does not call Initialize.
    /// </summary>
    public void AddUI( IUI newUI, UIType type )
    {
        mUIList.Add( newUI );
        mUIDict.Add( type, newUI );
    }

    public IUI Open(UIType type, int uiScreenType = 0)
    {
        var ui = GetUI(type);
        if (null == ui)
            return null;

        //  last sibling으로 옮긴다.
        ui.Open();

        // Moving the UI to the end of mUIList makes OnBackPressed, which walks that list
        // backwards, ask it before older screens.
        mUIList.Remove(ui);
        mUIList.Add(ui);

        // Every Open pushes an entry, even for a UI already in the history; closedEvent pops one
        // entry per close.
        m_uiHistoris.Add(new UIHistoryData(ui, uiScreenType));
        ui.Display(uiScreenType);

        return ui;
    }

    public void ClearHistories(Action clearDone)
    {
        // Closes entries from the top down to index 1 and keeps the bottom entry. Each close pops
        // one entry through closedEvent.
        for (int i = m_uiHistoris.Count - 1; i > 0; i--)
        {
            m_uiHistoris[i].ui.Close();
        }
     
        // The coroutine is started by method name, so renaming waitForHistoriesCleared breaks this
        // call. The callback fires once the history has shrunk to a single entry.
        StartCoroutine("waitForHistoriesCleared", clearDone);
    }

    private IEnumerator waitForHistoriesCleared(Action clearDone)
    {
        // Polls once per frame. If the closes never bring the count down to one, clearDone is
        // never called.
        while(m_uiHistoris.Count > 1)
            yield return null;

        if ( null != clearDone ) 
            clearDone();
    }

    public void ChangeCurrentUIScreenType(int type)
    {
        // Changes the stored index of the top entry, so when screens above it close, closedEvent
        // redisplays it with the new index.
        m_uiHistoris[m_uiHistoris.GetLastIndex()].SetUIScreenType(type);
    }

    public IUI GetCurrentUI()
    {
        return m_uiHistoris[m_uiHistoris.GetLastIndex()].ui;
    }

    public IUI Close(UIType type)
    {
        // Closes by type without touching the history; the pop happens through the closed event.
        var ui = GetUI(type);
        if (null == ui)
            return null;

        ui.Close();
        return ui;
    }

    /// <summary>
    /// Removes the top entry and shows the one under it again with its stored index. If the history
    /// becomes empty, nothing is shown.
    /// </summary>
    private void closedEvent()
    {
        // Subscribed in Initialize, this runs on each UIBase.ClosedEvent and always removes the
        // last entry, whichever UI actually closed.
        m_uiHistoris.RemoveAt(m_uiHistoris.GetLastIndex());

        if (m_uiHistoris.Count == 0)
            return;

        m_uiHistoris[m_uiHistoris.GetLastIndex()].ui.Display(m_uiHistoris[m_uiHistoris.GetLastIndex()].uiScreenType);
    }

    public void OpenPopUp(IUI ui)
    {
        // Adds the popup once; a popup already listed is not added again, unlike with
        // AddPopupList.
        if( null == mPopupList.Find( (IUI x) => { return x == ui; } ) )
            mPopupList.Add(ui);
    }

    public void ClosePopUp(IUI ui, bool forceLast = false)
    {
        // Removing the popup from mUIList as well means the back key skips it until Open adds it
        // again. With no popups left, nothing is reopened; otherwise the newest is reopened unless
        // forceLast is set.
        if (mPopupList.Contains(ui))
            mPopupList.Remove( ui );

        if( mUIList.Contains( ui ) )
            mUIList.Remove( ui );

        if (mPopupList.Count == 0)
            return;

        if ( false == forceLast )
        {
            // Open Last popup
            mPopupList[mPopupList.Count - 1].Open();
        }
    }

    public void ClearPopUpList()
    {
        mPopupList.Clear();
    }

    public void CloseLastPopUp()
    {
        if (mPopupList.Count > 0)
            mPopupList[mPopupList.Count - 1].Close();
    }

    public void TouchDisable()
    {
        // Moving the blocker to the last sibling draws it over the other children of its parent.
        mTouchDisabledBack.transform.SetAsLastSibling();
        mTouchDisabledBack.SetActive(true);
    }

    public void TouchEnable()
    {
        mTouchDisabledBack.SetActive(false);
    }

    public bool IsTouchDisabled()
    {
        return mTouchDisabledBack.activeSelf;
    }

    public IUI GetUI(UIType type)
    {
        IUI t;
        mUIDict.TryGetValue( type, out t );

        return t;
    }

    public List<IUI> CloseAll()
    {
        // Closes every registered UI whose IsActive is true and returns that list.
        var list = mUIList.FindAll(( IUI x ) => { bool isActive = true; return isActive == x.IsActive(); });
        foreach( var ui in list )
        {
            ui.Close();
        }

        return list;
    }

    public void OnBackPressed()
    {
        // Before InitUI the wait overlay is null and the key is ignored. The key is also ignored
        // while the overlay is shown or a tutorial is showing.
        if( null == mNetworkLoadingBack )
            return;

        if( mNetworkLoadingBack.activeSelf || TMonoSingleton<TutorialMananger>.Instance != null && TMonoSingleton<TutorialMananger>.Instance.IsShowingTutorial )
        {
            return;
        }

        // Popups are asked newest first, then registered UIs from the end of mUIList. The first
        // handler that returns true consumes the key.
        int Length = this.mPopupList.Count;
        for( int i = Length - 1; i >= 0; --i )
        {
            if( this.mPopupList[i].OnBackPressed() )
            {
                return;
            }
        }

        int UILength = this.mUIList.Count;
        for( int i = UILength - 1; i >= 0; --i )
        {
            if( true == this.mUIList[i].OnBackPressed() )
            {
                return;
            }
        }
    }

    public void OnApplicationPauseCallback(bool pauseStatus)
    {
        // The pause popup opens only when every guard passes: game scene, fully loaded, no
        // tutorial, state Playing, input allowed and no popup listed.
        if( TMonoSingleton<SceneManager>.Instance.CurrentScene != SceneType.kGame )
            return;
        
        if( TMonoSingleton<SceneManager>.Instance.IsSceneLoadedCompletly == false )
            return;
        
        if( TMonoSingleton<TutorialMananger>.Instance.IsShowingTutorial == true )
            return;
            
        if( TMonoSingleton<GameManager>.Instance.GameState != GameState.Playing )
            return;
        
        if( TMonoSingleton<GameManager>.Instance.Inputable == false )
            return;
     
        if( null != this.mPopupList && this.mPopupList.Count > 0 )
            return;
        
        Open( UIType.kPausePopUp );
    }

    public void OnLoadingActive( bool isActive, bool isLogin = false )
    {
        if ( null != mNetworkLoadingBack )
        {
            // Moving the overlay to the last sibling before toggling puts the wait overlay on top
            // of its canvas.
            mNetworkLoadingBack.transform.SetAsLastSibling();
            mNetworkLoadingBack.SetActive(isActive);
        }
    }

    private void initMainCanvasScaler()
    {
        mMainCanvasScaler = mUIRoot.Find("Canvas").GetComponent<CanvasScaler>();
    }

    public void SetCanvasScaleOrientation(bool isLandscape)
    {
        // Landscape swaps the pair to 1334x750 and portrait uses 750x1334. Only the scaler on
        // "Canvas" found by InitUI changes.
        if (isLandscape)
        {
            mMainCanvasScaler.referenceResolution = new Vector2(kHeightScreen, kWidthScreen);
        }
        else
        {
            mMainCanvasScaler.referenceResolution = new Vector2(kWidthScreen, kHeightScreen);
        }
    }

    public void SetReferenceResolution( float height )
    {
        // GetComponentsInChildren without includeInactive returns only active scalers, so inactive
        // canvases keep their old height. Width stays 750.
        CanvasScaler [] mainCanvasScalers = mUIRoot.GetComponentsInChildren<CanvasScaler>();

        for( int i = 0; i < mainCanvasScalers.Length; ++i )
        {
            mainCanvasScalers[i].referenceResolution = new Vector2( kWidthScreen, height );
        }
    }

    private void setResolutionMargin()
    {
        var baseRatio = (float)Screen.height / (float)Screen.width;
        // Only screens taller than the reference aspect get a margin, equal to the extra height in
        // reference units. Example: 1125x2436 gives a ratio of 2.1653, and 750 × 2.1653 = 1624, so
        // the margin is 290. A 16:9 screen (1.7778) stays at zero.
        if (baseRatio > 1.78f)
        {
            m_resolutionMargin = kWidthScreen * baseRatio - kHeightScreen;
        }
    }

    /// <summary>
    /// Common UI
    /// </summary>
    /// <param name="requestTypeStr"></param>
    /// <param name="message"></param>
    /// <param name="ok"></param>
    /// <param name="retryFunc"></param>
    public void OpenErrorMessage(string requestTypeStr, string message, string ok = "", Action retryFunc = null)
    {
        // Nothing is shown when kMessagePopUp isn't registered. An empty ok falls back to the
        // localized "common.ui.ok" string. Only the Ok button shows, without the blocker, and
        // because the X type is kOk, the X button also runs the Ok callback. That callback hides
        // the blocker and then runs retryFunc.
        UIMessagePopUp messagePopup = (UIMessagePopUp)Open(UIType.kMessagePopUp);
        if (null != messagePopup)
        {
            if (ok == string.Empty)
            {
                ok = PelbeLor.Library.TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.ui.ok");
            }
            messagePopup.SetMassegePopUp( BPMessageType.kOk, requestTypeStr, message, ok, "Cancel", "No",
                                 false, 
                                () => 
                                {
                                    if (null != retryFunc)
                                    {
                                        messagePopup.OffdisabledBack();
                                        retryFunc();
                                    }
                                },
                                null, null, MessageXButtonType.kOk,false);
        }
    }

    private void LateUpdate()
    {
        // The fade runs at one alpha unit per second. From zero the dimmer reaches 0.4 in 0.4 s
        // while popups are listed; once none are, it fades back to zero over the same time and is
        // then deactivated.
        if ( mPopupList == null )
            return;

        if ( 0 == mPopupList.Count )
        {
            if (null == mPopUpTouchDisableBackground )
                return;

            if( mPopUpTouchDisableBackground.gameObject.activeSelf == true )
            {
                Color color = mPopUpTouchDisableBackground.color;

                color.a = Mathf.Max( 0.0f, color.a - Time.deltaTime );

                mPopUpTouchDisableBackground.color = color;

                if( mPopUpTouchDisableBackground.color.a <= 0.0f )
                {
                    mPopUpTouchDisableBackground.gameObject.SetActive( false );
                }
            }
        }
        else
        {
            if (null == mPopUpTouchDisableBackground)
                return;

            if( mPopUpTouchDisableBackground.gameObject.activeSelf == false )
            {
                mPopUpTouchDisableBackground.gameObject.SetActive( true ); // on
            }

            if( mPopUpTouchDisableBackground.color.a < 0.4f )
            {
                Color color = mPopUpTouchDisableBackground.color;

                color.a = Mathf.Min( 0.4f, color.a + Time.deltaTime );

                mPopUpTouchDisableBackground.color = color;
            }
        }
    }

    public void AddPopupList(IUI ui)
    {
        // Appends without a duplicate check, so a popup added twice needs two removals.
        mPopupList.Add(ui);
    }

    public bool IsPopupOpened()
    {
        // A showing tutorial counts as an open popup.
        if (TMonoSingleton<TutorialMananger>.Instance != null && TMonoSingleton<TutorialMananger>.Instance.IsShowingTutorial)
            return true;

        if (null != mPopupList && mPopupList.Count > 0)
            return true;
        else
            return false;
    }

    //==============================================
    //  Review Rating Popup
    //==============================================

    private int m_ratingPopupChance = 0;

    public void RaiseRatingPopupChance(int increaseValue)
    {
        // The chance is a percentage kept within 0 to 100; negative increments lower it.
        m_ratingPopupChance += increaseValue;
        m_ratingPopupChance = Mathf.Clamp(m_ratingPopupChance, 0, 100);
    }

    public bool CheckRatingPopup()
    {
        if (ClientDataManager.Instance.IsAlreadyRateToday())
            return false;

        // Random.Range(int, int) returns 0 to 99. A chance of 30 passes on 30 of 100 rolls, 100
        // always passes, and 0 never does.
        if (m_ratingPopupChance <= UnityEngine.Random.Range(0, 100))
            return false;

        if (mPopupList.Count > 0)
            return false;

        if (TMonoSingleton<TutorialMananger>.Instance.IsShowingTutorial)
            return false;

        IUI ui = GetUI(UIType.kRatingPopup);
        if (null == ui)
            return false;

        // Showing the prompt resets the chance and saves today's rating through ClientDataManager,
        // which the first guard checks.
        m_ratingPopupChance = 0;
        ui.Open();

        ClientDataManager.Instance.SaveRateToday();
        return true;
    }

    public void CheckIphoneXTransform(Transform uiTransform, bool isTop = true)
    {
        // Each call shifts the transform again, so calling twice for the same element doubles the
        // offset.
        if (this.m_resolutionMargin > 0 && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            float margin = isTop ? -kIphoneXTopMargin : kIphoneXBottomMargin;
            uiTransform.localPosition = new Vector3(uiTransform.localPosition.x, uiTransform.localPosition.y + margin, uiTransform.localPosition.z);
        }
    }

    public void ShowToastMessage(string message)
    {
        // Needs InitUI to have set up the toast first.
        m_toastMessage.ShowToast(message);
    }

    public void PopupDelete(UIType uType)
    {
        if (this.mPopupList != null)
        {
            // Removes only the first listed popup of that type from the popup list; the UI itself
            // is not closed.
            IUI ui = mPopupList.Find
                 (item =>
                 { return (item.GetUIType() == uType); }
                 );
            mPopupList.Remove(ui);          
        }
    }
}
