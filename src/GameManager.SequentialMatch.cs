/*
 * Resolves the board after a skill hit, a chained special-item sequence, and the end of a cleared
 * stage, all as coroutines on the game manager. A turn follows a fixed order: lock input, destroy
 * elements, remove them from m_tileBoard, drop tiles with FillEmptyPlace, spawn new ones, wait for
 * them to settle, run the toy and underlay-reveal steps, check for success and failure, shuffle,
 * refresh overlays, and finally unlock input. m_tileBoard holds the board data and m_tileBoardView
 * mirrors it on screen. m_clearConditionChecker tallies what was destroyed and decides clear or
 * game over. m_inputable and m_gameState gate player input across these steps. On a clear, the
 * remaining moves are turned into special tiles and handed to FinalMatchProcess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PelbeLor.Library;
using UnityEngine;
using Vexe.Runtime.Extensions;
using Random = UnityEngine.Random;

public partial class GameManager : TMonoSingleton<GameManager>
{

    #region Skill
    /// <summary>
    /// Breaks the tiles, wrappers and underlays hit by a skill. Any of the three lists may be null,
    /// and that layer is then skipped. Each list is trimmed in place to the elements that were
    /// really destroyed. Input stays off for the whole run. The early exits after the success,
    /// failure and shuffle checks leave m_inputable false and the state at SkillProcessing.
    /// </summary>
    protected IEnumerator SkillMatchProcess(bool isDestroySkill, List<Tile> matchedTiles, List<TileWrapper> matchedTileWrappers, List<TileUnderlay> matchedTileUnderlays, float preDelay, int destroySequence)
    {
        m_inputable = false;
        m_gameState = GameState.SkillProcessing;

        // The character shoots 0.5s before preDelay ends, and the wait below adds that 0.5s back.
        // With preDelay 1.2, for example, the shot comes at 0.7s and the tiles break at 1.2s.
        yield return Yielders.WaitForSeconds(preDelay - 0.5f);

        // 캐릭터가 목표를 쏨
        ShootCharacterToTiles(matchedTiles, matchedTileWrappers, matchedTileUnderlays);

        yield return Yielders.WaitForSeconds(0.5f);

        // Each loop below overwrites these two values, so they end as the position of the last
        // element processed (an underlay if any were given). They are passed to
        // UpdateCurrentScore.
        int targetRow = 0;
        int targetColumn = 0;

        if (matchedTiles != null)
        {
            List<Tile> removeList = null;
            for (int i = 0; i < matchedTiles.Count; ++i)
            {
                var tile = matchedTiles[i];
                // The life is taken before the branches run. HasMultiLife is then checked again
                // with the lowered count, so a tile that still has lives keeps its place and only
                // gets a new sprite.
                if (tile.HasMultiLife() && !tile.IsMultiTile())
                {
                    --tile.m_count;
                }
                
                if (tile.m_kind == TileKind.BigMultilayeredObject)
                {
                    // matchedTiles and removeList are passed by ref, and the loop re-reads Count
                    // on each pass. Whatever BowlingPinProcess adds to or removes from the list
                    // therefore changes which tiles this loop visits. A true result keeps the pin
                    // on the board.
                    if (BowlingPinProcess(tile, ref matchedTiles, ref removeList))
                    {
                        // The list is created only when the first survivor appears, so a hit where
                        // every tile is destroyed allocates nothing.
                        removeList = removeList ?? new List<Tile>();
                        removeList.Add(tile);
                    }
                }
                else if (tile.HasMultiLife())
                {
                    tile.PlayDestroyFX();
                    tile.m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(tile);
                    removeList = removeList ?? new List<Tile>();
                    removeList.Add(tile);
                }
                else if (tile.m_kind == TileKind.MagicBox)
                {
                    DetectMagicBoxTileAndProcess(tile, DestroyBy.Default);
                    removeList = removeList ?? new List<Tile>();
                    removeList.Add(tile);
                }
                else
                {
                    TileSpawnChecker.RemoveOnBoard(tile.m_kind, tile.m_colorInfo);    
                    tile.Destroy(DestroyBy.Default);
                }
                
                // Score and the target effect are applied to every hit tile, including ones that
                // survive with a life removed.
                ScoreCalculator.Instance.AddBrokenBlock(tile.m_kind);
                targetRow = tile.m_row;
                targetColumn = tile.m_column;
                EffectManager.Instance.ShowEffect(EffectType.SkillTargetEffect, tile.m_linkedGameObject.transform);
            }

            if (removeList != null)
            {
                // Survivors are taken out so that only fully destroyed tiles are counted toward
                // the clear condition and removed from the board. If 3 tiles are hit and one keeps
                // a life, 2 are reported.
                matchedTiles.RemoveAll(t => removeList.Contains(t));
            }
            m_clearConditionChecker.AddMatchedTileResult(matchedTiles);
            m_tileBoard.RemoveTiles(matchedTiles);
        }

        if (matchedTileWrappers != null)
        {
            List<TileWrapper> removeList = null;
            for (int i = 0; i < matchedTileWrappers.Count; ++i)
            {
                var wrapperTile = matchedTileWrappers[i];

                if (wrapperTile.HasMultiLife())
                {
                    wrapperTile.DecreaseLife();
                    removeList = removeList ?? new List<TileWrapper>();
                    removeList.Add(wrapperTile);
                }
                else
                {
                    TileSpawnChecker.RemoveOnBoard(wrapperTile.m_kind, wrapperTile.m_colorInfo);
                    wrapperTile.Destroy(DestroyBy.Default);
                    // Unlike tiles, which are removed in one batch by RemoveTiles, each destroyed
                    // wrapper frees its board slot right away.
                    m_tileBoard.RemoveTileWrapper(wrapperTile.m_row, wrapperTile.m_column);
                }

                ScoreCalculator.Instance.AddBrokenBlock(wrapperTile.m_kind);
                targetRow = wrapperTile.m_row;
                targetColumn = wrapperTile.m_column;
                EffectManager.Instance.ShowEffect(EffectType.SkillTargetEffect, wrapperTile.m_linkedGameObject.transform);
            }

            if (removeList != null)
            {
                // As with tiles, wrappers that only lost a life are dropped from the list that is
                // passed to the clear condition.
                matchedTileWrappers.RemoveAll(w => removeList.Contains(w));
            }
            m_clearConditionChecker.AddMatchedTileWrapperResult(matchedTileWrappers);
        }

        if (matchedTileUnderlays != null)
        {
            List<TileUnderlay> removeList = null;
            for (int i = 0; i < matchedTileUnderlays.Count; ++i)
            {
                var underlayTile = matchedTileUnderlays[i];

                if (underlayTile.HasMultiLife())
                {
                    underlayTile.DecreaseLife();
                    removeList = removeList ?? new List<TileUnderlay>();
                    removeList.Add(underlayTile);
                }
                else
                {
                    TileSpawnChecker.RemoveOnBoard(underlayTile.m_kind, underlayTile.m_colorInfo);
                    underlayTile.Destroy(DestroyBy.Default);
                    // Each destroyed underlay also frees its slot one at a time, by row and
                    // column.
                    m_tileBoard.RemoveTileUnderlay(underlayTile.m_row, underlayTile.m_column);
                }

                ScoreCalculator.Instance.AddBrokenBlock(underlayTile.m_kind);
                targetRow = underlayTile.m_row;
                targetColumn = underlayTile.m_column;
                EffectManager.Instance.ShowEffect(EffectType.SkillTargetEffect, underlayTile.m_linkedGameObject.transform);
            }

            if (removeList != null)
            {
                matchedTileUnderlays.RemoveAll(u => removeList.Contains(u));
            }
            m_clearConditionChecker.AddMatchedTileUnderlayResult(matchedTileUnderlays);
        }

        UpdateCurrentScore(targetRow, targetColumn);

        // Dropping has to come after every removal above, or the holes would not be seen. Overlays
        // are updated between the drop and the spawn so that match overlays reflect the board
        // after the drop.
        List<Tile> movedTiles = m_tileBoard.FillEmptyPlace();
        m_tileBoardView.FillTiles(movedTiles);
        UpdateTileOverlayStateOnDrop();

        List<Tile> spawnedTiles = m_tileBoard.SpawnNewTiles();
        m_tileBoardView.SpawnTiles(spawnedTiles);
        SpawnNewTileBelowSpawner(spawnedTiles);

        //KinematicThis should be removed after removing all rigidbodies in delete portal area.
        if (CurrentStage.HasPortal())
        {
            // On stages with portals, this loop waits frame by frame until every moved and every
            // spawned tile's Rigidbody2D is kinematic, which is taken to mean it has settled.
            // Other stages wait only once.
            while (spawnedTiles.Count != 0 || movedTiles.Count != 0)
            {
                List<Tile> settedTile = spawnedTiles.FindAll(t => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);

                if (settedTile != null)
                {
                    spawnedTiles.RemoveAll(t => settedTile.Contains(t));
                }

                List<Tile> moveCompleteTile = movedTiles.FindAll(t => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);

                if (moveCompleteTile != null)
                {
                    movedTiles.RemoveAll(t => moveCompleteTile.Contains(t));
                }
                yield return null;
            }
        }
        else
        {
            yield return Yielders.WaitForSeconds(0.0f);
        }

        //토이 생성/터짐
        yield return StartCoroutine(ToyMatchProcess());

        // 언더레이 오픈 처리
        yield return StartCoroutine(UnderlayObjectRevealProcess());

        // Success is checked before failure, so a clear on the last move counts as a clear.
        bool missionSuccess = CheckMissionSuccess();
        if (missionSuccess)
        {
            yield break;
        }

        bool gameOver = CheckMissionFailed();
        if (gameOver)
        {
            yield break;
        }

        yield return StartCoroutine(ShuffleProcess());
        if (m_shuffleFailed)
        {
            yield break;
        }

        UpdateTileOverlayState();

        // The lists were trimmed above, so these counts cover only destroyed elements.
        int matchedTilesCount = matchedTiles == null ? 0 : matchedTiles.Count;
        int matchedWrappersCount = matchedTileWrappers == null ? 0 : matchedTileWrappers.Count;
        int matchedUnderlayCount = matchedTileUnderlays == null ? 0 : matchedTileUnderlays.Count;

        ShowMatchResult(matchedTilesCount + matchedWrappersCount + matchedUnderlayCount);

        m_gameState = GameState.Playing;
        m_inputable = true;
    }
    #endregion
    
    #region circle
    /// <summary>
    /// Shoots one lightning bolt from the selected tile to each target, 0.1s apart. Each sprite
    /// change starts through DelayedSetSprite without being awaited, so the changes overlap. The
    /// final wait of the last bolt's travel time plus 0.5s lets the last change finish before the
    /// bolts are hidden. With 4 targets and a 0.3s travel time, the staggering takes 0.4s and the
    /// final wait 0.8s.
    /// </summary>
    protected IEnumerator ChangeSprites(Tile selectedTile, List<Tile> generatedItem)
    {
        var iterator = generatedItem.GetEnumerator();

        var generatedLightning = new List<GameObject>();

        float lastLightTravelTime = 0;
        while (iterator.MoveNext())
        {
            var targetTile = iterator.Current;
            TileView targetTileView = targetTile.m_linkedGameObject.GetComponent<TileView>();

            GameObject lightSource = EffectManager.Instance.ShowEffect(EffectType.LightningSource, selectedTile.m_linkedGameObject.transform);

            // When no effect object is returned, this target's sprite is not changed here and
            // nothing is added to the clear progress.
            if (lightSource != null)
            {
                generatedLightning.Add(lightSource);
                ParticleShooter lightningBolt = lightSource.GetComponent<ParticleShooter>();
                lightningBolt.m_target = targetTileView.transform;
                lightningBolt.Shoot();

                yield return Yielders.WaitForSeconds(0.1f);
                
                StartCoroutine(DelayedSetSprite(targetTileView, targetTile, lightningBolt.TravelTime, true));

                lastLightTravelTime = lightningBolt.TravelTime;
            }
        }

        yield return Yielders.WaitForSeconds(lastLightTravelTime + 0.5f);

        var lightningEnumerator = generatedLightning.GetEnumerator();
        while (lightningEnumerator.MoveNext())
        {
            lightningEnumerator.Current.SetActive(false);
        }
    }

    /// <summary>
    /// After the bolt's travel time, redraws the tile in its new form. m_prevKind and
    /// m_prevColorInfo, the kind and color the tile had before it changed, are credited once to the
    /// character's progress. They are also credited to the clear condition when
    /// affectToClearCondition is set.
    /// </summary>
    private IEnumerator DelayedSetSprite(TileView tileView, Tile tile, float delay, bool affectToClearCondition = true)
    {
        yield return Yielders.WaitForSeconds(delay);

        EffectManager.Instance.ShowEffect(EffectType.Change, tileView.transform);
        SoundManager.Instance.PlayFX(SoundType.SpecialCreated);

        tileView.SetSpriteFor(tile);

        if (ClientDataManager.Instance.CurrentCharacter != null)
        {
            ClientDataManager.Instance.CurrentCharacter.MatchProgress(tile.m_prevKind, tile.m_prevColorInfo, 1);
        }

        if (affectToClearCondition)
        {
            m_clearConditionChecker.AddMatchedTile(tile.m_prevKind, tile.m_prevColorInfo, 1);

            var uiGame = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
            if (uiGame != null)
            {
                uiGame.UpdateSkill();
                uiGame.UpdateGameGoal(TileKind.none, TileColorInfo.none);
                uiGame.UpdateStarRate();
            }
        }
    }
    #endregion
    
    
    /// <summary>
    /// Spends one move before anything else: MoveForward is called, the server counter is raised
    /// and the move text is refreshed. Plain, missile-cube and bomb-cube tiles are then split out
    /// to be destroyed directly. All other generated items are first changed by lightning and then
    /// fired one at a time, each with its own full destroy, drop and spawn cycle. The end-of-turn
    /// steps (location change, conveyor, ice, honey, switches, generators, time bombs) run once
    /// after all passes.
    /// </summary>
    protected IEnumerator SequentialMatchProcess(Tile selectedTile, List<Tile> generatedItemList, float preDelay)
    {
        bool isIceTileMatched = false;
        List<TileUnderlay> matchedUnderlayTiles = new List<TileUnderlay>();

        m_inputable = false;
        m_clearConditionChecker.MoveForward();
        m_currentUsedMoveCountForServer += 1; // 이동 1회 경감하는 모든 경우 카운팅으로 체크 하기 위해 사용
        UIGame uiGame = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        if (uiGame != null)
        {
            uiGame.UpdateMoveText();
        }
        yield return Yielders.WaitForSeconds(preDelay);

        List<Tile> matchedTiles = new List<Tile>();
        List<Tile> spawnedTiles = null;
        int totalMatchedTileCount = 0;

        // The two predicates must stay identical so that each generated tile ends up in exactly
        // one of the two lists.
        matchedTiles.AddRange(generatedItemList.FindAll(tile => tile.m_kind == TileKind.normal || tile.m_kind == TileKind.special_missilecube || tile.m_kind == TileKind.special_bombcube));
        generatedItemList.RemoveAll(tile => tile.m_kind == TileKind.normal || tile.m_kind == TileKind.special_missilecube || tile.m_kind == TileKind.special_bombcube);

        int destroySequence = 0;

        var lightEffect = EffectManager.Instance.ShowEffect(EffectType.Light, selectedTile.m_linkedGameObject.transform);

        yield return StartCoroutine(ChangeSprites(selectedTile, generatedItemList));

        if (lightEffect != null) { lightEffect.SetActive(false); }

        // With no special items left, the directly matched tiles go through a single destroy
        // cycle.
        if (generatedItemList.Count == 0)
        {
            MatchDestroyProcess(null, ref matchedTiles, destroySequence);

            yield return StartCoroutine(MatchViewProcess(matchedTiles, matchedUnderlayTiles));

            m_tileBoard.RemoveTiles(matchedTiles);
            m_clearConditionChecker.AddMatchedTileResult(matchedTiles);
            if (uiGame != null)
            {
                uiGame.UpdateStarRate();
            }

            List<Tile> movedTiles = m_tileBoard.FillEmptyPlace();
            m_tileBoardView.FillTiles(movedTiles);
            UpdateTileOverlayStateOnDrop();

            spawnedTiles = m_tileBoard.SpawnNewTiles();
            m_tileBoardView.SpawnTiles(spawnedTiles);
            SpawnNewTileBelowSpawner(spawnedTiles);
            updateStarRate();
            //KinematicThis should be removed after removing all rigidbodies in delete portal area.
            if (CurrentStage.HasPortal())
            {
                while (spawnedTiles.Count != 0 || movedTiles.Count != 0)
                {
                    List<Tile> settedTile = spawnedTiles.FindAll(t => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);

                    if (settedTile != null)
                    {
                        spawnedTiles.RemoveAll(t => settedTile.Contains(t));
                    }

                    List<Tile> moveCompleteTile = movedTiles.FindAll(t => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);

                    if (moveCompleteTile != null)
                    {
                        movedTiles.RemoveAll(t => moveCompleteTile.Contains(t));
                    }
                    yield return null;
                }
            }
            else
            {
                yield return Yielders.WaitForSeconds(0.0f);
            }

            totalMatchedTileCount += matchedTiles.Count;

            if (matchedTiles.Find(t => t.CanMakeIce()) != null)
            {
                isIceTileMatched = true;
            }

            //토이 생성/터짐
            yield return StartCoroutine(ToyMatchProcess());

            // 언더레이 오픈 처리
            yield return StartCoroutine(UnderlayObjectRevealProcess());
        }
        else
        {
            // Items already flagged waitForDestroy are skipped, and each item is flagged before it
            // fires, so no item fires twice. On the first pass matchedTiles still holds the plain
            // cubes split out earlier, so they are destroyed together with the first item's blast.
            var iterator = generatedItemList.GetEnumerator();

            while (iterator.MoveNext())
            {
                var itemTile = iterator.Current;

                if (itemTile.waitForDestroy)
                {
                    continue;
                }

                itemTile.waitForDestroy = true;
                itemTile.destroySequence = destroySequence;

                // Kinds other than these three add no blast of their own, but they still run the
                // destroy cycle with whatever matchedTiles already holds.
                if (itemTile.m_kind == TileKind.special_bomb)
                {
                    m_tileBoard.UseSpecialBomb(itemTile, ref matchedTiles, itemTile.destroySequence);
                }
                else if (itemTile.m_kind == TileKind.special_horizontal || itemTile.m_kind == TileKind.special_vertical || itemTile.m_kind == TileKind.special_cross)
                {
                    m_tileBoard.UseSpecialMissile(itemTile, ref matchedTiles, itemTile.destroySequence);
                }
                else if (itemTile.m_kind == TileKind.special_colorcube) // P3 컬러큐브의 연계
                {
                    m_tileBoard.UseColorCube(itemTile, ref matchedTiles, itemTile.destroySequence);
                }

                MatchDestroyProcess(null, ref matchedTiles, destroySequence);

                yield return StartCoroutine(MatchViewProcess(matchedTiles, matchedUnderlayTiles));

                m_tileBoard.RemoveTiles(matchedTiles);
                m_clearConditionChecker.AddMatchedTileResult(matchedTiles);

                if (uiGame != null)
                {
                    uiGame.UpdateStarRate();
                }

                List<Tile> movedTiles = m_tileBoard.FillEmptyPlace();
                m_tileBoardView.FillTiles(movedTiles);
                UpdateTileOverlayStateOnDrop();

                spawnedTiles = m_tileBoard.SpawnNewTiles();
                m_tileBoardView.SpawnTiles(spawnedTiles);
                SpawnNewTileBelowSpawner(spawnedTiles);
                updateStarRate();
                // The count is taken before the Clear below, so each pass adds only its own tiles.
                totalMatchedTileCount += matchedTiles.Count;
                //KinematicThis should be removed after removing all rigidbodies in delete portal area.
                if (CurrentStage.HasPortal())
                {
                    while (spawnedTiles.Count != 0 || movedTiles.Count != 0)      
                    {
                        List<Tile> settedTile = spawnedTiles.FindAll(t => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);

                        if (settedTile != null)
                        {
                            spawnedTiles.RemoveAll(t => settedTile.Contains(t));
                        }

                        List<Tile> moveCompleteTile = movedTiles.FindAll(t => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);

                        if (moveCompleteTile != null)
                        {
                            movedTiles.RemoveAll(t => moveCompleteTile.Contains(t));
                        }
                        yield return null;
                    }
                }
                else
                {
                    yield return Yielders.WaitForSeconds(0.0f);
                }

                destroySequence = 0;

                // The flag stays set once any pass has matched a tile that can make ice. It must
                // be checked before matchedTiles is cleared.
                if (!isIceTileMatched)
                {
                    if (matchedTiles.Find(t => t.CanMakeIce()) != null)
                    {
                        isIceTileMatched = true;
                    }
                }

                // Emptied so that the next item's blast starts from nothing and no tile is counted
                // twice.
                matchedTiles.Clear();

                //토이 생성/터짐
                yield return StartCoroutine(ToyMatchProcess());

                // 언더레이 오픈 처리
                yield return StartCoroutine(UnderlayObjectRevealProcess());
            }
        }

        // The total adds up every destroy pass of this turn.
        ShowMatchResult(totalMatchedTileCount);

        //아이스 체크/전환은 움직이는 싸이클이 끝났을 때만 한다. 매치 시 마다 하게되면 매치그룹이 많을 때 매니져를 약화시킴
        // 1. 초콜릿 체크/전환 : 아이스가 매치됐을 경우에는 하지 않는다.  
        // 2. 아이스 체크/전환
        yield return StartCoroutine(LocationChangeProcess());

        // m_switchOn decides which direction the conveyor belts move.
        if (!m_switchOn)
        {
            yield return StartCoroutine(ConveyorBeltMovementProcess());
        }
        else
        {
            yield return StartCoroutine(ConveyorBeltMovementProcessReverse());
        }

        bool missionSuccess = CheckMissionSuccess();
        if (missionSuccess)
        {
            yield break;
        }

        // Ice spreads only when no tile that can make ice was matched this turn. Honey spreads
        // only when no matched underlay can make honey. The underlay list is filled by
        // MatchViewProcess.
        if (!isIceTileMatched)
        {
            yield return StartCoroutine(IceGenerateProcess());
        }
        if (matchedUnderlayTiles.Find(t => t.CanMakeHoney()) == null)
        {
            yield return StartCoroutine(HoneyGenerateProcess());
        }
        
        // spawnedTiles holds only the spawn list from the last destroy pass.
        UpdateColorChanger(spawnedTiles);
        
        // 스위치 , 생성 처리
        yield return StartCoroutine(SwitchTileProcess());
        yield return StartCoroutine(GeneratorTileProcess());
        
        // 폭탄 타일 누적 처리
        List<Tile> timeOutTile = null;
        // A time bomb running out ends the game right away, with the timed-out tiles, before the
        // normal failure check.
        if (!UpdateTimeBomb(spawnedTiles, out timeOutTile))
        {
            GameOver(spawnedTiles, timeOutTile);
            yield break;
        }

        bool gameOver = CheckMissionFailed();
        if (gameOver)
        {
            yield break;
        }

        yield return StartCoroutine(ShuffleProcess());
        if (m_shuffleFailed)
        {
            yield break;
        }

        UpdateTileOverlayState();

        yield return StartCoroutine(PassiveSkillProcess());

        // Input comes back only on this full path. m_gameState is not changed here.
        m_inputable = true;
    }

    /// <summary>
    /// Recomputes the matches after tiles drop, then hides overlays on tiles that can no longer
    /// become items.
    /// </summary>
    protected void UpdateTileOverlayStateOnDrop()
    {
        m_tileBoard.FindMatchTiles();
        m_tileBoardView.SetOverlayOffIfCantBeItem(m_tileBoard);
    }

    /// <summary>
    /// Clears all overlays and then rebuilds them from the board's matched groups. Tiles held by a
    /// fixing wrapper are not counted. Groups of normal tiles get an item overlay sized by that
    /// count, so a group of 3 with one fixed tile shows the overlay for 2. Groups with their own
    /// overlay are left alone. Any other group is highlighted only when at least 2 of its tiles are
    /// free.
    /// </summary>
    protected void UpdateTileOverlayState()
    {
        m_tileBoardView.SetOverlayOff(m_tileBoard);

        var iterator = m_tileBoard.MatchedList.GetEnumerator();
        while (iterator.MoveNext())
        {
            var matchedGroup = iterator.Current;

            int matchedCount = matchedGroup.FindAll(tile => !GameManager.Instance.HasFixingWrapper(tile)).Count;
            // The first tile of each group decides how the whole group is handled, so every group
            // is expected to be non-empty.
            if (matchedGroup[0].IsNormalTile())
            {
                m_tileBoardView.SetItemOverlay(matchedGroup, matchedCount);
            }
            else if (matchedGroup[0].HasUniqueOverlay())
            {
                continue;
            }
            else if (matchedCount > 1)
            {
                m_tileBoardView.SetHighlightOverlay(matchedGroup);
            }
        }
    }

    /// <summary>
    /// Refreshes the star rating first so the UI is current even when the stage is not cleared. A
    /// true result tells the caller to stop the turn, because StageClear has already taken over.
    /// </summary>
    protected bool CheckMissionSuccess()
    {
        var uiGame = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        if (uiGame != null)
        {
            uiGame.UpdateStarRate();
        }

        if (m_clearConditionChecker.IsCleared())
        {
            Logger.Log("Stage Clear!", "#00FF00");
            StageClear();
            return true;
        }

        return false;
    }

    protected bool CheckMissionFailed()
    {
        if (m_clearConditionChecker.IsGameOver())
        {
            Logger.Log("GAME OVER!", "#FF0000");
            GameOver();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Puts the game into the Clear state, turns off UI touch, and sets the clear animator
    /// parameter on the board. It then starts the conversion of remaining moves without waiting for
    /// it.
    /// </summary>
    protected void StageClear()
    {
        m_gameState = GameState.Clear;
        m_needTileBoardInitializeRetryProbReset = true;
        PlayCharacterAnimation(AnimatorHash.Happy);

        var uiGame = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        if (uiGame != null)
        {
            uiGame.SetMoveAlert(false);
        }

        UIManager.Instance.TouchDisable();
        m_tileBoardView.SetOverlayOffAndSetAnimatorParam(m_tileBoard, AnimatorHash.Clear, true);


        StartCoroutine(ChangeRemainMoveToItem());
    }

    /// <summary>
    /// Waits 0.5s and then 2.0s around the clear banner. After that, each remaining move turns a
    /// random transformable tile into a special. One item type is picked for the whole batch: 0
    /// gives line tiles, each randomly horizontal or vertical, and 1 gives bombs. When the tiles
    /// run out, the leftover moves are still scored and counted down without a conversion. With 5
    /// moves and 3 tiles, 3 tiles are converted, the score is updated with 1 through 5, and
    /// RemainMoves ends at 0.
    /// </summary>
    private IEnumerator ChangeRemainMoveToItem()
    {
        m_inputable = false;

        yield return Yielders.WaitForSeconds(0.5f);

        var uiGame = UIManager.Instance.GetUI(UIType.kGame) as UIGame;
        if (uiGame != null)
        {
            uiGame.UpdateGameGoal(TileKind.none, TileColorInfo.none);
        }

        var clear = UnityEngine.Object.Instantiate(ResourceManager.Instance.Load<GameObject>("Prefabs/clear"));

        SoundManager.Instance.PlayFX(SoundType.UIIngameLevelClear);

        yield return Yielders.WaitForSeconds(2.0f);

        // 남은 이동 만큼 아이템을 생성한다. 
        int randomItem = Random.Range(0, 2);
        var generatedTileList = new List<Tile>();

        var remainingNormalTiles = m_tileBoard.GetTransformableTiles();

        int changeCount = m_clearConditionChecker.RemainMoves;
        // The value is saved before the loop counts RemainMoves down.
        m_remainMovesForAnalytics = m_clearConditionChecker.RemainMoves;
        for (int i = 0; i < changeCount; ++i)
        {
            if (remainingNormalTiles.Count > 0)
            {
                int randomIndex = Random.Range(0, remainingNormalTiles.Count);
                var targetTile = remainingNormalTiles[randomIndex];
                // Taking the chosen tile out of the pool means each tile is converted at most
                // once.
                remainingNormalTiles.Remove(targetTile);
                generatedTileList.Add(targetTile);
                //target tile에 파티클 이펙트 출력
                var targetPosition = targetTile.m_linkedGameObject.transform.position;

                // The trail starts at the move counter on screen, or at the world origin when no
                // game UI is present.
                var startPosition = uiGame == null ? Vector3.zero : uiGame.GetRemainMovePos();
                var trailParticle = EffectManager.Instance.ShowEffect(EffectType.TrailParticle, startPosition);

                if (trailParticle != null)
                {
                    trailParticle.transform.DOMove(targetPosition, 0.3f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        trailParticle.SendMessage("Disable");
                    });
                }

                SoundManager.Instance.PlayFX(SoundType.UIIngameRemainMove);

                yield return Yielders.WaitForSeconds(0.3f);

                // The old kind is removed from the spawn checker before the kind changes, and the
                // new kind is added after, so the checker's counts follow the converted tile.
                m_tileSpawnChecker.RemoveOnBoard(targetTile.m_kind, targetTile.m_colorInfo);
                if (randomItem == 0)
                {
                    int lineType = Random.Range(0, 2);
                    if (lineType == 1)
                    {
                        targetTile.m_kind = TileKind.special_horizontal;
                    }
                    else
                    {
                        targetTile.m_kind = TileKind.special_vertical;
                    }
                }
                else if (randomItem == 1)
                {
                    targetTile.m_kind = TileKind.special_bomb;
                }

                m_tileSpawnChecker.AddSpawn(targetTile.m_kind, targetTile.m_colorInfo);
                
                targetTile.m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(targetTile);
                EffectManager.Instance.ShowEffect(EffectType.NormalExplosion, targetTile.m_linkedGameObject.transform);
                
            }

            // i + 1 is the number of moves used up so far in this loop.
            UpdateRemainMoveToCurrentScore(i + 1);
            --m_clearConditionChecker.RemainMoves;
            
            if (uiGame != null)
            {
                uiGame.UpdateStarRate();
                uiGame.UpdateMoveText();
            }
        }

        // FinalMatchProcess is started but not awaited, so this coroutine ends as soon as the
        // converted tiles are handed over.
        StartCoroutine(FinalMatchProcess(generatedTileList));
    }
}
