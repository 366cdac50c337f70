/*
 * Runs the stage lifecycle and turn input for the tile-matching board. LoadStartStage finds the
 * scene's board views and calls InitializeStage. InitializeStage loads the stage spec, rebuilds
 * the tile board until it has a match, then refreshes the views and portals. Each frame, Update
 * refreshes life, counts idle time toward a hint, and re-randomizes the score and clear-condition
 * keys in the game scene. A released touch is routed by m_gameState either to normal matching,
 * which handles groups and special-tile combinations, or to item handling. Both paths end in match
 * coroutines that share m_tileBoard and m_clearConditionChecker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneFen.Data;
using PelbeLor.Library;
using BPProtocol;
using ProtoBufClientData;
using DG.Tweening;

public partial class GameManager : TMonoSingleton<GameManager>
{
    /// <summary>
    /// Each view is looked up only while its field is null, so repeated loads reuse the cached
    /// objects. This must run after the scene that holds these views has loaded, because
    /// InitializeView and InitializePortal use them without null checks. The stage built at the end
    /// is the one StageManager currently has selected, by type and number.
    /// </summary>
    public void LoadStartStage()
    {
        ResetWork();
        ResetTileboardInitializeRetryProb();

        if(null == m_tileBoardView)
            m_tileBoardView = FindObjectOfType<TileBoardView>();

        if(null == m_tileBackgroundView)
            m_tileBackgroundView = FindObjectOfType<TileBackgroundView>();
        
        if(null == m_tileWrapperBoardView)
            m_tileWrapperBoardView = FindObjectOfType<TileWrapperBoardView>();
        
        if(null == m_tileUnderlayBoardView)
            m_tileUnderlayBoardView = FindObjectOfType<TileUnderlayBoardView>();

        if(null == m_underlayObjectBoardView)
            m_underlayObjectBoardView = FindObjectOfType<UnderlayObjectBoardView>();

        // Needs an object tagged TileBoardPivot that carries an Animator. InitializePortal parents
        // every portal object to this animator's transform.
        if(m_tileBoardPivotAnimator == null)
            m_tileBoardPivotAnimator = GameObject.FindWithTag("TileBoardPivot").GetComponent<Animator>();

        InitializeStage(StageManager.Instance.CurrentStageType, StageManager.Instance.CurrentStageNum);
    }

    public override void Destroy()
    {
        
    }

    /// <summary>
    /// Life is refreshed in the main scene once it has loaded, and in the game, event stage and
    /// weekly rank scenes. Hint timing and key rotation only run under the conditions below.
    /// </summary>
    private void Update()
    {
        if( (SceneManager.Instance.CurrentScene == SceneType.kMain && SceneManager.Instance.IsSceneLoaded) ||
           (SceneManager.Instance.CurrentScene == SceneType.kGame) ||
           (SceneManager.Instance.CurrentScene == SceneType.kEventStage) ||
           (SceneManager.Instance.CurrentScene == SceneType.kWeelkyRank))
        {
            UpdateLife();
        }

        if(m_gameState == GameState.Playing)
        {
            if(m_inputable)
            {
                // Idle time only accumulates while playing with input enabled, and OnInputBegin
                // resets it. Subtracting m_hintTime instead of zeroing keeps the overshoot: with
                // m_hintTime 5 and an elapsed time of 5.02, the hint shows and 0.02 carries into
                // the next wait.
                m_elapsedTime += Time.deltaTime;

                if(m_elapsedTime >= m_hintTime)
                {
                    m_elapsedTime -= m_hintTime;
                    ShowHint();
                }
            }
        }
        
        
        if(SceneManager.Instance.CurrentScene == SceneType.kGame)
        {
            // dkaghghktlrks counts down in seconds. When it reaches zero it is re-armed to a
            // random 1 to 1.5 seconds, and the score and clear-condition checker randomize their
            // keys. The checker is null-checked because InitializeData only creates it once a
            // stage spec is found.
            dkaghghktlrks -= Time.deltaTime;
            if(dkaghghktlrks <= 0f)
            {
                dkaghghktlrks = Random.Range(1f,1.5f);
                if(m_clearConditionChecker != null)
                    m_clearConditionChecker.Randomize();
                m_currentScore.RandomizeCryptoKey();
            }
        }

    }

    /// <summary>
    /// Only runs while life is below MaxLife. The refresh interval is converted from minutes to
    /// seconds, so 30 minutes becomes 1800. The cap and the server-based UTC time are passed along,
    /// and LifeInfo does the refill arithmetic itself.
    /// </summary>
    public void UpdateLife()
    {
        // 체력 갱신
        if (ClientDataManager.Instance.LifeInfo.Value < m_gameConstData.MaxLife)
        {
            ClientDataManager.Instance.LifeInfo.Refresh(m_gameConstData.LifeRefreshAmount,
                m_gameConstData.LifeRefreshMinute * 60, m_gameConstData.MaxLife, TimeUtility.ServerBaseUtcNow);
        }
    }

    /// <summary>
    /// Any press restarts the hint idle timer, whatever the game state and even when input is
    /// disabled.
    /// </summary>
    public void OnInputBegin(Vector3 mousePosition)
    {
        m_elapsedTime = 0f;
    }

    /// <summary>
    /// Acts on release. Tutorial and Playing share normal tile selection, and UseItem and
    /// ItemWaiting go to item targeting. In every other state, such as ItemProcessing or
    /// ItemDisplaying, the input is dropped.
    /// </summary>
    public void OnInputEnd(Vector3 mousePosition)
    {
        if (!m_inputable)
            return;

        if(m_gameState == GameState.Tutorial)
        {
            NormalInputProcess(mousePosition);
        }
        else if(m_gameState == GameState.Playing)
        {
            NormalInputProcess(mousePosition);
        }
        else if(m_gameState == GameState.UseItem || 
            m_gameState == GameState.ItemWaiting)
        {
            ItemUseInputProcess(mousePosition);
        }
        
    }

    /// <summary>
    /// Enables input before starting the start-item coroutine.
    /// </summary>
    public void StageStart()
    {
        m_inputable = true;

        StartCoroutine(WaitForStartItemMaking());
    }

    /// <summary>
    /// Converts the touch through the main camera and picks the 2D collider under it, which is
    /// expected to carry a TileView. destroySequence stays 0 here, so every effect started from a
    /// tap uses the first sequence.
    /// </summary>
    void NormalInputProcess(Vector3 mousePosition)
    {
        int destroySequence = 0;

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePosition);

        Collider2D hit = Physics2D.OverlapPoint(worldPos);
        if (hit != null)
        {
            StopHint();
            
            List<Tile> matchedList = new List<Tile>();
            
            TileView selectedView = hit.GetComponent<TileView>();

            Tile selectedTile = m_tileBoard.GetTileAt(selectedView.row, selectedView.column);

            // A tile held by a fixing wrapper is refused before any kind check, so fenced tiles
            // can never start a match from a direct tap.
            if ( HasFixingWrapper(selectedView.row, selectedView.column))
            {
                selectedView.m_animator.Play(AnimatorHash.CantSelect);
                SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                return;
            }

            // UncheckAllTiles clears the visit marks so CheckMatched walks the group fresh. A
            // match needs at least two non-garbage tiles. For example, 3 matched with 1 garbage
            // gives 2 and matches, while 2 matched with 1 garbage gives 1 and is refused.
            if(selectedTile.IsNormalTile())
            {
                m_tileBoard.UncheckAllTiles();

                int garbageCount = 0;
                int matchedCount = m_tileBoard.CheckMatched(ref matchedList, selectedView.row, selectedView.column, false, false, ref garbageCount);
                if (matchedCount - garbageCount >= 2)
                {
                    StartCoroutine(MatchProcess(selectedTile, matchedList, 0f, destroySequence));
                }
                else
                {
                    selectedView.m_animator.Play(AnimatorHash.CantSelect);
                    SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                }
            }
            else if(selectedTile.CanTouchable() == false)
            {
                selectedView.m_animator.Play(AnimatorHash.CantSelect);
                SoundManager.Instance.PlayFX(SoundType.BlockWrong);
            }
            else if(selectedTile.m_kind == TileKind.MergeObject)
            {
                m_tileBoard.UncheckAllTiles();

                int garbageCount = 0;
                // Merge objects use the same threshold, but CheckMatched gets true as its fifth
                // argument. MergeObjectProcess may reshape the list before the match runs after a
                // 0.2 second delay.
                int matchedCount = m_tileBoard.CheckMatched(ref matchedList, selectedView.row, selectedView.column, false, true, ref garbageCount);
                if (matchedCount - garbageCount >= 2)
                {
                    MergeObjectProcess(selectedTile, ref matchedList);
                    StartCoroutine(MatchProcess(selectedTile, matchedList, 0.2f, destroySequence));
                }
                else
                {
                    selectedView.m_animator.Play(AnimatorHash.CantSelect);
                    SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                }
            }
            else
            {
                // The remaining touchable kinds are special tiles. A lone special fires by itself,
                // and a group of specials combines into a stronger effect.
                m_tileBoard.UncheckAllTiles();

                int garbageCount = 0;
                int matchedCount = m_tileBoard.CheckMatched(ref matchedList, selectedView.row, selectedView.column, false, false, ref garbageCount);

                // 특수 아이템 발동
                if (matchedCount - garbageCount == 1)
                {
                    // Exactly one non-garbage tile means the special fires alone. The list is cut
                    // down to the selected tile, and the matching board Use call then adds the
                    // tiles it affects. The tile is flagged for destruction with its sequence
                    // before that call. Any other special kind only plays the animation.
                    PlayCharacterAnimation(AnimatorHash.Like);

                    matchedList.RemoveAll(tile =>
                    {
                        return (tile != selectedTile);
                    });

                    if (selectedTile.m_kind == TileKind.special_bomb)
                    {
                        selectedTile.waitForDestroy = true;
                        selectedTile.destroySequence = destroySequence;
                        m_tileBoard.UseSpecialBomb(selectedTile, ref matchedList, destroySequence);
                        
                        StartCoroutine(MatchProcess(selectedTile, matchedList, 0f, destroySequence));
                    }
                    else if(selectedTile.m_kind == TileKind.special_horizontal ||
                        selectedTile.m_kind == TileKind.special_vertical ||
                        selectedTile.m_kind == TileKind.special_cross)
                    {
                        selectedTile.waitForDestroy = true;
                        selectedTile.destroySequence = destroySequence;
                        m_tileBoard.UseSpecialMissile(selectedTile, ref matchedList, destroySequence);
                        
                        StartCoroutine(MatchProcess(selectedTile, matchedList, 0f, destroySequence));
                    }
                    else if(selectedTile.m_kind == TileKind.special_colorcube)
                    {
                        selectedTile.waitForDestroy = true;
                        selectedTile.destroySequence = destroySequence;
                        m_tileBoard.UseColorCube(selectedTile, ref matchedList, destroySequence);
                        
                        StartCoroutine(MatchProcess(selectedTile, matchedList, 0f, destroySequence));
                    }
                }
                else if (matchedCount - garbageCount >= 2)
                {
                    PlayCharacterAnimation(AnimatorHash.Like);
                    SoundManager.Instance.PlayFX(SoundType.SpecialMerged);
                    
                    // Two or more adjacent specials combine. The counters feed the recipe chosen
                    // below and the clear-condition results.
                    int missileCount = 0;
                    int bombCount = 0;
                    int colorCubeCount = 0;

                    // Tiles that cannot mix are dropped, so only combinable specials and fenced
                    // tiles reach the loop.
                    matchedList.RemoveAll(tile =>
                    {
                        return (tile.CanMix() == false);
                    });

                    TileColorInfo mixColor = TileColorInfo.none;

                    // 특수아이템끼리 합체, 선택됐던 타일만 삭제 처리된채 나머지는 합체된 형태로 리스트에 들어감
                    foreach (Tile tile in matchedList)
                    {
                        // 담장타일처리
                        if (HasFixingWrapper(tile.m_row, tile.m_column))
                        {
                            // A fenced tile in the group only loses its fence, which counts as a
                            // broken Fence block. Its waitForDestroy is cleared so the RemoveAll
                            // below drops it and it survives this turn.
                            DestroyWrapper(tile.m_row, tile.m_column);
                            
                            tile.waitForDestroy = false;

                            m_tileBoard.RemoveTileWrapper(tile.m_row, tile.m_column);
                            ScoreCalculator.Instance.AddBrokenBlock(TileKind.Fence);

                            continue;
                        }

                    
                        // Kinds other than horizontal, vertical, bomb and colorcube skip both the
                        // counting and the slide animation. mixColor ends up as the color of the
                        // last color cube visited.
                        if (tile.m_kind == TileKind.special_horizontal ||
                            tile.m_kind == TileKind.special_vertical)
                            ++missileCount;
                        else if (tile.m_kind == TileKind.special_bomb)
                            ++bombCount;
                        else if (tile.m_kind == TileKind.special_colorcube)
                        {
                            ++colorCubeCount;
                            mixColor = tile.m_colorInfo;
                        }
                        else
                            continue;
                        
                        // Absorbed specials become plain, colorless tiles flagged for destruction.
                        // The selected tile keeps its kind until the recipe below overwrites it.
                        if (tile != selectedTile)
                        {
                            tile.m_kind = TileKind.normal;
                            tile.m_colorInfo = TileColorInfo.none;
                            tile.destroySequence = 0;
                            tile.waitForDestroy = true;
                        }

                        // DOKill stops any running tween on the transform first, so the new 0.5
                        // second slide toward the selected tile does not fight an earlier move.
                        tile.m_linkedGameObject.transform.DOKill();
                        tile.m_linkedGameObject.transform.DOLocalMove(selectedTile.m_linkedGameObject.transform.localPosition, 0.5f);
                    }

                    // 담장 날아간 녀석들은 폭파조건에서 지워줌.
                    matchedList.RemoveAll(tile =>
                    {
                        // After this, only tiles flagged waitForDestroy stay in the list. That
                        // includes the absorbed specials set at 284, while fenced ones were
                        // cleared above.
                        return (tile.waitForDestroy == false);
                    });


                    // The order of checks decides the recipe, and two cubes win over everything
                    // else. With 1 bomb and 2 missiles and no cube, the result is bombmissile. A
                    // cube with both a bomb and a missile becomes bombcube. Missile plus missile
                    // keeps the selected kind. If nothing matches, no board Use call is made and
                    // the list just runs MatchProcess after 0.5 seconds.
                    bool isSequential = false;
                    bool isMultiple = false;
                    float effectTime = 0.5f;

                    // 색종류가 2개 이상이면 SuperCube
                    if (colorCubeCount >= 2)
                    {
                        selectedTile.m_kind = TileKind.special_supercube;
                        m_tileBoard.UseSuperCube(selectedTile, ref matchedList, destroySequence);
                        // The supercube runs through SuperCubeMatchProcess, and the cube mixes run
                        // through SequentialMatchProcess. Everything else runs through
                        // MatchProcess, with 1 second for the superbomb effect and 0.5 otherwise.
                        isMultiple = true;
                    }
                    else if (colorCubeCount == 1 && bombCount > 0)
                    {
                        selectedTile.m_kind = TileKind.special_bombcube;
                        m_tileBoard.UseBombCube(selectedTile, ref matchedList, mixColor, destroySequence);
                        isSequential = true;
                    }
                    else if (colorCubeCount == 1 && missileCount > 0)
                    {
                        selectedTile.m_kind = TileKind.special_missilecube;
                        m_tileBoard.UseMissileCube(selectedTile, ref matchedList, mixColor, destroySequence);
                        isSequential = true;
                    }
                    else if (colorCubeCount == 0 && bombCount >= 2)
                    {
                        selectedTile.m_kind = TileKind.special_superbomb;
                        m_tileBoard.UseSuperBomb(selectedTile, ref matchedList, destroySequence);
                        EffectManager.Instance.ShowEffect(EffectType.SuperBombAnimation, selectedTile.m_linkedGameObject.transform); 
                        
                        effectTime = 1f;
                    }
                    else if (colorCubeCount == 0 && bombCount == 1 && missileCount > 0)
                    {
                        selectedTile.m_kind = TileKind.special_bombmissile;
                        m_tileBoard.UseBombMissile(selectedTile, ref matchedList, destroySequence);
                        EffectManager.Instance.ShowEffect(EffectType.BombMissileAnimation, selectedTile.m_linkedGameObject.transform);
                    }
                    else if (colorCubeCount == 0 && bombCount == 0 && missileCount >= 2)
                    {
                        m_tileBoard.UseCrossMissile(selectedTile, ref matchedList, destroySequence);
                        EffectManager.Instance.ShowEffect(EffectType.MissileMissileAnimation, selectedTile.m_linkedGameObject.transform);
                    }

                    // The combination counts go to the clear goals and the star display. Spawn
                    // bookkeeping is also told how many specials this combination consumed.
                    m_clearConditionChecker.AddMatchedItemResult(bombCount, missileCount, colorCubeCount);

                    UIGame gameUI = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
                    if (gameUI != null)
                    {
                        gameUI.UpdateGameGoal(TileKind.none, TileColorInfo.none);
                        gameUI.UpdateStarRate();
                    }

                    TileSpawnChecker.RemoveOnBoardBySpecialItemCreation(missileCount, bombCount, colorCubeCount);

                    if (isMultiple)
                        StartCoroutine(SuperCubeMatchProcess(selectedTile, matchedList, effectTime));
                    else if(isSequential)
                        StartCoroutine(SequentialMatchProcess(selectedTile, matchedList, effectTime));                       
                    else
                        StartCoroutine(MatchProcess(selectedTile, matchedList, effectTime, destroySequence));
                }
            }
        }
    }

    /// <summary>
    /// Tapping empty space leaves item mode: the item UI is refreshed and the state returns to
    /// Playing without using anything.
    /// </summary>
    void ItemUseInputProcess(Vector3 mousePosition)
    {
        int destroySequence = 0;

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePosition);

        Collider2D hit = Physics2D.OverlapPoint(worldPos);

        UIGame gameUI = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        if (hit != null)
        {
            TileView selectedView = hit.GetComponent<TileView>();
            
            Tile selectedTile = m_tileBoard.GetTileAt(selectedView.row, selectedView.column);

            // Item tiles and indestructible tiles are refused unless they are fenced. Fenced tiles
            // are accepted for every item except magicHat and cupid.
            if (selectedTile.IsItem() || selectedTile.CanDestroy() == false)
            {
                if (false == HasFixingWrapper(selectedTile.m_row, selectedTile.m_column))
                {
                    TileView selectedTileView = selectedTile.m_linkedGameObject.GetComponent<TileView>();
                    selectedTileView.m_animator.Play(AnimatorHash.CantSelect);
                    SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                    return;
                }
                else if (m_currentIngameItem == IngameItemType.magicHat 
                    ||
                    m_currentIngameItem == IngameItemType.cupid)
                {
                    TileView selectedTileView = selectedTile.m_linkedGameObject.GetComponent<TileView>();
                    selectedTileView.m_animator.Play(AnimatorHash.CantSelect);
                    SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                    return;
                }
            }
            else if (selectedTile.m_kind == TileKind.ObjectMaker && (false == m_clearConditionChecker.NeedThisTile(selectedTile)))
            {
                TileView selectedTileView = selectedTile.m_linkedGameObject.GetComponent<TileView>();
                selectedTileView.m_animator.Play(AnimatorHash.CantSelect);
                SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                return;
            }

            List<Tile> matchedList = new List<Tile>();

            // The state becomes ItemProcessing before the branch, so further taps are ignored.
            // Each rejection below sets UseItem again so the player can pick another tile.
            m_gameState = GameState.ItemProcessing;
            
            // The hammer takes only the tapped tile.
            if (m_currentIngameItem == IngameItemType.hammer)
            {
                matchedList.Add(selectedTile);
                SoundManager.Instance.PlayFX(SoundType.BoosterHammerUsed);
                ++m_oneClearItemUseCount;
            }
            else if (m_currentIngameItem == IngameItemType.horizontalClear)
            {
                // Row and column clears take every tile on the tapped tile's row or column.
                matchedList = m_tileBoard.GetHorizontalTiles(selectedTile.m_row);
                PlaySpecialHorizontalEffect(selectedTile);
            }
            else if (m_currentIngameItem == IngameItemType.verticalClear)
            {
                matchedList = m_tileBoard.GetVerticalTiles(selectedTile.m_column);
                PlaySpecialVerticalEffect(selectedTile);
            }
            else if (m_currentIngameItem == IngameItemType.cupid)
            {
                // Cupid refuses colorless tiles, fenced tiles, and tiles a color cube cannot
                // destroy. Otherwise it takes every tile of the tapped tile's color.
                if (selectedTile.CanDestroyByColorCube(selectedTile.m_colorInfo) == false || selectedTile.m_colorInfo == TileColorInfo.none
                    || HasFixingWrapper(selectedTile))
                {
                    m_gameState = GameState.UseItem;
                    SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                    return;
                }

                matchedList = m_tileBoard.GetColorMatchTiles(selectedTile.m_colorInfo);
                ++m_colorClearItemUseCount;
            }
            else if (m_currentIngameItem == IngameItemType.magicHat)
            {
                if (selectedTile.CanColorChange() == false)
                {
                    m_gameState = GameState.UseItem;
                    SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                    return;
                }

                // The hat only remembers its target and waits in ItemWaiting for a color choice
                // from the UI. It returns before UseUserItem, so nothing is consumed here, and
                // another tap comes back through this method.
                m_colorChangeTarget = selectedTile;
                m_gameState = GameState.ItemWaiting;
                if (gameUI != null)
                {
                    gameUI.SelectedTileColor(m_colorChangeTarget.m_colorInfo);
                }
                
                return;
            }
            else if (m_currentIngameItem == IngameItemType.magicWand)
            {
                // The wand and the mirror ball run their own display coroutines in ItemDisplaying.
                // They return before the consumption and match steps below.
                if (selectedTile.CanTransformBySkill() == false)
                {
                    m_gameState = GameState.UseItem;
                    SoundManager.Instance.PlayFX(SoundType.BlockWrong);
                    return;
                }

                m_gameState = GameState.ItemDisplaying;
                StartCoroutine(IngameItemRandomBoxProcess(selectedTile));
                ++m_itemCreateUseCount;
                return;
            }
            else if (m_currentIngameItem == IngameItemType.mirrorBall)
            {
                m_gameState = GameState.ItemDisplaying;
                StartCoroutine(IngameItemShuffleProcess());
                ++m_shuffleItemUseCount;
                return;
            }
            else
            {
                // Any other item type restores UseItem and does nothing.
                m_gameState = GameState.UseItem;                
                return;
            }
            
            // Only the hammer, the row and column clears, and cupid reach this point. The item is
            // consumed, the UI is updated, and the chosen tiles are destroyed through
            // IngameItemMatchProcess.
            ClientDataManager.Instance.UseUserItem(m_currentIngameItem);

            if (gameUI != null)
            {
                gameUI.UpdateSetItemInfo();
            }
            
            StartCoroutine(IngameItemMatchProcess(m_currentIngameItem, selectedTile, matchedList, 0f, destroySequence));
        }
        else
        {
            if (gameUI != null)
            {
                gameUI.UpdateSetItemInfo();
            }

            m_gameState = GameState.Playing;
        }
    }

    /// <summary>
    /// Applies the active skill by target kind. For tile and wrapper targets, an empty result list
    /// shows the can't-use animation and returns before the resource is spent. TileRandom uses
    /// ActivateForAll's boolean result instead. Etc spends the resource with no pre-check. Early
    /// returns also skip the server use counter at the end.
    /// </summary>
    public void SkillProcess()
    {
        Skill currentSkill = ClientDataManager.Instance.GetCurrentCharacter().Skill;
        if (currentSkill == null || currentSkill.CanActivate() == false)
        {
            SoundManager.Instance.PlayFX(SoundType.UISkillFailure);
            return;
        }

        List<Tile> tileList;
        List<TileWrapper> wrapperList;
        List<TileUnderlay> underlayList;

        if (currentSkill.Target() == AffectTo.TileNormal)
        {
            currentSkill.ActivateForAll(m_tileBoard, out tileList, out wrapperList, out underlayList);
            if (tileList == null || tileList.Count == 0)
            {
                UIGame game_ui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
                if (game_ui != null)
                {
                    game_ui.ShowCantUseSkillAnimation();
                }
                
                return;
            }

            currentSkill.DecreaseSkillResource();

            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            StartCoroutine(SkillMatchProcess(currentSkill, tileList, SkillUseDelay, 0));
        }
        else if (currentSkill.Target() == AffectTo.TileWrapper)
        {
            currentSkill.ActivateForAll(m_tileBoard, out tileList, out wrapperList, out underlayList);
            if (wrapperList == null || wrapperList.Count == 0)
            {
                UIGame game_ui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
                if (game_ui != null)
                {
                    game_ui.ShowCantUseSkillAnimation();
                }
                
                return;
            }

            currentSkill.DecreaseSkillResource();

            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            StartCoroutine(SkillMatchProcess(currentSkill, wrapperList, SkillUseDelay, 0));
        }
        else if (currentSkill.Target() == AffectTo.Etc)
        {
            currentSkill.DecreaseSkillResource();

            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            StartCoroutine(EtcSkillProcess(currentSkill));
        }
        else if (currentSkill.Target() == AffectTo.TileRandom)
        {
            if (currentSkill.ActivateForAll(m_tileBoard, out tileList, out wrapperList, out underlayList) == false)
            {
                UIGame game_ui = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
                if (game_ui != null)
                {
                    game_ui.ShowCantUseSkillAnimation();
                }
                
                return;
            }

            currentSkill.DecreaseSkillResource();

            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            StartCoroutine(SkillMatchProcess(currentSkill.IsDestroySkill(), tileList, wrapperList, underlayList, SkillUseDelay, 0));
        }

        ++m_currentSkillUseCountForServer;
    }

    /// <summary>
    /// Same dispatch as SkillProcess for a passive skill, but without spending resources or showing
    /// failure UI. Any missing character, missing or non-passive skill, or unavailable activation
    /// ends the coroutine quietly. For TileNormal, TileWrapper and Etc it yields on the skill
    /// coroutine, so a caller that waits on this also waits for that effect.
    /// </summary>
    public IEnumerator PassiveSkillProcess()
    {
        if(ClientDataManager.Instance.GetCurrentCharacter() == null)
        {
            yield break;
        }

        Skill currentSkill = ClientDataManager.Instance.GetCurrentCharacter().Skill;
        if (currentSkill == null || currentSkill.IsPassive == false)
        {
            yield break;
        }

        if (currentSkill.CanActivate() == false)
        {
            yield break;
        }

        List<Tile> tileList;
        List<TileWrapper> wrapperList;
        List<TileUnderlay> underlayList;

        if (currentSkill.Target() == AffectTo.TileNormal)
        {
            currentSkill.ActivateForAll(m_tileBoard, out tileList, out wrapperList, out underlayList);
            if (tileList == null || tileList.Count == 0)
            {
                yield break;
            }

            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            yield return StartCoroutine(SkillMatchProcess(currentSkill, tileList, SkillUseDelay, 0));
        }
        else if (currentSkill.Target() == AffectTo.TileWrapper)
        {
            currentSkill.ActivateForAll(m_tileBoard, out tileList, out wrapperList, out underlayList);
            
            if (wrapperList == null || wrapperList.Count == 0)
            {
                yield break;
            }

            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            yield return StartCoroutine(SkillMatchProcess(currentSkill, wrapperList, SkillUseDelay, 0));
        }
        else if (currentSkill.Target() == AffectTo.Etc)
        {
            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            yield return StartCoroutine(EtcSkillProcess(currentSkill));
        }
        else if (currentSkill.Target() == AffectTo.TileRandom)
        {
            if (currentSkill.ActivateForAll(m_tileBoard, out tileList, out wrapperList, out underlayList) == false)
            {
                yield break;
            }

            PlayCharacterAnimation(AnimatorHash.Use);

            EffectManager.Instance.ShowEffect(EffectType.SkillUseBackgroundEffect);
            SoundManager.Instance.PlayFX(SoundType.UISkillUsed);

            StartCoroutine(SkillMatchProcess(currentSkill.IsDestroySkill(), tileList, wrapperList, underlayList, SkillUseDelay, 0));
        }

        ++m_currentSkillUseCountForServer;
    }

    /// <summary>
    /// Data comes first because it builds m_tileBoard, m_underlayObjectDict and the spec. The view
    /// and portal steps then read those.
    /// </summary>
    public void InitializeStage(PlayType stageType, int stageNum)
    {
        InitializeData(stageType, stageNum);
        InitializeBackground();
        InitializeView();
        InitializePortal();
    }

    /// <summary>
    /// WEEKLY_RANK and Event stages share the event stage manager. An unknown type returns early,
    /// before the spec field is reassigned. A missing spec logs a warning and returns before any
    /// board is built.
    /// </summary>
    public void InitializeData(PlayType stageType, int stageNum)
    {
        if(stageType == PlayType.NORMAL)
        {
            m_currentStageSpec = StageManager.Instance.GetStageSpec(stageNum);
        }
        else if(stageType == PlayType.Bonus)
        {
            m_currentStageSpec = BonusStageManager.Instance.GetStageSpec(stageNum);
        }
        else if(stageType == PlayType.WEEKLY_RANK || stageType == PlayType.Event)
        {
            m_currentStageSpec = EventStageManager.Instance.GetStageSpec(stageNum);
        }
        else
        {
            // 스테이지 타입 잘못되요~
            return;
        }

        if(m_currentStageSpec == null)
        {
            Logger.LogWarning("Can't find stageNum " + stageNum, "#FF0000");
            return;
        }

        // A fresh clear-condition checker and spawn checker are made for every stage, so counts
        // from the previous stage do not carry over.
        m_clearConditionChecker = new ClearConditionChecker();
        m_clearConditionChecker.Initialize(m_currentStageSpec.MoveLimit, m_currentStageSpec.ClearCondition);

        m_tileSpawnChecker = new TileSpawnChecker();

        // Both dictionaries are keyed by the data ID, so a duplicate ID in the spec makes
        // Dictionary.Add throw. A null list in the spec leaves the dictionary empty.
        m_multiTileDict = new Dictionary<int, MultiTile>();
        if (m_currentStageSpec.MultiTiles != null)
            foreach(ProtoBufClientData.MultiTile multiTileData in m_currentStageSpec.MultiTiles)
            {
                MultiTile multiTile = new MultiTile();
                multiTile.ID = multiTileData.ID;
                multiTile.Count = multiTileData.Count;
                multiTile.TopLeftRow = multiTileData.TopLeftRow;
                multiTile.TopLeftColumn = multiTileData.TopLeftColumn;
                multiTile.BottomRightRow = multiTileData.BottomRightRow;
                multiTile.BottomRightColumn = multiTileData.BottomRightColumn;

                m_multiTileDict.Add(multiTile.ID, multiTile);
            }

        m_underlayObjectDict = new Dictionary<int, UnderlayObject>();
        if (m_currentStageSpec.UnderlayObjectDatas != null)
            foreach(ProtoBufClientData.UnderlayObjectData data in m_currentStageSpec.UnderlayObjectDatas)
            {
                UnderlayObject underlayObject = new UnderlayObject(data);

                m_underlayObjectDict.Add(data.ID, underlayObject);
            }

        m_tileBoard = new TileBoard(CurrentStageRow, CurrentStageColumn);

        // Boards are generated until FindMatchTiles reports a possible match, so the stage never
        // opens without a move. Each attempt first resets the spawn checker and clears the tile
        // check marks, so a failed attempt leaves no counts behind.
        do
        {
            m_tileSpawnChecker.Reset();
            m_tileSpawnChecker.Initialize(m_currentStageSpec);
            m_tileBoard.UncheckAllTiles();
            m_tileBoard.Initialize(CurrentStage);
        } while (m_tileBoard.FindMatchTiles() == false);
        
        // One analytics event is sent for each start item flagged as used, tagged with the stage
        // number.
        if(m_useStartItemMissile)
            GoogleAnalyticsBP.LogUseStartItem(CurrentStage.Number, "Missile");
        if(m_useStartItemBomb)
            GoogleAnalyticsBP.LogUseStartItem(CurrentStage.Number, "Bomb");
        if(m_useStartItemColorCube)
            GoogleAnalyticsBP.LogUseStartItem(CurrentStage.Number, "ColorCube");

        // The selected character's skill is set up for this stage. The skill UI is initialized
        // either way, receiving null when no character is selected.
        Character selectedCharacter = ClientDataManager.Instance.GetCurrentCharacter();
        UIGame gameUI = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        if (selectedCharacter != null)
        {
            Skill currentSkill = ClientDataManager.Instance.GetCurrentCharacter().SetSkill();
            if (gameUI != null)
            {
                gameUI.SkillUIInitialize();
                gameUI.UpdateSkill(currentSkill);
            }
        }
        else
        {
            if (gameUI != null)
            {
                gameUI.SkillUIInitialize();
                gameUI.UpdateSkill(null);
            }
        }
    }

    /// <summary>
    /// The background grid is sized like the tile board and filled from the stage's tile kind
    /// preset before its view is refreshed.
    /// </summary>
    public void InitializeBackground()
    {
        m_tileBackground = new TileBackground(CurrentStageRow, CurrentStageColumn);
        m_tileBackground.Initialize(CurrentStage.TileKindPreset);

        m_tileBackgroundView.Refresh(m_tileBackground);
    }

    /// <summary>
    /// The tile board view is refreshed before the overlay state is updated. Then come the wrapper
    /// and underlay views, the conveyor belts, and the underlay objects from the dictionary built
    /// in InitializeData.
    /// </summary>
    public void InitializeView()
    {
        m_tileBoardView.Refresh(m_tileBoard);
        UpdateTileOverlayState();

        m_tileWrapperBoardView.Refresh(m_tileBoard);
        m_tileUnderlayBoardView.Refresh(m_tileBoard);

        InitializeConveyorBelt();

        m_underlayObjectBoardView.Refresh(m_underlayObjectDict);
    }

    /// <summary>
    /// Null when the current stage has no portals.
    /// </summary>
    public PortalManager PortalManager { get { return m_portalManager; } }

    /// <summary>
    /// The list is created once and cleared on each initialization. Clear only drops the
    /// references, not the portal objects themselves.
    /// </summary>
    public void InitializePortal()
    {
        if (m_portalList == null)
        {
            m_portalList = new List<GameObject>();
        }
        m_portalList.Clear();

        if(CurrentStage.HasPortal() == false)
        {
            m_portalManager = null;
            return;
        }

        m_portalManager = new PortalManager();
        m_portalManager.Initialize(CurrentStage, m_tileBoard);

        foreach (ProtoBufClientData.Portal portal in CurrentStage.PortalList)
        {
            GameObject tilePortal = null;

            // The portal's position comes from its grid cell on the board. Passing false to
            // SetParent keeps the prefab's local values, and IN portals are then moved 10 units
            // down while OUT portals move 10 units up in the pivot's local space.
            var resourceRC = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight,
                                                             portal.Row, portal.Column);

            if (ProtoBufClientData.Portal.Type.IN == portal.PortalType)
            {
                tilePortal = Instantiate(Resources.Load<GameObject>("Prefabs/PortalIN"));
                tilePortal.transform.SetParent(m_tileBoardPivotAnimator.transform, false);

                resourceRC.y -= 10f;
            }
            else
            {
                tilePortal = Instantiate(Resources.Load<GameObject>("Prefabs/PortalOUT"));
                tilePortal.transform.SetParent(m_tileBoardPivotAnimator.transform, false);

                resourceRC.y += 10f;
            }
            
            tilePortal.transform.localPosition = resourceRC;
            m_portalList.Add(tilePortal);
        }
    }
}
