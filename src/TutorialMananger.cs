/*
 * Runs stage tutorials from data: CheckTutorial picks the entry for a stage and trigger, and
 * ShowTutorial opens the tutorial UI and lifts the target object onto the tutorial layer or over
 * the UI. The tutorialTouchCheck coroutine then waits for the required tap, a timeout, or a skip.
 * It either chains to the next entry or restores the lifted objects, records the tutorial as seen,
 * and moves the game to StartItemSetting. The current data, lifted object, its saved parent,
 * sibling and layer, and the block list are shared fields. They must be set by ShowTutorial before
 * the coroutine and the restore code read them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelbeLor.Library;
using BPProtocol;
using BPClient.Logic;
using BPClient;
using UnityEngine.EventSystems;

/// <summary>
/// Tutorials that take no part in a chain are keyed by GetKey. m_seenTutorialList holds keys in
/// that same form.
/// </summary>
public class TutorialMananger : TMonoSingleton<TutorialMananger> {
    //해당 스테이지의 튜토리얼을 담아놓은곳.
    Dictionary<int, TutorialData> m_stageTutorialPack;

    //오버오브젝트의 원래 레이어 넘버를 백업해 두는 곳.
	int m_currentLayerNum;

    /// <summary>
    /// Physics layer that lifted objects are moved to. Taps only count when the hit collider is on
    /// this layer.
    /// </summary>
    public const int KtutorialLayerNumber = 9;

    const float m_touchSkipTime = 3f;
    const float m_blockArrowMargin = 15f; // 아트팀 요청에 의해&수정됨.
        
    public GameObject TutorialCamera;

    Transform m_currentUITransformParent;
    int m_currentUISiblingIndex = 0;
    GameObject m_currentGameObject;
    List<GameObject> m_currentBlockList;
    TutorialData m_currentTutorialData;
    List<int> m_currentTileList;

    UITutorial  m_tutorialUI;

    bool m_skipTutorial;

    bool m_isShowingTutorial;
    public bool IsShowingTutorial { get { return m_isShowingTutorial; } }

    List<int> m_seenTutorialList; // 봤던 튜토리얼 리스트...

    int m_currentTutorialKey = 0;

    Tutorial.RepeatType m_currentTutorialRepeatType = Tutorial.RepeatType.kNone;

    const string m_kGoalBackStr = "GoalBack";
    const string m_kTutorialChashingKey = "TutorialChashingKey";

    /// <summary>
    /// Folds a stage number and a check type into one key. For example, stage 4 with a check type
    /// whose value is 2 gives 4 + 2 * 10000 = 20004. Stage numbers of 10000 or more would run into
    /// the next type's range.
    /// </summary>
    int GetKey(int stageNum, Tutorial.CheckType type)
    {
        return stageNum + (int)type * 10000;
    }

    bool m_isSameOverObject; // 클리어후 막대사탕 컷신에서 한번에 튜토리얼을 재생중 오버오브젝트가 유지될시 다시 원래대로 돌리지 않게 체크

    // 가챠 튜토리얼은 특별하게 작동하니 이거 아니면 도저히 방법이 없었음
    public bool IsShowGachaTutorial;
    const int m_kGachaTutorialStage = 4; // 검색용도

    /// <summary>
    /// Builds the key-to-data map from the storage, skipping kInvalid types. Dictionary.Add throws
    /// if two entries share a stage and check type. The seen list starts as a copy of the user's
    /// stored read list.
    /// </summary>
    public override void Initialize()
    {
        m_stageTutorialPack = new Dictionary<int, TutorialData>();
        m_currentTileList = new List<int>();
        m_seenTutorialList = new List<int>();

        foreach (var item in TMonoSingleton<LogicDataManager>.Instance.TutorialDataStorage.TutorialDataPack)
        {
            if (item.Value.CheckType != Tutorial.CheckType.kInvalid)
            {
                m_stageTutorialPack.Add(GetKey(item.Value.StageNum, item.Value.CheckType), item.Value);
            }
        }

        foreach (var item in TMonoSingleton<UserManager>.Instance.UserProperty.ReadTutorialList)
        {
            m_seenTutorialList.Add(item);
        }
    }

    public override void Destroy()
    {
        
    }

    public const int kEventTutorialStage = 9;
    public const int kWeeklyTutorialStage = 10;

    public void InitTutorialCamera()
    {
        TutorialCamera = GameObject.Find("TutorialCamera");
    }

    /// <summary>
    /// Returns true when a tutorial should be shown for this stage and trigger, and leaves its data
    /// and key in the current fields for ShowTutorial. Start and clear triggers only apply to
    /// NORMAL stages. Seen tutorials are skipped unless the stage editor exists. The repeat type is
    /// only refreshed when data is found. A kNone tutorial is refused once its stage has already
    /// been cleared. Event-UI tutorials on the event and weekly stages also need their target
    /// object found and active.
    /// </summary>
    public bool CheckTutorial(int stageNum, Tutorial.CheckType cType)
    {
        TutorialCamera.SetActive(false);
        if (m_isShowingTutorial)
            return false;

        if(cType == Tutorial.CheckType.kGameStart|| cType == Tutorial.CheckType.kGameClear)
        {
            if (StageManager.Instance.CurrentStageType != PlayType.NORMAL)
            {
                return false;
            }            
        }

        m_currentTutorialData = null;
        // The key is stored even when the method returns false. saveTutorialRepeatType later uses
        // it to record what was seen.
        m_currentTutorialKey = GetKey(stageNum, cType);

        //튜토리얼에디터에서 책임지도록 순처리 가능하며 뭔가 더 맘편하게 활용할 수 있을 것 같아 보임
        if (StageEditorManager.Instance == null && m_seenTutorialList.Contains(m_currentTutorialKey))
        { return false; }

        // KEY가 다르게 표기됨
        if (stageNum == m_kGachaTutorialStage && cType == Tutorial.CheckType.kBeforeStagePopup
            && !ClientDataManager.Instance.IsGachaTutorialAble())
        { return false; }

        m_stageTutorialPack.TryGetValue(m_currentTutorialKey, out m_currentTutorialData);
        m_skipTutorial = false;


        bool result = m_currentTutorialData != null;

        if (result)
        {
            m_currentTutorialRepeatType = m_currentTutorialData.RepeatType;
        }

        //예외4 처리(안하면,다음 스테이지부터 출력됨)
        if (m_currentTutorialRepeatType == Tutorial.RepeatType.kNone && ClientDataManager.Instance.LastClearedStage >= stageNum)
        {
            return false;
        }

        if (result && m_currentTutorialData.ObjectType == Tutorial.ObjectType.kSceneChangeEventUI)
        {
            if (m_currentTutorialData.StageNum == kEventTutorialStage || m_currentTutorialData.StageNum == kWeeklyTutorialStage)
            { 
                var evtUI = GameObject.Find(m_currentTutorialData.OverObjectName);
                if (evtUI == null || evtUI.activeSelf == false)
                    { return false; }
            }
        }

        return result;
    }


    /// <summary>
    /// Returns at once if CheckTutorial left no data. If the tutorial UI cannot be opened, the
    /// showing flag is reset so later checks are not blocked. When a chained entry keeps the same
    /// target object, the lift step is skipped because the object was never put back. isNext is not
    /// read.
    /// </summary>
    public void ShowTutorial(bool isNext = false)
    {
        UIManager.Instance.TouchEnable();

        // 조건에 의한 메소드 종료 & 오브젝트활성화...
        if (m_currentTutorialData == null)
            return;

        TutorialCamera.SetActive(true);
        m_isShowingTutorial = true;
        m_tutorialUI = UIManager.Instance.Open(UIType.kTutorial) as UITutorial;

        if (m_tutorialUI == null)
        {
            m_isShowingTutorial = false;
            return;
        }

        m_tutorialUI.SetTutorialUI(m_currentTutorialData);

        if (m_currentTutorialData.StageNum == m_kGachaTutorialStage &&
            m_currentTutorialData.CheckType == Tutorial.CheckType.kBeforeStagePopup)
        { IsShowGachaTutorial = true; }

        //해당 오브젝트가 존재하지 않거나 시스템상 튜토리얼 시 오브젝트하이라이팅이 필요없는 경로를 체크해서, 예외처리 해줌
        if (m_currentTutorialData.OverObjectName != null && m_currentTutorialData.ObjectType != Tutorial.ObjectType.kInvalid)
        {
            // Cleared here and set again only for event UI, so a stale flag from an earlier
            // tutorial cannot end this one.
            m_isChangeSceneEvent = false;
            if (!m_isSameOverObject)
            {
                m_currentGameObject = GameObject.Find(m_currentTutorialData.OverObjectName);    
                switch (m_currentTutorialData.ObjectType)
                {
                    case Tutorial.ObjectType.kGameObject:
                        overGameObject(m_currentGameObject);
                        break;

                    case Tutorial.ObjectType.kUI:
                        // The UI object's parent and sibling index are saved so
                        // returnLayerTutorialObject can put it back after SetOverUI moves it.
                        m_currentUITransformParent = m_currentGameObject.transform.parent;
                        m_currentUISiblingIndex = m_currentGameObject.transform.GetSiblingIndex();
                        m_tutorialUI.SetOverUI(m_currentGameObject);
                        break;

                    case Tutorial.ObjectType.kBlock:
                    case Tutorial.ObjectType.kBlocks:
                        overBlock(m_currentTutorialData.OverObjectName);
                        break;
                    case Tutorial.ObjectType.kSceneChangeEventUI:
                        m_currentUITransformParent = m_currentGameObject.transform.parent;
                        m_currentUISiblingIndex = m_currentGameObject.transform.GetSiblingIndex();
                        m_tutorialUI.SetOverUI(m_currentGameObject);
                        m_isChangeSceneEvent = true;
                        break;
                }
            }

            if (m_currentTutorialData.ArrowDirection != Tutorial.ArrowDirection.kNone)
            {
                m_tutorialUI.SetArrow(getArrowPos(), m_currentTutorialData.ArrowDirection, m_currentTutorialData.ArrowSpriteID);
            }
        }


        // The coroutine owns the rest of the tutorial's life, including cleanup and chaining.
        StartCoroutine(tutorialTouchCheck());
    }

    //스테이지 클리어 튜토리얼에서 사건이터지면, 일단 대기 명령하도록 플래그를 가동한다
    bool m_isChangeSceneEvent;
    /// <summary>
    /// Ends an event-UI tutorial from outside the coroutine. It saves the seen state, sets the skip
    /// flag so the coroutine loop exits on its next frame, and starts restoring the lifted UI. It
    /// also hides the tutorial camera.
    /// </summary>
    public void CheckChangeSceneEventTotuorial()
    {
        if (m_isChangeSceneEvent)
        {
            
            m_isChangeSceneEvent = false;
            saveTutorialRepeatType();
            m_skipTutorial = true;
            StopCoroutine(tutorialTouchCheck());

            StartCoroutine(returnLayerTutorialObject());

            m_isShowingTutorial = false;
            if (TutorialCamera != null )
                TutorialCamera.SetActive(false);
        }
    }


    /// <summary>
    /// Polls once per frame until an end condition holds. After that it either chains to
    /// NextTutorialID or does the final cleanup. kWaitTime tutorials end after m_touchSkipTime
    /// seconds (3) or on a valid tap. kObjectClick tutorials need a tap on the lifted target. Any
    /// other end type ends on any mouse release.
    /// </summary>
    IEnumerator tutorialTouchCheck()
    {
        float tempTime = 0;

        bool isTouchTiles = false;

        while (true)
        {
            // Set on every pass, because a chained ShowTutorial call and
            // CheckChangeSceneEventTotuorial can change this flag while the loop runs.
            m_isShowingTutorial = true;
            yield return null;

            if (m_skipTutorial)
            {
                break;
            }

            if (m_currentTutorialData.EndType == Tutorial.EndType.kWaitTime)
            {
                tempTime += Time.deltaTime;
                if (tempTime >= m_touchSkipTime)
                    break;
            }

            if (Input.GetMouseButtonUp(0))
            {
                if (m_currentTutorialData.EndType == Tutorial.EndType.kObjectClick || m_currentTutorialData.EndType == Tutorial.EndType.kWaitTime)
                {
                    Vector2 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                    // A zero direction ray only finds colliders lying at that point. The layer
                    // test then keeps only objects lifted for the tutorial.
                    RaycastHit2D hit = Physics2D.Raycast(worldPoint, Vector2.zero); //늪지에서 성공했던 로직
                    if (hit.collider != null && hit.collider.gameObject.layer == KtutorialLayerNumber)
                    {
                        if (m_currentTutorialData.ObjectType == Tutorial.ObjectType.kBlock)
                        {
                            // For kBlock, m_currentGameObject was replaced in getArrowPos by the
                            // arrow's tile when an arrow was set. The tap is passed to OnInputEnd
                            // so it also counts as a real move.
                            if (m_currentGameObject == hit.collider.gameObject)
                            {
                                GameManager.Instance.OnInputEnd(Input.mousePosition);
                                break;
                            }
                        }
                        else if (m_currentTutorialData.ObjectType == Tutorial.ObjectType.kBlocks)
                        {
                            for (int i = 0; i < m_currentBlockList.Count; i++)
                            {
                                if (m_currentBlockList[i] == hit.collider.gameObject)
                                {
                                    isTouchTiles = true;
                                    GameManager.Instance.OnInputEnd(Input.mousePosition);
                                    break;
                                }
                            }

                            if (isTouchTiles)
                                break;
                        }
                        else if (m_currentTutorialData.ObjectType == Tutorial.ObjectType.kGameObject)
                        {
                            if (SceneManager.Instance.CurrentScene == SceneType.kMain)
                            {
                                StageMapManager.Instance.TutorialObjectClick();
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // For UI targets, a release counts only when the EventSystem's selected object
                    // is the target. The pointer's UI raycast must also hit the target's own Image
                    // or, if it has none, one of its child Images. RaycastResult is a struct, so
                    // Find returns a default value whose gameObject is null when nothing matches.
                    if (m_currentTutorialData.ObjectType == Tutorial.ObjectType.kUI
                        && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == m_currentGameObject)
                    {
                        PointerEventData pdata = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);

                        pdata.position = Input.mousePosition;
                        List<UnityEngine.EventSystems.RaycastResult> raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
                        UnityEngine.EventSystems.EventSystem.current.RaycastAll(pdata, raycastResults);

                        UnityEngine.UI.Image rayImage = m_currentGameObject.GetComponent<UnityEngine.UI.Image>();
                        bool isThereSelectedGameObject = false;


                        if (rayImage == null)
                        {
                          UnityEngine.UI.Image[] rayImages = m_currentGameObject.GetComponentsInChildren<UnityEngine.UI.Image>();

                          foreach (UnityEngine.UI.Image image in rayImages)
                          {
                              if (raycastResults.Find(x => x.gameObject == image.gameObject).gameObject != null)
                                {
                                    isThereSelectedGameObject = true;
                                }
                          }
                        }
                        else if (raycastResults.Find(x => x.gameObject == rayImage.gameObject).gameObject != null)
                        {
                            isThereSelectedGameObject = true;
                        }

                        if (isThereSelectedGameObject)
                        {
                            break;
                        }

                    }
                }
                else
                {
                    break;
                }
            }
        }

        // Reset here so it only stays true when the next chained entry reuses the same target.
        m_isSameOverObject = false;
        if (!m_skipTutorial)
        {
            m_tutorialUI.DisableTutorialTouch(false, m_currentTutorialData.DisableTouchTime > 0.5f);
            // The next entry is looked up by ID in the raw storage, not in the keyed map. The
            // lifted object is restored first unless the next entry targets the same object with
            // no delay.
            if (m_currentTutorialData.NextTutorialID != 0) /* 다음 튜토리얼 */
            {
                int ntextID = m_currentTutorialData.NextTutorialID;
                TutorialData nextData = null;

                LogicDataManager.Instance.TutorialDataStorage.TutorialDataPack.TryGetValue(ntextID, out nextData);

                if (m_currentTutorialData.OverObjectName != nextData.OverObjectName ||
                    m_currentTutorialData.DisableTouchTime != 0)
                {
                    yield return StartCoroutine(returnLayerTutorialObject());
                }
                else
                {
                    m_isSameOverObject = true;
                }

                yield return Yielders.WaitForSeconds(m_currentTutorialData.DisableTouchTime);
                
                m_tutorialUI.Close();

                m_currentTutorialData = nextData;
                // ShowTutorial starts a new coroutine for the next entry and this one stops.
                // m_currentTutorialKey and the repeat type are not reset there, so the save at the
                // end of the chain records the first entry's key.
                ShowTutorial(true);
                yield break;

            }
            else                                                          /* 마지막 튜토리얼 */
            {
                yield return Yielders.WaitForSeconds(m_currentTutorialData.DisableTouchTime);
                m_tutorialUI.Close();
            }
        }

        // Reached after the last entry in a chain or after a skip. It restores objects, records
        // the tutorial, and hands control back to the game by moving to StartItemSetting.
        yield return StartCoroutine(returnLayerTutorialObject());
        
        saveTutorialRepeatType();
        m_tutorialUI.Close();

        GameManager.Instance.ChangeGameState(GameState.StartItemSetting);
        TutorialCamera.SetActive(false);
        m_isShowingTutorial = false;
    }

    //오버오브젝트의 원래 레이어로 돌리는 곳 static값이라.. 백업을 해야좋다.
    IEnumerator returnLayerTutorialObject()
    {
        // Undoes whatever ShowTutorial did for the current object type, using the saved layer,
        // parent and sibling index.
        switch (m_currentTutorialData.ObjectType)
        {
            case Tutorial.ObjectType.kGameObject:
                returnGameObjectLayer(m_currentGameObject);
                break;

            case Tutorial.ObjectType.kUI:
            case Tutorial.ObjectType.kSceneChangeEventUI:
                m_currentGameObject.transform.SetParent(m_currentUITransformParent);
                // For the object with this name, the sibling index is restored and the object is
                // switched off and back on across one frame before the coroutine ends.
                if (m_currentGameObject.name.Equals(m_kGoalBackStr))
                {
                    m_currentGameObject.transform.SetSiblingIndex(m_currentUISiblingIndex);

                    // 클리어Op 튜토리얼에 표시된 UI는 클리어보상 연출을 덮음
                    m_currentGameObject.SetActive(false);
                    yield return null;
                    m_currentGameObject.SetActive(true);
                }
                
                break;

            case Tutorial.ObjectType.kBlock:
            case Tutorial.ObjectType.kBlocks:
                returnBlockLayer();
                break;
        }
    }

    // 저장함수...
    void saveTutorialRepeatType()
    {
        if (m_currentTutorialRepeatType == Tutorial.RepeatType.kNone)
        {
            //예외4 정식 해결...
            m_seenTutorialList.Add(m_currentTutorialKey);
            TMonoSingleton<UserManager>.Instance.AddReadTutorial(m_currentTutorialKey);
        }
        else if (m_currentTutorialRepeatType == Tutorial.RepeatType.kOnce)
        {
            m_seenTutorialList.Add(m_currentTutorialKey);
        }

        m_currentTutorialRepeatType = Tutorial.RepeatType.kInvaild;
        m_currentTutorialKey = 0;
    }

    //개채를 오버해 줄 때 옵션에 따른 레이어 변경.
    void overGameObject(GameObject go)
    {
        // Only the root's layer is saved. returnGameObjectLayer applies that one layer to the
        // whole hierarchy.
        m_currentLayerNum = go.layer;
        InstantiationHelper.SetLayerRecursively(go, KtutorialLayerNumber);
    }

    // 원래대로 돌리는 곳...
    void returnGameObjectLayer(GameObject go)
    {
        InstantiationHelper.SetLayerRecursively(go, m_currentLayerNum);
    }

    /// <summary>
    /// Parses the tile indices named in OverObjectName and lifts those tiles to the tutorial layer.
    /// For example, "12, 15" becomes [12, 15]. int.Parse throws on any piece that is not a number.
    /// </summary>
    void overBlock(string blockID)
    {
        char[] token = { ',', ' ' };
        
        // IDs are split on commas and spaces; empty entries from a ", " between IDs are dropped.
        string[] bIDs = blockID.Split(token, System.StringSplitOptions.RemoveEmptyEntries);
        m_currentTileList.Clear();

        for (int i = 0; i < bIDs.Length; i++)
        {
            m_currentTileList.Add(int.Parse(bIDs[i]));
        }
        
        m_currentBlockList = GameManager.Instance.m_tileBoard.ChangeLayerTargetTiles(m_currentTileList, KtutorialLayerNumber);
    }

    void returnBlockLayer()
    {
        for (int i = 0; i < m_currentBlockList.Count; i++)
        {
           // Lifted blocks always go back to layer 0, whatever layer they had before.
           InstantiationHelper.SetLayerRecursively(m_currentBlockList[i], 0);
        }

        m_currentBlockList.Clear();
    }

    /// <summary>
    /// m_currentTileList is only replaced by the next overBlock call, so it keeps the last block
    /// tutorial's tiles after that tutorial ends.
    /// </summary>
    public bool CheckIsThisTileForTutorial(int tileIndex)
    {
        if (m_currentTileList.Contains(tileIndex))
        {
            return true;
        }

        return false;
    }


    // Tuto할 Obj의 Arrow 포즈 반환
    //calculate the arrow's position.
    Vector3 getArrowPos()
    {
        // #1 m_currentGameObject : 화살표의 위치를 가져옴
        // #2 targetsize = 참조하려는 Obj 크기(여러개라면 여러개 중 우측 Corner기준)
        // #3 half = Target Obj의 Pivot에 따른 보정치

        //기본 초기화
        Vector3 pos = Vector3.zero; 
        
        // arrow animation의 c-r 시작위치
        Vector2 targetSize = Vector2.zero;

        // Arrow 참조 Target의 Pivot에 따른 고려 여부(center,top등 각각 다라지는 수치고려 위한)
        Vector2 halfDirection = new Vector2(0.5f, 0.5f); 

        // Obj의 Type이 GameObj 일시 참조 값들 재구조화
        if (m_currentTutorialData.ObjectType == Tutorial.ObjectType.kGameObject)
        {
            // Sprite bounds are in local units, so they are multiplied by the local scale to give
            // the size in world units.
            SpriteRenderer sprite = m_currentGameObject.transform.GetComponent<SpriteRenderer>();
            pos = m_currentGameObject.transform.position; // IMPORTANT!!
            //양수 연산으로 Move 지정하도록 초기화 #=point(pivot) at Corner
            targetSize = new Vector2(sprite.sprite.bounds.size.x * m_currentGameObject.transform.localScale.x,
                                            sprite.sprite.bounds.size.y * m_currentGameObject.transform.localScale.y);
        }

        // Obj의 Type이 UIObj 일시 참조 값들 재구조화
        else if (m_currentTutorialData.ObjectType == Tutorial.ObjectType.kUI || m_currentTutorialData.ObjectType == Tutorial.ObjectType.kSceneChangeEventUI)
        {
            RectTransform newSprite = m_currentGameObject.transform.GetComponent<RectTransform>();
            // One minus the pivot gives the share of the size lying on the positive side of the
            // pivot. For example, a pivot of 0.25 gives 0.75.
            halfDirection = Vector2.one - newSprite.pivot; //pivot값 역산 > Top,Right일시, 양의축으로구한값 음의축으로 >반대방향으로 구해짐
            pos = newSprite.position; // IMPORTANT!!
            //양수 연산으로 Move 지정하도록 초기화 #=point(pivot) at Corner
            targetSize = new Vector2(newSprite.sizeDelta.x, newSprite.sizeDelta.y);
        }

        //Obj Type이 Block(block/blocks) 일 시 참조
        else if (m_currentTutorialData.ObjectType == Tutorial.ObjectType.kBlock || m_currentTutorialData.ObjectType == Tutorial.ObjectType.kBlocks)
        {
            // 블럭튜토리얼에서는 참조하려는 블럭 위치를 넘기지 않았기때문에
            //GetTile(틀정 블럭 인덱스) 찾아가서 참조값위해 가져다 쓰도록 바꿈
            m_currentGameObject = GameManager.Instance.m_tileBoard.GetTutorialTileObject(m_currentTutorialData.BlockArrowPosition);

            //타일이 있는 애들
            if (m_currentGameObject != null)
            {
                // If no tile exists at BlockArrowPosition, pos stays at the origin and only the
                // margin offset is applied.
                pos = m_currentGameObject.transform.position;
            }
            
            //nonNode
            targetSize = new Vector2(m_blockArrowMargin, m_blockArrowMargin);
        }

        //위의 Obj Type 분기, ArrowDirection에 따른 화살표 최종 위치 계산
        switch (m_currentTutorialData.ArrowDirection)
        {
            case Tutorial.ArrowDirection.kLeft:
                //Obj(In Tuto) > 좌측 > pos.x + (targetSize.x * pivot 정방향고려)
                pos.x += targetSize.x * halfDirection.x;
                break;

            case Tutorial.ArrowDirection.kRight:
                //Obj(In Tuto) > 우측> pos.x - (targetSize.x * pivot 역방향고려)
                pos.x -= targetSize.x * halfDirection.x;
                break;

            case Tutorial.ArrowDirection.kDown:
                //Obj(In Tuto) > 상측> pos.y + (targetSize.y * pivot 정방향고려)
                pos.y += targetSize.y * halfDirection.y;
                break;

            case Tutorial.ArrowDirection.kUp:
                break;

            case Tutorial.ArrowDirection.kBlock:
                //Obj(In Tuto)> 좌상측 > pos.X + targetSize.x
                //Obj(In Tuto)>             pos.y - targetSize.y
                pos.x += targetSize.x;
                pos.y -= targetSize.y;
                break;
        }
        return pos;
    }

    /// <summary>
    /// Only raises the flag. The coroutine sees it on its next frame and skips straight to
    /// restoring, saving and closing.
    /// </summary>
    public void SkipTutorial()
    {
        m_skipTutorial = true;
        StopCoroutine(tutorialTouchCheck());
    }
}
