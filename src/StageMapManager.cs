/*
 * Drives the vertically scrolling stage map. It keeps a pooled window of map sections, each
 * kMapHeight tall, loaded around the scroll position, places the player's icon and friend and NPC
 * icons on stage spots, and sequences the popups shown on the map. Initialize must run first,
 * because it finds the pivots and builds the pool that everything else uses. LoadStageMap and
 * UpdateStageMaplist jump to a stage through SetMapStagePos, which rebuilds the whole window;
 * drags and stagePositionMove feed SetTranslateStageMap, which slides the window when an unloaded
 * section comes into view. After a clear, StartStageMapAni chains the cloud opening, the icon walk
 * and myIconMoveToEnd, which picks the next popup and turns touch back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElneFen.Data;
using ElneFen.Logic;
using BPProtocol;
using PelbeLor.Library;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class StageMapManager : TMonoSingleton<StageMapManager>
{
    /// <summary>
    /// Height of one map section in map units. A scroll position y falls in section (int)(y /
    /// kMapHeight), so y 5000 lies in section 2, and section i starts at i * 2048.
    /// </summary>
    public const float kMapHeight = 2048f;

    public const int kStageMaxValue = 15;

    public const int kMaxMapCount = 30;

    /// <summary>
    /// Reference camera half-height, compared with Camera.main.orthographicSize in LoadStageMap to
    /// place the cloud end pivot.
    /// </summary>
    float m_kBasicCameraSize = 538.2713f;

    Transform m_mapContollerTrans;

    public float LandscapeMarginPosY = 486f;

    private ObjectPool<StageMap> m_stageMapPool;

    /// <summary>
    /// Number of sections kept loaded at once, which is also the width of the window built by
    /// SetMapStagePos and SetTranslateStageMap; Initialize lowers it to 5 on low-memory devices.
    /// </summary>
    public int m_stageMapPoolSize = 7;

    MainSceneInput m_stageMapInput;

    public Sprite[] RoadPoints;
    public Sprite[] RoadLines;

    Transform m_myIconTrans;

    List<MapUserCharIcon> m_friendMapUserIconList = new List<MapUserCharIcon>();
    bool m_isFirstClearLoad;
    /// <summary>
    /// Section index from the previous SetTranslateStageMap call, compared with the new one to tell
    /// the scroll direction.
    /// </summary>
    int m_preMapIndex;
    /// <summary>
    /// Section currently being loaded; both loading loops overwrite it as they go.
    /// </summary>
    int m_acvtiveMapIndex;

    // 유저 정보와 맵 
    Dictionary<int, MapUserCharIcon> m_mapUserCharIconDict;

    // 맵배경 큰 문구 닫고 여는 내부 정보
    bool m_isActiveMapOpenAni;
    /// <summary>
    /// Section whose cloud cover opens after a clear, set by SetMapBgClearStageInfo to the section
    /// after the one just completed.
    /// </summary>
    int m_openCloudMapIndex;

    // 보너스 스테이지 정보
    bool m_isOpenBonusStageNow;
    /// <summary>
    /// Whether the bonus star threshold was already met when the stage was entered, so leaving it
    /// can detect the crossing.
    /// </summary>
    bool m_isOpenEnterBonusStage;
    /// <summary>
    /// Bonus key of the last stage checked, also used by OpenBonusStageAlert as a 1-based section
    /// number.
    /// </summary>
    int m_openedBonusStageNum;

    // 맵 정보 Resource에서 불러오기
    private const string m_kStageMapBGPath = "StreamingAssets/BG/{0}";

    // 맵 정보 불러올 Sprite 정보
    List<string> m_preLoadStageMapList;

    // 로딩 체크 변수
    bool m_isLoadingMap;

    // 아래 서드 터치 활성화 체크 변수
    float m_preStageMapPoxY;
    /// <summary>
    /// Scroll position at which SetTranslateStageMap last rebuilt the window; Initialize resets it
    /// to -1000.
    /// </summary>
    float m_changedStageMapPosY = -1000;

    /// <summary>
    /// Section under the current scroll position, recomputed by SetTranslateStageMap and
    /// SetMapStagePos.
    /// </summary>
    public int CurrentStageMapIndex = -1;
    /// <summary>
    /// LastClearedStage seen at the previous LoadStageMap; -1 means there is no baseline, so no
    /// first-clear animation fires until first login sets it to 0.
    /// </summary>
    int m_preLastStageNum = -1;

    /// <summary>
    /// PlayerPrefs key whose value 1 marks the new-user reward popup as already shown on this
    /// device.
    /// </summary>
    const string m_kShowNewUserRewardKey = "m_kShowNewUserRewardKey";

    UIMainState m_uimain = null;

    /// <summary>
    /// True until the first StartStageMapAni without a pending clear runs the startup popup chain;
    /// ResetFirstRuntime arms it again.
    /// </summary>
    bool m_firstRuntime = true;

    /// <summary>
    /// Lets the heart-sending check in the startup chain run only once per instance of this
    /// manager.
    /// </summary>
    bool m_isShowAbleSendHeartPopup = true;

    /// <summary>
    /// Offset added to the scroll position when SetMapStagePos computes CurrentStageMapIndex.
    /// </summary>
    const float m_kTransStep = 350f;
    
    /// <summary>
    /// Last section index of a window being loaded by a scroll; -1 means no scroll load is pending,
    /// which ends the wait in loadingScrollMapEnd.
    /// </summary>
    public int LastScollLoadingIndex = -1;        

    #region Initialize / Destroy / Setting

    /// <summary>
    /// Finds the map pivot and icon pivot, disables input until LoadStageMap has placed the map,
    /// sizes the pool for the device and creates the empty icon dictionary and pool.
    /// </summary>
    public override void Initialize()
    {
        // The pivots are found by name, so the scene must contain StageMapPivot with a MYIconPivot
        // child, or these lines throw.
        m_mapContollerTrans = GameObject.Find("StageMapPivot").transform;
        m_myIconTrans = m_mapContollerTrans.Find("MYIconPivot");
        // Pushes the icon one unit along -z; setMyIconStagePos keeps the same offset when it snaps
        // the icon.
        m_myIconTrans.localPosition += Vector3.back;

        m_stageMapInput = m_mapContollerTrans.GetComponent<MainSceneInput>();
        m_stageMapInput.enabled = false;

        // 맵배경 최대 및 최소 위치 체크 값 초기화 및 현재 맵 클리어 정보 내려 받기
        m_changedStageMapPosY = -1000;
        m_stageMapPoolSize = SystemManager.Instance.IsLowMemoryDevice ? 5 : m_stageMapPoolSize;

        m_acvtiveMapIndex = m_preMapIndex;
        m_preStageMapPoxY = 0f;

        m_preLoadStageMapList = new List<string>();

        // Section holding the highest playable stage; GetStageMapIndex returns {section, slot}.
        m_preMapIndex = GetStageMapIndex(ClientDataManager.Instance.MaxPlayAbleStage)[0];
        if (m_preMapIndex > 0)
        {
            m_acvtiveMapIndex--;
        }

        // 사진 정보
        m_mapUserCharIconDict = new Dictionary<int, MapUserCharIcon>();

        // The first lambda treats a map whose GameObject is inactive as free. The factory
        // instantiates the StageMap prefab under the map pivot and initializes it, and the last
        // lambda destroys the GameObject.
        m_stageMapPool = (new ObjectPool<StageMap>(m_stageMapPoolSize, x => !x.gameObject.activeSelf,
            () =>
            {
                var stageMap = Instantiate(ResourceManager.Instance.Load<GameObject>("Prefabs/StageMap/StageMap"));
                stageMap.transform.SetParent(m_mapContollerTrans);
                var obj = stageMap.GetComponent<StageMap>();
                obj.Initialize();
                return obj;
            }
            , x =>
            {
            }
            , x =>
            {
                Destroy(x.gameObject);
            }
        ));
    }

    public override void Destroy()
    {

    }
    #endregion Initialize / Destroy / Setting

    //맵불러올 맥스 조건설정.
    public void ResetPreLastStageNum()
    {
        // -1 clears the baseline, so the next LoadStageMap sees no first clear unless it is the
        // first login.
        m_preLastStageNum = -1;
    }

    #region Load / Set Stage Map / Move Prefab / Create MyCharacter

    /// <summary>
    /// Prepares the map on entering the scene. It decides whether a first-clear animation is due,
    /// places the cloud end, waits for the window around the focus stage to load, then places the
    /// icons and enables input.
    /// </summary>
    public IEnumerator LoadStageMap()
    {
        // In normal play the map focuses on the stage just played; in any other play type it
        // focuses on the highest playable stage.
        var focusStageNum = StageManager.Instance.CurrentStageType == PlayType.NORMAL
            ? ClientDataManager.Instance.CurrentPlayingStage
            : ClientDataManager.Instance.MaxPlayAbleStage;

        // On the first login the baseline becomes 0, so any cleared stage counts as a first clear.
        if (LoginManager.Instance.isFirstLogin && m_preLastStageNum == -1)
        {
            m_preLastStageNum = 0;
        }

        // True when LastClearedStage grew since the last load, for example baseline 11 and now 12;
        // StartStageMapAni then plays the clear sequence.
        m_isFirstClearLoad = m_preLastStageNum >= 0 && ClientDataManager.Instance.LastClearedStage > m_preLastStageNum;
        m_preLastStageNum = ClientDataManager.Instance.LastClearedStage;

        // The cloud end sits twice the gap between the reference size and the camera half-height
        // below MaxHeight; a camera size of 500 gives about 76.5.
        float cloudEndMargin = (m_kBasicCameraSize - Camera.main.orthographicSize) * 2;
        m_mapContollerTrans.Find("CloudEndPivot").localPosition = new Vector3(0, m_stageMapInput.MaxHeight - cloudEndMargin, 0);
        // isSceneChanged is true here, so SetMapStagePos does not touch m_uimain, which is only
        // fetched further down.
        yield return StartCoroutine(SetMapStagePos(focusStageNum, true, true));

        NPCManager.Instance.CheckStageMapIndex();
        setCurrentBgPos();
        setMyIconStagePos();
        setIconsImages();

        m_uimain = UIManager.Instance.GetUI(UIType.kMainState) as UIMainState;

        m_stageMapInput.enabled = true;

        yield break;
    }

    /// <summary>
    /// After a first clear, puts the icon on the stage just played and, one second later with touch
    /// disabled, starts ApplyUserStageBg, which leads to the walk and myIconMoveToEnd. Otherwise it
    /// runs the startup popups once, and afterwards at most one of tutorial, bonus alert or special
    /// offer, in that order.
    /// </summary>
    public void StartStageMapAni()
    {
        // 여기는 처음시작 애니가 없다면 시작 잠금 해제 처리를 해준다.
        if (m_isFirstClearLoad)
        {
            m_isFirstClearLoad = false;
            // Starting from the stage just played makes the later walk in setMyIconStagePos end on
            // the newly unlocked stage.
            m_myIconTrans.localPosition = getStagePos(ClientDataManager.Instance.CurrentPlayingStage) + Vector3.back;
            // Touch stays off while the clear sequence starts; myIconMoveToEnd and
            // OpenBonusStageAlert call TouchEnable.
            UIManager.Instance.TouchDisable();
            StartCoroutine(BPUtillity.SleepEndEvent(()=>
            {
                ApplyUserStageBg();
            }, 1f));
        }
        else
        {
            if (m_firstRuntime)
            {
                m_firstRuntime = false;
                StartCoroutine(showFristRuntimePopupEvents());
            }
            else
            {
                if (TutorialMananger.Instance.CheckTutorial(ClientDataManager.Instance.MaxPlayAbleStage, Tutorial.CheckType.kBeforeStagePopup))
                {
                    TutorialMananger.Instance.ShowTutorial(false);
                    return;
                }

                if (m_isOpenBonusStageNow)
                {
                    m_isOpenBonusStageNow = false;
                    StartCoroutine(OpenBonusStageAlert());
                    return;
                }

                if (SpecialOfferManager.Instance.IsShowSpecialOffer)
                {
                    UIManager.Instance.Open(UIType.kSpecialOffer);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Called with the scroll position, which is the negated pivot y, whenever the map moves. When
    /// the section changes and the next section in the scroll direction is not pooled, it disables
    /// sections behind, starts loading a new window ahead and shows the loading overlay until the
    /// loads finish.
    /// </summary>
    public void SetTranslateStageMap(float posY)
    {
        // Truncating division by kMapHeight: posY 4500 gives section 2.
        CurrentStageMapIndex = posY >= m_preStageMapPoxY
                ? (int)((posY) / kMapHeight)
                : (int)((posY) / kMapHeight);
        
        if (m_uimain != null)
        {
            // Shows the find-me control when the icon is more than 667 units from the scroll
            // position.
            m_uimain.SetActiveFindMe(Mathf.Abs(m_myIconTrans.localPosition.y - posY) > 667);
        }

        if (m_preMapIndex != CurrentStageMapIndex)
        {
            if (Mathf.Abs(m_changedStageMapPosY - posY) < 0)
            {
                return;
            }

            m_changedStageMapPosY = posY;

            // Scrolling down checks the section just entered; scrolling up checks the one above
            // it, so previous 3 and current 4 check section 5.
            var tempTarget = CurrentStageMapIndex < m_preMapIndex
                ? CurrentStageMapIndex
                : CurrentStageMapIndex + 1;
            var findMap = m_stageMapPool.m_objectPoolList.Find(x => x.StageMapIndex == tempTarget);

            if ((null == findMap))
            {
                // d is the direction the window grows. tempIndex sets its first section: current -
                // 1 when scrolling up, current + 2 when scrolling down.
                var d = CurrentStageMapIndex < m_preMapIndex
                    ? -1
                    : 1;
                var tempIndex = CurrentStageMapIndex < m_preMapIndex
                    ? 2
                    : -1;

                // Last section of the window. With a pool of 7, scrolling up to 5 gives window
                // 4..10 and so 10; scrolling down to 5 gives window 7..1 and so 1. The value is
                // then clamped to existing sections.
                LastScollLoadingIndex = m_acvtiveMapIndex = (CurrentStageMapIndex + tempIndex) + (m_stageMapPoolSize - 1) * d;
                if (LastScollLoadingIndex < 0)
                {
                    LastScollLoadingIndex = 0;
                }
                else if (LastScollLoadingIndex >= StageManager.Instance.MapMaxIndex)
                {
                    LastScollLoadingIndex = StageManager.Instance.MapMaxIndex - 1;
                }

                //입력 멈춤.
                StartCoroutine(loadingScrollMapEnd());

                if (m_acvtiveMapIndex < 0)
                {
                    m_acvtiveMapIndex = 0;
                }

                // Sections behind the window start are released: below current - 1 when scrolling
                // up, above current + 2 when scrolling down.
                var findList = d > 0
                    ? m_stageMapPool.m_objectPoolList.FindAll(z => z.StageMapIndex < CurrentStageMapIndex + tempIndex)
                    : m_stageMapPool.m_objectPoolList.FindAll(y => y.StageMapIndex > CurrentStageMapIndex + tempIndex);

                foreach (var target in findList)
                {
                    target.DisableMap();
                }

                // Stays true only if every section in the window was already pooled or out of
                // range; the pending marker is then cleared at once.
                var isAllLoaded = true;
                for (int i = 0; i < m_stageMapPoolSize; i++)
                {
                    // Walks start, start + d and so on; indices outside 0..MapMaxIndex-1 are
                    // skipped, so near either end the window is shorter.
                    m_acvtiveMapIndex = (CurrentStageMapIndex + tempIndex) + i * d;

                    if (m_acvtiveMapIndex >= 0 && m_acvtiveMapIndex < StageManager.Instance.MapMaxIndex &&
                        null == m_stageMapPool.m_objectPoolList.Find(y => y.StageMapIndex == m_acvtiveMapIndex))
                    {
                        var x = m_stageMapPool.PopObject();
                        // Each load runs as its own coroutine with the scroll flag set; this
                        // method does not wait for them.
                        StartCoroutine(x.SetStageMap(m_acvtiveMapIndex, true));
                        isAllLoaded = false;
                    }
                }

                if (isAllLoaded)
                {
                    LastScollLoadingIndex = -1;
                }
            }

            // Stored after any reload so the next call compares against this section.
            m_preMapIndex = CurrentStageMapIndex;
        }
        m_preStageMapPoxY = posY;
    }

    /// <summary>
    /// Shows the loading overlay and polls each frame until LastScollLoadingIndex is -1 again, then
    /// frees unused assets and hides the overlay. It is started before the loading loop, so its
    /// first check runs while the marker is still set; if SetTranslateStageMap clears the marker at
    /// once, the overlay closes on the next frame.
    /// </summary>
    IEnumerator loadingScrollMapEnd()
    {
        UIManager.Instance.OnLoadingActive(true, false);
        while (LastScollLoadingIndex != -1)
        {
            yield return null;
        }

        StartCoroutine(unloadMemory());
        UIManager.Instance.OnLoadingActive(false, false);
    }

    /// <summary>
    /// Jumps the map to a stage and rebuilds the pooled window around it. Each section load is
    /// awaited in turn, so a caller that yields on this gets a fully loaded window. With
    /// isSceneChanged false it also calls m_uimain, which must already be set.
    /// </summary>
    public IEnumerator SetMapStagePos(int StageNum, bool isSceneChanged = false, bool isWaitSetting = false)
    {
        var pivotVec = GetMapStagePos(StageNum);
        if (pivotVec.y <= -m_stageMapInput.MaxHeight)
        {
            pivotVec.y = -m_stageMapInput.MaxHeight;
        }

        // 1024 is half of kMapHeight. Scroll 5000 with camera size 538 gives (5000 + 486) / 2048,
        // which is section 2.
        var deltaCameraY = 1024f - Camera.main.orthographicSize;

        #region 기존 정보 초기화 부분.
        var mapIndex = (int)((-pivotVec.y + deltaCameraY) / kMapHeight);

        var maxStageIndex = GetStageMapIndex(StageManager.Instance.TotalStages)[0];

        var nextMapList = new List<int>();

        var signValue = 1;

        for (int i = 0; i < m_stageMapPoolSize; i++)
        {
            // Offsets come out as 0, -1, +1, -2, +2, -3, +3, so a pool of 7 centred on section 2
            // covers 2, 1, 3, 0, 4 and 5, with -1 dropped as out of range.
            signValue = i % 2 == 0? 1 : -1;
            var check = ((i + 1)/2) * signValue;

            if (mapIndex + check >= 0 && mapIndex + check < StageManager.Instance.MapMaxIndex)
            {
                nextMapList.Add(mapIndex + check);
            }
        }

        m_mapContollerTrans.transform.localPosition = pivotVec;
        // Pooled sections not in the new window are disabled before any loading starts.
        var poolList = m_stageMapPool.m_objectPoolList.FindAll(x => !nextMapList.Contains(x.StageMapIndex));
        for (int i = 0; i < poolList.Count; i++)
        {
            poolList[i].DisableMap();
        }
        #endregion 기존 정보 초기화 부분.

        #region 새 맵로딩
        for (int i = 0; i < m_stageMapPoolSize; i++)
        {
            signValue = i % 2 == 0 ? 1 : -1;
            var index = ((i + 1) / 2) * signValue;

            if (mapIndex + index >= 0 && mapIndex + index < StageManager.Instance.MapMaxIndex)
            {
                m_acvtiveMapIndex = mapIndex + index;

                var x = m_stageMapPool.PopObject();
                if (m_acvtiveMapIndex < StageManager.Instance.MapMaxIndex &&
                    null == m_stageMapPool.m_objectPoolList.Find(y => y.StageMapIndex == m_acvtiveMapIndex))
                {
                    // Yields on each load, so sections load one after another, nearest first.
                    yield return StartCoroutine(x.SetStageMap(m_acvtiveMapIndex, false));
                }
            }
        }
        #endregion 새 맵로딩

        // The baseline for SetTranslateStageMap's direction check is the focused stage's section.
        m_preMapIndex = GetStageMapIndex(StageNum)[0];
        // Scroll position plus m_kTransStep, truncated: scroll 5000 gives (5000 + 350) / 2048,
        // which is section 2.
        CurrentStageMapIndex = (int)(((-pivotVec.y + m_kTransStep)) / kMapHeight);
        if (!isSceneChanged)
        {
            m_uimain.WorldMapLoadingEnd();
            m_uimain.SetActiveFindMe(Mathf.Abs(m_myIconTrans.localPosition.y + m_mapContollerTrans.localPosition.y) > 667); 
        }

        // Started without waiting for it.
        StartCoroutine(unloadMemory());
        yield break;        
    }

    // get StageMapPosition
    Vector3 GetMapStagePos(int StageNum)
    {
        // Stages past TotalStages are clamped to the last one. The result is the negated stage
        // height, the pivot position that brings the stage into view.
        if (StageNum > StageManager.Instance.TotalStages)
        {
            StageNum = StageManager.Instance.TotalStages;
        }

        var index = GetStageMapIndex(StageNum);
        var mapIndex = index[0];

        // The slot is 1-based, so index[1] - 1 reads the list. Stage 15 with sections of 10 and 12
        // stages gives {1, 5} and list entry 4.
        var tempP = LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack[index[0]].StagePositionYList[index[1] - 1];
        var stageGoodPos = Vector3.zero;

        // The height is section * 2048 plus the in-section y. Heights at or below -MinHeight pin
        // to -MinHeight, and heights at or above the top of the last section pin to that top.
        if (((mapIndex * kMapHeight) + tempP) <= (-m_stageMapInput.MinHeight))
        {
            stageGoodPos = new Vector3(0f , -m_stageMapInput.MinHeight, 0f);
        }
        else if (((mapIndex * kMapHeight) + tempP) >= (LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack.Count * kMapHeight))
        {
            stageGoodPos.y = (LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack.Count * kMapHeight);
        }
        else
        {
            stageGoodPos.y = (mapIndex * kMapHeight) + tempP;
        }

        // x stays 0, so the pivot only moves vertically.
        return -stageGoodPos;
    }

    public void ApplyUserStageBg()
    {
        // Runs the after-clear path of setCurrentBgPos: the cloud opening if a section was
        // completed, then the icon walk.
        setCurrentBgPos(true);
    }
    #endregion Load / Set Stage Map / Move Prefab / Create MyCharacter

    #region Internal Logic

    /// <summary>
    /// With isClear, the icon walks to the highest playable stage over 0.5 s while the map scrolls
    /// by the same distance over 0.2 s, then myIconMoveToEnd runs. Otherwise the icon snaps there.
    /// </summary>
    void setMyIconStagePos(bool isClear = false)
    {
        if (isClear)
        {
            var targetPos = getStagePos(ClientDataManager.Instance.MaxPlayAbleStage);
            var contollerPos = m_mapContollerTrans.position;

            // The map shifts down by the icon's travel: an icon going from 3000 to 3400 moves the
            // pivot from -2800 to -3200, floored at -MaxHeight.
            contollerPos.y = contollerPos.y - (targetPos.y - m_myIconTrans.localPosition.y);
            if (contollerPos.y < -m_stageMapInput.MaxHeight)
            {
                contollerPos.y = -m_stageMapInput.MaxHeight;
            }

            m_myIconTrans.Find("MyIcon/Prefab").GetComponentInChildren<Animator>().Play(AnimatorHash.Walk);
            StartCoroutine(BPUtillity.LocalPositionMove(m_myIconTrans, m_myIconTrans.localPosition, targetPos, 0.5f, () =>
            {
                myIconMoveToEnd();
            }));

            StartCoroutine(BPUtillity.LocalPositionMove(m_mapContollerTrans, m_mapContollerTrans.localPosition, contollerPos, 0.2f));
        }
        else
        {
            m_myIconTrans.localPosition = getStagePos(ClientDataManager.Instance.MaxPlayAbleStage) + Vector3.back;
        }
    }

    /// <summary>
    /// Ends the walk by switching to idle, then picks the follow-up. Within the stage range, a
    /// pending tutorial opens after 0.2 s and returns before the sound and TouchEnable; otherwise
    /// come the bonus alert, the rating popup, or the stage popup with the one-time new-user
    /// reward. Past the last stage the max-level notice opens.
    /// </summary>
    void myIconMoveToEnd()
    {
        m_myIconTrans.Find("MyIcon/Prefab").GetComponentInChildren<Animator>().Play(AnimatorHash.Idle);

        if(StageManager.Instance.TotalStages >= ClientDataManager.Instance.MaxPlayAbleStage)
        {
            if(TutorialMananger.Instance.CheckTutorial(ClientDataManager.Instance.MaxPlayAbleStage, Tutorial.CheckType.kBeforeStagePopup))
            {
                StartCoroutine(BPUtillity.SleepEndEvent(() =>
                {
                    TutorialMananger.Instance.ShowTutorial(false);
                }, 0.2f));
                return;
            }
            else if(m_isOpenBonusStageNow)
            {
                m_isOpenBonusStageNow = false;
                StartCoroutine(OpenBonusStageAlert());
            }
            else
            {
                // The rating popup replaces the stage popup; touch is re-enabled and nothing else
                // opens this time.
                if (UIManager.Instance.CheckRatingPopup())
                {
                    UIManager.Instance.TouchEnable();
                    return;
                }

                OpenStagePopup();

                // 1stage를 클리어 하고 출력되도록한다.
                if (ClientDataManager.Instance.MaxPlayAbleStage == 2 && ClientDataManager.Instance.UnlimitedLife > TimeUtility.ServerBaseUtcNow &&
                PlayerPrefs.GetInt(m_kShowNewUserRewardKey, 0) == 0)
                {
                    // The flag is stored before the popup opens, so the popup shows once per
                    // device, and only while stage 2 is the highest playable and unlimited life
                    // runs past server UTC now.
                    PlayerPrefs.SetInt(m_kShowNewUserRewardKey, 1);
                    UIManager.Instance.Open(UIType.kNewUserRewardPopup);
                }
            }

            SoundManager.Instance.PlayFX(SoundType.UIButtonTouched, false);
        } else {
            var messageAlert = UIManager.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp;
            if (messageAlert != null)
            {
                var title = LogicDataManager.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
                var message = LogicDataManager.Instance.StringBagStorage.GetString("message.notice.level.max");
                var okString = LogicDataManager.Instance.StringBagStorage.GetString("common.ui.ok");

                messageAlert.SetMassegePopUp(BPMessageType.kOk, title, message, okString, "Cancel", "No");
            }
        }
        UIManager.Instance.TouchEnable();
    }

    void myMoveBgPosEnd()
    {
        setMyIconStagePos(true);
    }

    /// <summary>
    /// Only the isClear path does any work. If SetMapBgClearStageInfo flagged a completed section,
    /// the flag is consumed, that next section's cloud opens and the walk starts; if the section is
    /// not pooled, the max-level notice opens instead. Without the flag the walk starts directly.
    /// </summary>
    void setCurrentBgPos(bool isClear = false)
    {
        if (isClear)
        {
            if (m_isActiveMapOpenAni)
            {
                m_isActiveMapOpenAni = false;
                var stageMap = m_stageMapPool.m_objectPoolList.Find(x => x.StageMapIndex == m_openCloudMapIndex);

                if (null != stageMap)
                {
                    // 내 ICON 위치
                    var targetPos = getStagePos(GetMapMaxStageNum(stageMap.StageMapIndex) - stageMap.StageCount / 2);

                    // Map 대상 위치
                    var contollerPos = m_mapContollerTrans.position;
                    var myPos = m_mapContollerTrans.position;
                    contollerPos.y = contollerPos.y - (targetPos.y - m_myIconTrans.localPosition.y);
                    if (contollerPos.y < -m_stageMapInput.MaxHeight)
                    {
                        contollerPos.y = -m_stageMapInput.MaxHeight;
                    }

                    stageMap.PlayCloudOpen();
                    myMoveBgPosEnd();
                }
                else 
                {
                    var messageAlert = UIManager.Instance.Open(UIType.kMessagePopUp) as UIMessagePopUp;
                    if (messageAlert != null)
                    {
                        var title = LogicDataManager.Instance.StringBagStorage.GetString("common.stage.bonus.notice");
                        var message = LogicDataManager.Instance.StringBagStorage.GetString("message.notice.level.max");
                        var okString = LogicDataManager.Instance.StringBagStorage.GetString("common.ui.ok");

                        messageAlert.SetMassegePopUp(BPMessageType.kOk, title, message, okString, "Cancel", "No");
                    }
                }
			} else {
				myMoveBgPosEnd();
			}
        }
    }

    /// <summary>
    /// Stage position in map coordinates: x comes from the section's list, and y is the section's
    /// list value plus section * 2048. Stages past TotalStages clamp to the last one, so
    /// TotalStages + 1 lands on the last stage.
    /// </summary>
    Vector3 getStagePos(int stageNum)
    {
        if (stageNum > StageManager.Instance.TotalStages)
        {
            stageNum = StageManager.Instance.TotalStages;
        }

        var gitem = GetStageMapIndex(stageNum);
        var gpos = new Vector3(
            LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack[gitem[0]].StagePositionXList[gitem[1] - 1],
            LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack[gitem[0]].StagePositionYList[gitem[1] - 1] +
            (gitem[0] * kMapHeight),
            0
        );
        return gpos;
    }

    /// <summary>
    /// Returns {section index, 1-based slot}. It walks sections in enumeration order summing their
    /// stage counts, and at the first section whose running total reaches stageNum it backs out
    /// that section's count. With sections of 10 and 12: stage 10 gives {0, 10}, stage 15 gives {1,
    /// 5}, and stage 23 clamps to the last section with count 22 - 11, giving {1, 12}.
    /// </summary>
    public int[] GetStageMapIndex(int stageNum)
    {
        var page = 0;
        var count = 0;

        foreach (var item in LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack)
        {
            count += item.Value.StagePositionXList.Count;

            if (stageNum <= count)
            {
                count = count - item.Value.StagePositionXList.Count;
                break;
            }

            page++;
        }

        if (page >= LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack.Count)
        {
            page = LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack.Count - 1;
            count -= LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack[page].StagePositionXList.Count - 1;
        }

        var mapPosIndex = new int[] { page, stageNum - count };
        return mapPosIndex;
    }

    // 해당 맵의 최대 스테이지 출력
    public int GetMapMaxStageNum(int mapIndex)
    {
        // Sums stage counts of sections 0..mapIndex, which is the last stage number on that
        // section: sections of 10 and 12 with mapIndex 1 give 22.
        var count = 0;
        for (int i = 0; i <= mapIndex; i++)
        {
            count += LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack[i].StagePositionXList.Count;
        }
        
        return count;
    }

    public void UpdateStageMaplist()
    {
        // The current LastClearedStage becomes the baseline, so the next LoadStageMap sees no
        // first clear; the window is then rebuilt at the highest playable stage without the UI
        // callbacks.
        m_preLastStageNum = ClientDataManager.Instance.LastClearedStage;
        StartCoroutine(SetMapStagePos(ClientDataManager.Instance.MaxPlayAbleStage, true, false));
    }

    public void SetOrientationMapPos(bool isLandscape, bool isInit)
    {
        var height = isLandscape ? LandscapeMarginPosY : 0;
        // Passes the orientation to the map input; outside initialization the icon is also
        // re-snapped to the highest playable stage.
        m_stageMapInput.setOrientationHeight(isLandscape);

        if (!isInit)
        {
            setMyIconStagePos();
        }
    }

    public void SetStageMapInput(bool enabled)
    {
        m_stageMapInput.enabled = enabled;
    }

    //바닥 아이콘 설정.
    void setIconsImages()
    {
        // Rebuilds the ground icons: the player's picture, friend and NPC icons with their draw
        // order, and the current character under the player's icon.
        m_friendMapUserIconList.Clear();
        if (SPASSNSManager.Instance.MyPlayerId != null && SPASSNSManager.Instance.MyPicture != null && SPASSNSManager.Instance.IsLogin)
        {
            // Pictures smaller than 77 px in either direction get the default sprite; larger ones
            // use the 77 × 77 block at the texture's bottom-left, at one pixel per unit, pivoted
            // at the centre.
            if (SPASSNSManager.Instance.MyPicture.width < 77 ||
                SPASSNSManager.Instance.MyPicture.height < 77)
            {
                m_myIconTrans.Find("MyIcon/IconSprite").GetComponent<SpriteRenderer>().sprite = SpriteManager.Instance.DefaultUserSprite;
            }
            else
            {
                m_myIconTrans.Find("MyIcon/IconSprite").GetComponent<SpriteRenderer>().sprite =
                    Sprite.Create(SPASSNSManager.Instance.MyPicture, new Rect(0, 0, 77, 77), new Vector2(0.5f, 0.5f), 1.0f);
            }   
        }

        var friendInfoList = ClientDataManager.Instance.GetFriendsInfoList();
        if(friendInfoList != null)
        {
            for(int i = 0; i < friendInfoList.Count; i++)
            {
                createMapUserIcon(friendInfoList[i]);
            }
        }

        // NPC 클리어 아이콘
        var npcInfo = NPCManager.Instance.GetNPCList();
        for (int i = 0; i < npcInfo.Count; i++)
        {
            createMapUserIcon(npcInfo[i]);
        }

        // Sorted by world y ascending, so the lowest icon gets sorting index 0 and higher icons
        // get larger indices.
        m_friendMapUserIconList.Sort((x, y) => x.transform.position.y.CompareTo(y.transform.position.y));
        for (int i = 0; i < m_friendMapUserIconList.Count; i++)
        {
            m_friendMapUserIconList[i].SetSortingLayer(i);
        }

        var currentCharacter = ClientDataManager.Instance.GetCurrentCharacter();
        if (currentCharacter == null)
        {
            return;
        }

        var characterData = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(currentCharacter.m_id);

        // 캐릭터 이미지 등록.
        var characterObject = SpriteManager.Instance.GetCharacterPrefab(currentCharacter.m_id);

        characterObject.transform.SetParent(m_myIconTrans.Find("MyIcon/Prefab"), false);
        characterObject.transform.localPosition = Vector3.zero;

        // 캐릭터 사이즈변경 로직-> 이벤트 캐릭터 처리
        if (characterData.type == 7 ||
            characterData.type == 8)
        {
            // Character types 7 and 8 are drawn at half scale.
            characterObject.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        }
    }

    void createMapUserIcon(FriendInfo info)
    {
        // Skips entries past the last stage and entries level with the player's last clear. It
        // also skips the two end cases where the entry's icon spot, LastClearStage + 1 clamped by
        // getStagePos, is the last stage.
        if (info.LastClearStage > StageManager.Instance.TotalStages)
        {
            return;
        }
        else if (ClientDataManager.Instance.LastClearedStage == info.LastClearStage)
        {
            return;
        }
        else if ((ClientDataManager.Instance.LastClearedStage + 1 == StageManager.Instance.TotalStages) && (info.LastClearStage == StageManager.Instance.TotalStages))
        {
            return;
        }
        else if ((ClientDataManager.Instance.LastClearedStage == StageManager.Instance.TotalStages) && (info.LastClearStage == (StageManager.Instance.TotalStages - 1)))
        {
            return;
        }

        MapUserCharIcon mapUserCharIcon;
        BPProtocol.CharacterInfo characterInfo = null;

        // Icons are keyed by LastClearStage, so several entries on the same stage share one icon
        // and the last one processed sets its content. A new icon is registered only when its
        // character info is found.
        if (!m_mapUserCharIconDict.TryGetValue(info.LastClearStage, out mapUserCharIcon))
        {
            var gobj = Instantiate(ResourceManager.Instance.Load<GameObject>("Prefabs/MapUserCharIcon"));
            gobj.transform.SetParent(m_mapContollerTrans);
            gobj.transform.localPosition = getStagePos(info.LastClearStage + 1);
            mapUserCharIcon = gobj.GetComponent<MapUserCharIcon>();
            characterInfo = info.CharacterInfos.Find(x => x.UID == info.CurrentCharacter);

            if (characterInfo == null)
            {
                return;
            }

            m_mapUserCharIconDict.Add(info.LastClearStage, mapUserCharIcon);
            m_friendMapUserIconList.Add(mapUserCharIcon);
        }

        KakaoUserInfo tempInfo;
        Texture2D tempT = null;

        // NPC or 유저로 판단
        if (info.PlatformUID != null)
        {
            // A platform id marks a real user, whose picture comes from the friends dictionary;
            // entries without one use the NPC profile texture for their character.
            SPASSNSManager.Instance.FriendsInfoDict.TryGetValue(info.PlatformUID, out tempInfo);
            tempT = tempInfo.texture;
        }
        else
        {
            tempT = SpriteManager.Instance.GetNPCProfileTexture(info.CurrentCharacter);
        }

        // Only a newly created icon looks up its character info; a reused icon passes 0 here.
        var iconID = characterInfo != null ? characterInfo.DataID : 0;
        mapUserCharIcon.SetUsercharIcon(iconID, info, tempT);
    }

    public void RefreshMyCharacterImage()
    {
        // Swaps the prefab under the player's icon for the current character's. Destroy completes
        // at frame end, so old and new children coexist for the rest of this frame.
        var currentCharacter = ClientDataManager.Instance.GetCurrentCharacter();
        if (currentCharacter == null)
        {
            return;
        }

        var characterData = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(currentCharacter.m_id);

        // 캐릭터 이미지 등록. -> 기존이미지를 지워줘야한다.
        var characterObject = m_myIconTrans.Find("MyIcon/Prefab");
        foreach (Transform child in characterObject)
        {
            Destroy(child.gameObject);
        }

        var characterObjectNew = SpriteManager.Instance.GetCharacterPrefab(currentCharacter.m_id);

        characterObjectNew.transform.SetParent(m_myIconTrans.Find("MyIcon/Prefab"), false);
        characterObjectNew.transform.localPosition = Vector3.zero;
    }

    public void SetMapBgClearStageInfo(int stageNum)
    {
        // 클리어된 마지막 스테이지 번호를 보고 구름이 나타나야한다.
        var tempMapIndex = GetStageMapIndex(stageNum);
        int tempStage = 0;
        m_openCloudMapIndex = 0;

        foreach (var data in LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack)
        {
            tempStage += data.Value.StagePositionXList.Count;

            if (tempStage <= stageNum)
            {
                m_isActiveMapOpenAni = stageNum == tempStage;

                if (m_isActiveMapOpenAni)
                {
                    m_openCloudMapIndex = data.Key + 1;
                }
            }
            else
            {
                break;
            }
        }
    }

    int getBonusStageNum(int stageNum)
    {
        // Returns the key of the first bonus entry, in dictionary order, whose
        // startStage..endStage range holds stageNum, or 0 when none does.
        foreach (var item in LogicDataManager.Instance.BonusStageDataStorage.BonusStageDataDict)
        {
            if (item.Value.startStage <= stageNum && item.Value.endStage >= stageNum)
            {
                return item.Key;
            }
        }

        return 0;
    }

    public void UpdateCurrentBonusStageStarRate(int stageNum, bool isEnter = true)
    {
        // On entering a stage, records whether the bonus threshold for its range was already met.
        // On leaving a normal stage, m_isOpenBonusStageNow becomes true only if the threshold was
        // unmet on entry and is met now, so the alert fires once, at the crossing.
        var isFull = true;
        m_openedBonusStageNum = getBonusStageNum(stageNum);
        if (isEnter)
        {
            m_isOpenEnterBonusStage = StageManager.Instance.CheckBonusStageStarRate(getBonusStageNum(stageNum));
        }
        else
        {
            if (StageManager.Instance.CurrentStageType == PlayType.NORMAL)
            {
                m_isOpenBonusStageNow = !m_isOpenEnterBonusStage && isFull == StageManager.Instance.CheckBonusStageStarRate(m_openedBonusStageNum);
            }
        }
    }
    #endregion Internal Logic

    #region External Action

    public void GetRewardEvent(RewardInfo rInfo)
    {
    }

    /// <summary>
    /// Pending event rewards come first: their popup opens and the list is cleared, so the next
    /// call reaches the stage popup. Otherwise stageNum 0 means the highest playable stage, and
    /// open popups are cleared and the stage recorded before the stage popup opens.
    /// </summary>
    public void OpenStagePopup(int stageNum = 0, PlayType pType = PlayType.NORMAL)
    {
        // 보상팝업이 뜰게 있다면...
        if (ClientDataManager.Instance.GetEventRewardInfoList != null)
        {
            var popupUI = UIManager.Instance.Open(UIType.kGetRewardPopup) as UIGetRewardPopup;
            if (popupUI != null)
            {
                popupUI.SetGetRewardInfo(ClientDataManager.Instance.GetEventRewardInfoList);
            }

            ClientDataManager.Instance.GetEventRewardInfoList = null;
        }
        else
        {
            if (stageNum == 0)
            {
                stageNum = ClientDataManager.Instance.MaxPlayAbleStage;
            }

            UIManager.Instance.ClearPopUpList();
            ClientDataManager.Instance.CurrentPlayingStage = stageNum;
            StageManager.Instance.SetCurrentStageNum(pType, stageNum);
            UIManager.Instance.Open(UIType.kStagePopup);
        }
    }

    public IEnumerator OpenBonusStageAlert()
    {
        // Bonus key n uses section n - 1. The pivot scrolls there in 0.3 s, the opening plays for
        // 1.5 s with touch disabled, then the bonus stage is selected and the stage popup opens.
        // If that section is not pooled nothing happens.
        var stageData = LogicDataManager.Instance.StageMapDataStorage.StageMapDataPack[m_openedBonusStageNum - 1];
        // The first bonus prefab position is lifted by its section offset, so bonus key 3 uses
        // section 2 and y gains 4096.
        var desPos = new Vector3(stageData.BonusPrefabXPosList[0], stageData.BonusPrefabYPosList[0] + (m_openedBonusStageNum - 1) * kMapHeight, 0f);
        var pivotDesPos = m_mapContollerTrans.position;

        var stageMap = m_stageMapPool.m_objectPoolList.Find(x => x.StageMapIndex == m_openedBonusStageNum - 1);

        if (null != stageMap)
        {
            stageMap.BonusStageIcon.PrePlaySetting();

            // The pivot is the negated height, kept between -MaxHeight and MinHeight.
            pivotDesPos.y = -desPos.y;
            if (pivotDesPos.y < -m_stageMapInput.MaxHeight)
            {
                pivotDesPos.y = -m_stageMapInput.MaxHeight;
            }
            else if (pivotDesPos.y > m_stageMapInput.MinHeight)
            {
                pivotDesPos.y = m_stageMapInput.MinHeight;
            }

            UIManager.Instance.TouchDisable();
            yield return StartCoroutine(stagePositionMove(m_mapContollerTrans, m_mapContollerTrans.localPosition, pivotDesPos, 0.3f));

            stageMap.BonusStageIcon.PlayOpenBonusAnimation();
            yield return Yielders.WaitForSeconds(1.5f);

            UIManager.Instance.TouchEnable();

            StageManager.Instance.SetCurrentStageNum(PlayType.Bonus, m_openedBonusStageNum);

            var rewardUI = UIManager.Instance.GetUI(UIType.kReward) as UIReward;
            if (rewardUI != null)
            {
                rewardUI.setRewardInfo(m_openedBonusStageNum);
            }

            UIManager.Instance.Open(UIType.kStagePopup);
        }
    }

    #region Kakao
    //웹,앱 로컬 통합 로딩
    public IEnumerator LoadBgSprite(int stageMapIndex, string fileName, SpriteRenderer renerer = null, bool isScrollLoad = true)
    {
        // Scroll loads on normal devices run without the caller waiting; all other loads stop map
        // translation and make the caller wait until the sprite is set.
        if (isScrollLoad && !SystemManager.Instance.IsLowMemoryDevice)
        {
            StartCoroutine(loadSprite(stageMapIndex, fileName, renerer, isScrollLoad));
        }
        else
        {
            m_stageMapInput.SetTranslating(false);
            yield return StartCoroutine(loadSprite(stageMapIndex, fileName, renerer, isScrollLoad));
        }
    }

    IEnumerator loadSprite(int stageMapIndex, string fileName, SpriteRenderer renderer,  bool isScrollLoad = true)
    {
        // Loads one background sprite from an asset bundle in streaming assets and assigns it to
        // the renderer if one is given. m_isLoadingMap lets one load run at a time; coroutines run
        // on the main thread and no yield sits between the check and the set, so two waiters
        // cannot both pass.
        fileName = fileName.ToLower();

        while (m_isLoadingMap)
        {
            yield return null;
        }
        
        m_isLoadingMap = true;

        string filePath;

        // Android streaming assets live inside the APK and are read through a jar:file URL under
        // assets/BG; other platforms use a file URL into streamingAssetsPath.
        if (Application.platform == RuntimePlatform.Android) {
            // Android - read file
            filePath = "jar:file://" + Application.dataPath + "!/assets/BG/" + fileName;
        }
        else {
            // Intel Mac OS, iOS, webplayer  (IGNORED iPhone, iPad)
            filePath = "file://" + System.IO.Path.Combine(Application.streamingAssetsPath, string.Concat("BG/", fileName));
        }
        
        WWW localFile = new WWW(filePath);
        yield return localFile;

        // If no bundle loads, the sprite step is skipped, but the busy flag is still cleared
        // below.
        if (null != localFile.assetBundle)
        {
            Sprite sprite;
            
            if (isScrollLoad && !SystemManager.Instance.IsLowMemoryDevice)
            {
                var request = localFile.assetBundle.LoadAssetAsync<Sprite>(fileName);
                yield return request;
                sprite = request.asset as Sprite;
            }
            else {
                sprite = localFile.assetBundle.LoadAsset<Sprite>(fileName);
            }

            // Unload(false) frees the bundle while keeping the already loaded sprite for the
            // renderer.
            localFile.assetBundle.Unload(false);
            localFile.Dispose();

            if (null != renderer)
            {
                renderer.sprite = sprite;
            }
        }

        m_isLoadingMap = false;
        yield break;
    }
    #endregion Kakao

    /// <summary>
    /// 리소스 메모리 해제 => 씬변경이 없어도, 발생될 수 있도록 해준다.
    /// </summary>
    IEnumerator unloadMemory()
    {
        yield return null;
        AsyncOperation unloader = Resources.UnloadUnusedAssets();
        while (!unloader.isDone)
        {
            yield return null;
        }
    }

    public void TutorialObjectClick()
    {
        m_stageMapInput.ExtraInput();
    }

    #endregion External Action

    #region Move Last Playable Stage
    public void MoveMyIcon()
    {
        // Scrolls over 0.3 s so the highest playable stage sits at the pivot, clamped between
        // -MaxHeight and MinHeight; sections update during the move.
        var posY = getStagePos(ClientDataManager.Instance.MaxPlayAbleStage);
        var mapPosition = m_mapContollerTrans.position;
        mapPosition.y = -posY.y;

        if (mapPosition.y < -m_stageMapInput.MaxHeight)
        {
            mapPosition.y = -m_stageMapInput.MaxHeight;
        }
        else if (mapPosition.y > m_stageMapInput.MinHeight)
        {
            mapPosition.y = m_stageMapInput.MinHeight;
        }

        StartCoroutine(stagePositionMove(m_mapContollerTrans, m_mapContollerTrans.localPosition, mapPosition, 0.3f));
    }

    IEnumerator stagePositionMove(Transform moveObjectTransform, Vector3 startPos, Vector3 endPos, float limitTime)
    {
        // Lerps the transform each frame after a first yield. The time ratio reaches 1 on the last
        // frame and Vector3.Lerp clamps it, so the move ends exactly at endPos. Each step reports
        // the scroll position to SetTranslateStageMap, so sections load during the move.
        float elapsedTime = 0.0f;
        while (true)
        {
            yield return null;

            elapsedTime += Time.deltaTime;
            moveObjectTransform.localPosition = Vector3.Lerp(startPos, endPos, elapsedTime / limitTime);
            TMonoSingleton<StageMapManager>.Instance.SetTranslateStageMap(-moveObjectTransform.localPosition.y);

            if (elapsedTime >= limitTime)
            {
                elapsedTime = 0f;
                break;
            }
        }
    }
    #endregion Move Last Playable Stage
    IEnumerator showFristRuntimePopupEvents()
    {
        // Startup popup chain, each step awaited: notices unless already shown, then attendance,
        // then a heart popup once per instance if any friend is missing from LifeSendFriendInfos,
        // waiting until no popup is open; last comes a tutorial or the bonus alert.
        if (!EventPopupManager.Instance.IsShowEvent)
        {
            yield return StartCoroutine(EventPopupManager.Instance.displayNoticePopups());
        }

        yield return StartCoroutine(AttendanceManager.Instance.AutoDisplayAtttendPopup());

        if(SPASSNSManager.Instance.IsLogin && m_isShowAbleSendHeartPopup)
        {
            var fInfos = ClientDataManager.Instance.GetFriendsInfoList();

            // Cleared before the friend check, so the heart check runs only once, even when there
            // are no friends.
            m_isShowAbleSendHeartPopup = false;
            if (fInfos != null && fInfos.Count != 0)
            {
                bool isAllExists = true;
                // Stops at the first friend missing from the sent list; an empty or null friend
                // list skips the check.
                for (int i = 0; i < fInfos.Count; i++)
                {
                    isAllExists = ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos.Exists(x => x.UID == fInfos[i].UID);
                    if(!isAllExists)
                    {
                        break;
                    }
                }

                if(!isAllExists)
                {
                    var popupUI = UIManager.Instance.Open(UIType.kHeart) as UIHeart;
                    if(popupUI != null)
                    {
                        popupUI.SetInfo(false);
                    }
                }
                
                while (UIManager.Instance.IsPopupOpened())
                {
                    yield return null;
                }
            }
        }

        if (TutorialMananger.Instance.CheckTutorial(ClientDataManager.Instance.MaxPlayAbleStage, Tutorial.CheckType.kBeforeStagePopup))
        {
            TutorialMananger.Instance.ShowTutorial(false);
            yield break;
        }

        if (m_isOpenBonusStageNow)
        {
            m_isOpenBonusStageNow = false;
            StartCoroutine(OpenBonusStageAlert());
            yield break;
        }
    }

    public void ResetFirstRuntime()
    {
        // Makes the next StartStageMapAni without a pending clear run the startup popups again.
        m_firstRuntime = true;
    }
}
