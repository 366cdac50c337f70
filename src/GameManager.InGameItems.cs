/*
 * Runs the effects of in-game items (booster-named effects and sounds) as coroutines, along with
 * the per-turn board helpers they share: score popups, color-changer rerolls, time-bomb counts,
 * bowling-pin multi-tiles, underlay reveals, location swaps and tile spawners. The item coroutines
 * lock input through m_inputable at their start. They restore it, together with m_gameState
 * Playing, only at the very end, so any early exit for mission success, mission failure or a
 * failed shuffle leaves input locked. The match path follows a fixed order: destroy, animate,
 * remove from the model, record for clear conditions, drop and spawn, wait for physics on portal
 * boards, then toy, underlay, switch, generator and shuffle steps. Spawners append to the caller's
 * spawned list on portal boards, which is what lets the later wait loop track their physics-driven
 * fall.
 */
using ElneFen.Logic;
using DG.Tweening;
using ProtoBufClientData;
using PelbeLor.Library;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public partial class GameManager : TMonoSingleton<GameManager>
{

    /// <summary>
    /// Clears an already chosen set of tiles (hammer target or cupid color group) and then runs the
    /// same cascade a normal move runs. For hammer and cupid the preDelay argument is overwritten,
    /// so only other item types honour the caller's value. Returning early on mission success,
    /// failure or a failed shuffle skips the final block, leaving m_inputable false and
    /// m_currentIngameItem unchanged.
    /// </summary>
    public IEnumerator IngameItemMatchProcess(IngameItemType usedItemType, Tile selectedTile, List<Tile> matchedTiles, float preDelay, int destroySequence)
    {
        List<TileUnderlay> matchedUnderlayTiles = new List<TileUnderlay>();

        m_inputable = false;

        // The hammer effect is mirrored on the left half of the board. With CurrentStageColumn 9,
        // 9 / 2 is 4 by integer division, so columns 0 to 3 get a flipped effect and column 4
        // onward keep the default facing.
        if (usedItemType == IngameItemType.hammer)
        {
            GameObject go = EffectManager.Instance.ShowEffect(EffectType.IngameItemHammer, selectedTile.m_linkedGameObject.transform);
            if (selectedTile.m_column < CurrentStageColumn / 2)
            {
                go.transform.localScale = new Vector3(-1, 1, 1);
            }
            preDelay = 0.87f;
        }
        else if (usedItemType == IngameItemType.cupid)
        {
            EffectManager.Instance.ShowEffect(EffectType.IngameItemCupid);
            SoundManager.Instance.PlayFX(SoundType.BoosterBowPrepare);

            preDelay = IngameItemColorClearPreDelay;
        }
       
        // Holds the logic back until the item's lead-in effect has played, so tiles don't vanish
        // before the hammer or bow lands.
        yield return Yielders.WaitForSeconds(preDelay);
        if (usedItemType == IngameItemType.cupid)
        {
            // Cupid needs an extra second after the heart animation and cupid effect before the
            // tiles are destroyed.
            matchedTiles.ForEach(tile => {
                tile.m_linkedGameObject.GetComponent<Animator>().Play(AnimatorHash.Heart);
            });
            PlayCupidEffect(selectedTile, matchedTiles);

            yield return Yielders.WaitForSeconds(1f);
        }

        // matchedTiles is passed by ref, so the destroy step may change the list. Every later
        // step, including removal, clear-condition counting and the match count shown, uses the
        // list as it comes back.
        MatchDestroyProcess(null, ref matchedTiles, destroySequence);
        // The view animation is awaited before the tiles leave the model, so the board doesn't
        // refill under tiles that are still being drawn.
        yield return StartCoroutine(MatchViewProcess(matchedTiles, matchedUnderlayTiles));

        m_tileBoard.RemoveTiles(matchedTiles);

        m_clearConditionChecker.AddMatchedTileResult(matchedTiles);

        // Gravity fill runs only after removal. The returned list of moved tiles is both animated
        // here and, on portal boards, polled below until each tile settles.
        var movedTiles = m_tileBoard.FillEmptyPlace();
        m_tileBoardView.FillTiles(movedTiles);

        UpdateTileOverlayStateOnDrop();

        List<Tile> spawnedTiles = m_tileBoard.SpawnNewTiles();
        m_tileBoardView.SpawnTiles(spawnedTiles);

        // On portal boards this call appends spawner-created tiles to spawnedTiles. That makes
        // them part of the settle loop below.
        SpawnNewTileBelowSpawner(spawnedTiles, false);

        // Counts broken blocks and may show the awesome effect; it is based on the list left after
        // the destroy step.
        ShowMatchResult(matchedTiles.Count);

        // On portal boards tiles fall through Rigidbody2D physics. Each frame, tiles whose body
        // has turned kinematic count as landed and are dropped from both lists. The cascade
        // continues only once both lists are empty, so the lists are consumed here.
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
            // A zero-second wait still yields, so on boards without portals the cascade resumes on
            // a later frame.
            yield return Yielders.WaitForSeconds(0f);
        }

        yield return StartCoroutine(ToyMatchProcess());

        yield return StartCoroutine(UnderlayObjectRevealProcess());

        // The success check runs before switch, generator and shuffle steps, so a win ends the
        // sequence without further board changes.
        bool missionSuccess = CheckMissionSuccess();
        if (missionSuccess)
        {
            yield break;
        }

        yield return StartCoroutine(SwitchTileProcess());

        yield return StartCoroutine(GeneratorTileProcess());

        if (CheckMissionFailed())
        {
            yield break;
        }

        // m_shuffleFailed marks that the shuffle ended in game over; nothing after it may run
        // then.
        yield return StartCoroutine(ShuffleProcess());
        if (m_shuffleFailed)
        {
            yield break;
        }

        UpdateTileOverlayState();

        // Only ItemProcessing is turned back into Playing; any other state reached during the
        // cascade is kept.
        if (m_gameState == GameState.ItemProcessing)
        {
            m_gameState = GameState.Playing;
        }
        m_currentIngameItem = IngameItemType.none;
        m_inputable = true;
    }

    /// <summary>
    /// Uses a magic-wand effect to turn the chosen tile into a random special. The item is consumed
    /// before any effect plays. Unlike the match item, it runs no cascade: it only recomputes
    /// matches and returns to Playing.
    /// </summary>
    public IEnumerator IngameItemRandomBoxProcess(Tile selectedTile)
    {
        m_inputable = false;

        ClientDataManager.Instance.UseUserItem(m_currentIngameItem);
        UIGame uiGame = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (uiGame != null)
        {
            uiGame.UpdateSetItemInfo();
        }

        // Mirrored on the left half of the board by the same integer-division rule as the hammer.
        GameObject goMagicWand = EffectManager.Instance.ShowEffect(EffectType.IngameItemRandomItem, selectedTile.m_linkedGameObject.transform);
        if (selectedTile.m_column < CurrentStageColumn / 2)
        {
            goMagicWand.transform.localScale = new Vector3(-1, 1, 1);
        }
        SoundManager.Instance.PlayFX(SoundType.BoosterMagicwandPrepare);
        yield return Yielders.WaitForSeconds(0.87f);
        SoundManager.Instance.PlayFX(SoundType.BoosterMagicwandUsed);

        // Random.Range with ints excludes the upper bound, so the roll is 0 to 99. Rolls 0–24 give
        // horizontal (25%), 25–49 give vertical (25%), 50–94 give bomb (45%) and 95–99 give color
        // cube (5%).
        int randomValue = Random.Range(0, 100);
        if (0 <= randomValue && randomValue < 25)
        {
            selectedTile.m_kind = TileKind.special_horizontal;
            selectedTile.m_colorInfo = TileColorInfo.none;
        }
        else if (25 <= randomValue && randomValue < 50)
        {
            selectedTile.m_kind = TileKind.special_vertical;
            selectedTile.m_colorInfo = TileColorInfo.none;
        }
        else if (50 <= randomValue && randomValue < 95)
        {
            selectedTile.m_kind = TileKind.special_bomb;
            selectedTile.m_colorInfo = TileColorInfo.none;
        }
        else
        {
            // Only the color cube keeps a color, drawn from what the stage can spawn; the line
            // specials are set to colorless.
            selectedTile.m_kind = TileKind.special_colorcube;
            GetRandomColorBasedOnSpawnableInfo(out selectedTile.m_colorInfo);
        }

        selectedTile.m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(selectedTile);
        // The tile's kind changed in place, so the match lists are rebuilt before overlays are
        // refreshed from them.
        m_tileBoard.FindMatchTiles();
        UpdateTileOverlayState();

        m_gameState = GameState.Playing;
        m_inputable = true;
    }

    /// <summary>
    /// Shuffles the board through a mirror-ball item and allows at most three shuffles to produce a
    /// board with a match. Trace: each failed attempt raises check to 1, 2 and then 3. The next
    /// loop pass sees check &gt;= 3, calls game over, sets m_shuffleFailed and leaves input locked.
    /// </summary>
    public IEnumerator IngameItemShuffleProcess()
    {
        m_inputable = false;

        SoundManager.Instance.PlayFX(SoundType.BoosterMirrstarallPrepare);
        EffectManager.Instance.ShowEffect(EffectType.IngameItemMirrorBall);

        ClientDataManager.Instance.UseUserItem(m_currentIngameItem);
        UIGame uiGame = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (uiGame != null)
        {
            uiGame.UpdateSetItemInfo();
        }

        yield return Yielders.WaitForSeconds(0.8f);
        int check = 0;
        do
        {
            if (check >= 3)
            {
                GameOver(null, null);
                m_shuffleFailed = true;
                yield break;
            }
            int count = 0;
            // For stage 28 during a tutorial, the board is reshuffled until some match group holds
            // five or more tiles. count is raised before each try, so the loop gives up after 1001
            // shuffles and keeps the last board.
            if (CurrentStage.Number == 28 && TutorialMananger.Instance.IsShowingTutorial)
            {
                while (true)
                {
                    bool isCreate = false;
                    count++;
                    m_tileBoard.Shuffle();
                    m_tileBoard.FindMatchTiles();
                    foreach (var list in m_tileBoard.MatchedList)
                    {
                        if (list.Count >= 5)
                        {
                            isCreate = true;
                            break;
                        }
                    }
                    if (isCreate)
                    {
                        break;
                    }
                    if (count > 1000)
                    {
                        break;
                    }
                }
            }
            else
            {
                m_tileBoard.Shuffle();
            }
            // Overlays are switched off before the view animates the new layout. The loop
            // condition calls FindMatchTiles, which both tests for a match and leaves the match
            // lists current for the overlay update.
            m_tileBoardView.SetOverlayOff(m_tileBoard);
            yield return StartCoroutine(m_tileBoardView.Shuffle(m_tileBoard));
            check++;
        } while (!m_tileBoard.FindMatchTiles());

        UpdateTileOverlayState();

        m_gameState = GameState.Playing;
        m_inputable = true;
    }

    // 추가 이동 후 보드 셔플 처리.
    public IEnumerator AfterAddMoveAction()
    {
        // Used after moves were added. It performs only the shuffle check and hands control back,
        // with no item consumption or cascade.
        yield return StartCoroutine(ShuffleProcess());
        if (m_shuffleFailed)
        {
            yield break;
        }

        UpdateTileOverlayState();
        m_gameState = GameState.Playing;
        m_inputable = true;
    }

    // 타겟 색 변경.
    public IEnumerator ChangeTargetColor(TileColorInfo newColor)
    {
        // Item panels are closed whether or not a target was picked. Without a target the item
        // isn't consumed and play resumes, though m_currentIngameItem stays set.
        UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (gameUI != null)
        {
            gameUI.DIsableAllItemPanel();
        }

        if (m_colorChangeTarget == null)
        {
            m_gameState = GameState.Playing;
            m_inputable = true;
            yield break;
        }

        // The item is consumed only once a target exists. Input is locked after that point, so the
        // UI count updates first.
        ClientDataManager.Instance.UseUserItem(m_currentIngameItem);
        if (gameUI != null)
        {
            gameUI.UpdateItemCount();
        }

        m_inputable = false;

        SoundManager.Instance.PlayFX(SoundType.BoosterMagichatPrepare);
        EffectManager.Instance.ShowEffect(EffectType.IngameItemMagicHat, m_colorChangeTarget.m_linkedGameObject.transform);

        yield return Yielders.WaitForSeconds(0.8f);
        SoundManager.Instance.PlayFX(SoundType.BoosterMagichatUsed);

        // The color changes in the model first, and the sprite is then rebuilt from the tile, so
        // both agree.
        m_colorChangeTarget.m_colorInfo = newColor;
        TileView tileView = m_colorChangeTarget.m_linkedGameObject.GetComponent<TileView>();       // TileView.cs
        tileView.SetSpriteFor(m_colorChangeTarget);

        m_colorChangerItemUseCount++;
        
        // Clearing the target and item type before the shuffle means a failed shuffle still leaves
        // no pending color change.
        m_colorChangeTarget = null;

        m_currentIngameItem = IngameItemType.none;

        // A recolored tile can change which matches exist, so the same shuffle check as the other
        // items runs before input returns.
        yield return StartCoroutine(ShuffleProcess());
        if (m_shuffleFailed)
        {
            yield break;
        }

        UpdateTileOverlayState();
        
        m_gameState = GameState.Playing;
        m_inputable = true;
    }

    /// <summary>
    /// Returns to Playing only from the three item states. m_inputable and m_currentIngameItem are
    /// not touched, so a coroutine already running keeps its own lock.
    /// </summary>
    public void CancelItemUse()
    {
        if (m_gameState == GameState.UseItem ||
            m_gameState == GameState.ItemProcessing ||
            m_gameState == GameState.ItemWaiting)
        {
            m_gameState = GameState.Playing;
        }
    }

    /// <summary>
    /// Adds the calculator's current score and places the popup at the given cell. The score is
    /// added even when no effect object comes back; only the popup is skipped then.
    /// </summary>
    public void UpdateCurrentScore(int scoreRow, int scoreColumn)
    {
        int score = ScoreCalculator.Instance.GetScore();
        CurrentScore += score;

        GameObject go = EffectManager.Instance.ShowEffect(EffectType.ScoreEffect);
        if (go != null)
        {
            TextMeshPro tmp = go.GetComponentInChildren<TextMeshPro>();
            tmp.text = score.ToString();
            go.transform.position = TileUtility.RowColumnToPosition(CurrentStageRow,CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, scoreRow, scoreColumn);
        }
    }

    public void UpdateCurrentScore(List<Tile> currentDestroyTiles)
    {
        // Null entries are removed from the caller's own list, so the caller sees the pruned list
        // afterwards. When nothing is left, no score is added and no popup appears.
        currentDestroyTiles.RemoveAll(t => t == null);
        if (currentDestroyTiles.Count == 0)
        {
            return;
        }

        int score = ScoreCalculator.Instance.GetScore(currentDestroyTiles);
        CurrentScore += score;        

        GameObject go = EffectManager.Instance.ShowEffect(EffectType.ScoreEffect);
        if (go != null)
        {
            TextMeshPro tmp = go.GetComponentInChildren<TextMeshPro>();
            tmp.text = score.ToString();

            // The popup is placed on one randomly chosen destroyed tile. The int Random.Range
            // excludes Count, so the index is always valid.
            int random = Random.Range(0, currentDestroyTiles.Count);
            go.transform.position = TileUtility.RowColumnToPosition(
                CurrentStageRow,
                CurrentStageColumn,
                CurrentStageWidth,
                CurrentStageHeight,
                currentDestroyTiles[random].m_row,
                currentDestroyTiles[random].m_column);
        }
    }

    public void UpdateRemainMoveToCurrentScore(int count)
    {
        // A logistic curve of the remaining moves: 1000 / (1 + 6^(-0.12·count)). Count 0 gives
        // 500. Count 10 gives 6^-1.2 ≈ 0.117, so 1000 / 1.117 ≈ 895, truncated to 895 and then to
        // 890. The value rises toward 1000 but stays below it, so the largest result after
        // rounding is 990.
        int score = (int)(1000.0f / (1.0f + Mathf.Pow(6.0f, (-0.12f * count))));

        score -= score % 10; // formula에 의해 일의 자리는 0으로 만들어 준다. Client에서 리워드 계산 시 일의 자리가 0이 되게 한다는 규칙이 있음.

        CurrentScore += score;
    }

    /// <summary>
    /// Gives every color-changer tile on the board a new color, except tiles in spawnedTile, which
    /// keep the color they spawned with. The board is walked through its non-generic enumerator,
    /// with empty cells coming back as null.
    /// </summary>
    protected void UpdateColorChanger(List<Tile> spawnedTile)
    {
        var e = m_tileBoard.m_tiles.GetEnumerator();
        while (e.MoveNext())
        {
            var tile = (Tile)e.Current;
            if (tile == null) continue;
            if (tile.m_kind != TileKind.normal_colorchanger) continue;
            if (spawnedTile != null && spawnedTile.Contains(tile)) continue;

            TileColorInfo newTileColor;
            bool result;
            // Rerolls until the color differs from the current one. If the stage can supply only
            // that same color, the tile keeps it after the capped number of tries.
            int rerollCount = 0;
            do { result = CurrentStage.GetRandomColorBasedOnSpawnableInfo(TileKind.normal_colorchanger, out newTileColor); rerollCount++; }
            while (result && newTileColor == tile.m_colorInfo && rerollCount < 1000);

            // If the stage has no spawn color for color changers, the normal-tile spawn info is
            // used instead. rerollCount is shared, so the fallback gets only the tries the first
            // loop left unused.
            if (!result)
            {
                do { result = CurrentStage.GetRandomColorBasedOnSpawnableInfo(TileKind.normal, out newTileColor); rerollCount++; }
                while (result && newTileColor == tile.m_colorInfo && rerollCount < 1000);
            }

            tile.m_colorInfo = newTileColor;
            TileView tileView = tile.m_linkedGameObject.GetComponent<TileView>();
            tileView.SetSpriteFor(tile);
            // Each recolored tile plays its pink-burst effect, so several can fire in one call.
            tileView.ShowPinkBoom();
        }
    }

    /// <summary>
    /// Adds 5 to every time bomb whose count is below belowThis, skipping exceptThese. With
    /// belowThis 3, a bomb at 2 becomes 7, while a bomb at 3 is unchanged.
    /// </summary>
    private void AddCountToAllTimeBomb(int belowThis, List<Tile> exceptThese = null)
    {
        var enumerator = m_tileBoard.m_tiles.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var tile = (Tile)enumerator.Current;
            if (tile == null) continue;
            if (tile.m_kind != TileKind.normal_timebomb) continue;
            if (exceptThese != null && exceptThese.Contains(tile)) continue;
            if (tile.m_count >= belowThis) continue;
            tile.m_count += 5; // 새로정해진 값으로 초기화.
            TileView tileView = tile.m_linkedGameObject.GetComponent<TileView>();
            tileView.SetCountdownText(tile.m_count, TileColorInfo.none);
        }
    }

    /// <summary>
    /// Counts every time bomb down by one, except newly spawned ones. spawnedTiles must be non-null
    /// because Contains is called on it. Bombs that hit exactly 0 go into timeOutTile and make the
    /// result false. A bomb going from 1 to 0 is reported, while one already at 0 moves to -1 and
    /// is not reported again.
    /// </summary>
    protected bool UpdateTimeBomb(List<Tile> spawnedTiles, out List<Tile> timeOutTile)
    {
        bool result = true;
        timeOutTile = new List<Tile>();
        
        var enumerator = m_tileBoard.m_tiles.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Tile tile = (Tile)enumerator.Current;
            if (tile == null) continue;
            if (tile.m_kind != TileKind.normal_timebomb) continue;
            if (spawnedTiles.Contains(tile)) continue;

            tile.m_count--;
            TileView tileView = tile.m_linkedGameObject.GetComponent<TileView>();//TileView.cs
            tileView.SetCountdownText(tile.m_count, TileColorInfo.none);

            if (tile.m_count == 0)
            {
                timeOutTile.Add(tile);
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// The tile's m_count is used as the key into m_multiTileDict; the dictionary indexer throws
    /// when the key is absent. The hit is counted for the clear condition before the decrease. The
    /// method returns true only when the pin group survives the hit. It returns false when the
    /// group is missing, already empty, or was just destroyed by this hit.
    /// </summary>
    protected bool BowlingPinProcess(Tile tile, ref List<Tile> matchedTiles, ref List<Tile> removeList)
    {
        MultiTile multiTile = m_multiTileDict[tile.m_count];
        if (multiTile == null)
        {
            return false;
        }

        if (multiTile.Count <= 0)
        {
            return false;
        }

        m_clearConditionChecker.AddBowlingPinCount(tile, 1);
        if (multiTile.DecreaseCount(tile) == false)
        {
            BowlingPinDestroy(tile.m_count, ref matchedTiles, ref removeList);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Walks the group's rectangle, with both corners included. Each multi-tile cell is added to
    /// matchedTiles once and all its copies are removed from removeList, so the group is destroyed
    /// through the match path rather than as a pending removal. A group from (3,4) to (4,5) covers
    /// four cells.
    /// </summary>
    private void BowlingPinDestroy(int multiTileKey, ref List<Tile> matchedTiles, ref List<Tile> removeList)
    {
        MultiTile multiTile = m_multiTileDict[multiTileKey];
        for (int i = multiTile.TopLeftRow; i <= multiTile.BottomRightRow; i++)
        {
            for (int j = multiTile.TopLeftColumn; j <= multiTile.BottomRightColumn; j++)
            {
                Tile multiTileCell = m_tileBoard.GetTileAt(i, j);
                if (multiTileCell == null)
                {
                    continue;
                }

                if (multiTileCell.IsMultiTile() == false)
                {
                    continue;
                }

                if (matchedTiles.Contains(multiTileCell) == false)
                {
                    matchedTiles.Add(multiTileCell);
                }

                if (removeList != null)
                {
                    removeList.RemoveAll(t => t == multiTileCell);
                }   
            }
        }
        multiTile.Destroy();
    }

    /// <summary>
    /// The move count lives on the clear-condition checker, so the move display is refreshed from
    /// there after the change.
    /// </summary>
    public void AddMove(int additionalMove)
    {
        m_clearConditionChecker.RemainMoves += additionalMove;

        UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (gameUI != null)
        {
            gameUI.UpdateMoveText();
        }
    }

    /// <summary>
    /// Raises the score to exactly the one-star threshold, replacing it rather than adding, when no
    /// star has been reached yet. A rate of 1 or more returns without touching the score.
    /// </summary>
    public void SetCurrentScoreToMinimumStarRate()
    {
        if (m_currentStarRate >= 1)
        {
            return;
        }

        CurrentScore = CurrentStage.Star1Score;
        m_currentStarRate = 1;

        UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (gameUI != null)
        {
            gameUI.UpdateGameGoal(TileKind.none, TileColorInfo.none);
            gameUI.UpdateStarRate();
        }
    }

    /// <summary>
    /// Waits first for the StartItemSetting state and then for input to be open, so start items are
    /// placed only after the board has finished its own setup. Converted tiles are revealed one at
    /// a time, 0.5 s apart; three tiles take 1.5 s.
    /// </summary>
    public IEnumerator WaitForStartItemMaking()
    {
        while (m_gameState != GameState.StartItemSetting)
        {
            yield return null;
        }

        while (m_inputable == false)
        {
            yield return null;
        }

        m_inputable = false;
        var convertedTiles = SetupStartItem();

        if (convertedTiles != null)
        {
            for (int i = 0; i < convertedTiles.Count; i++)
            {
                EffectManager.Instance.ShowEffect(EffectType.Change, convertedTiles[i].m_linkedGameObject.transform);
                SoundManager.Instance.PlayFX(SoundType.SpecialStart);

                convertedTiles[i].m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(convertedTiles[i]);
                yield return Yielders.WaitForSeconds(0.5f);
            }

            m_tileBoard.FindMatchTiles();
            UpdateTileOverlayState();
        }

        // After the start items, the character's start skill may run. Skills not aimed at Etc can
        // change the board, so the success check and shuffle follow them.
        m_gameState = GameState.StartSkill;


        Character character = ClientDataManager.Instance.GetCurrentCharacter();
        if (character != null)
        {
            Skill skill = character.Skill;
            if (skill != null)
            {
                if (skill.InvokeType == InvokeType.start && skill.CanActivate())
                {
                    // The server-side skill counter is raised before the skill runs, so it counts
                    // activations even if the sequence ends early.
                    m_currentSkillUseCountForServer++;
                    yield return StartCoroutine(skill.ActivateStartSkill());

                    if (skill.Target() != AffectTo.Etc)
                    {
                        bool missionSuccess = CheckMissionSuccess();
                        if (missionSuccess)
                        {
                            yield break;
                        }
                        yield return StartCoroutine(ShuffleProcess());
                        if (m_shuffleFailed)
                        {
                            yield break;
                        }
                        UpdateTileOverlayState();
                    }
                }
            }
        }
        m_gameState = GameState.Playing;
        m_inputable = true;
    }

    /// <summary>
    /// Reveals each hidden underlay object once no tile underlay remains anywhere in its rectangle.
    /// The cell scan stops at the first covered cell.
    /// </summary>
    public IEnumerator UnderlayObjectRevealProcess()
    {
        if (m_underlayObjectDict == null || m_underlayObjectDict.Count == 0)
        {
            yield break;
        }

        using (var e = m_underlayObjectDict.GetEnumerator())
        {
            while (e.MoveNext())
            {
                var underlayObject = e.Current.Value;
                if (underlayObject.IsRevealed)
                {
                    continue;
                }

                bool willReveal = true;

                for (int i = underlayObject.TopLeftRow; i <= underlayObject.BottomRightRow; ++i)
                {
                    for (int j = underlayObject.TopLeftColumn; j <= underlayObject.BottomRightColumn; ++j)
                    {
                        if (m_tileBoard.GetTileUnderlayAt(i, j) != null)
                        {
                            willReveal = false;
                            break;
                        }
                    }

                    if (!willReveal)
                    {
                        break;
                    }
                }

                if (willReveal)
                {
                    // Marking the object as revealed before the animation keeps later passes from
                    // revealing or counting it twice. Each reveal waits 0.1 s before the clear
                    // condition is updated.
                    underlayObject.IsRevealed = true;
                    underlayObject.LinkedUnderlayObjectView.m_animator.Play(AnimatorHash.Destroy);

                    yield return Yielders.WaitForSeconds(0.1f);

                    m_clearConditionChecker.AddUnderlayCount(TileKind.UnderlayerObject);
                }
            }
        }
    }

    protected void ShowMatchResult(int matchedCount)
    {
        MissionManager.Instance.AddBrokenBlock(matchedCount);
        MissionManager.Instance.RecordBlockDestroyCountInOneMove(matchedCount);

        // Fifteen or more tiles in one result trigger the character's like animation, effect and
        // sound; fourteen only record the mission counts.
        if (matchedCount >= 15)
        {
            PlayCharacterAnimation(AnimatorHash.Like);
            EffectManager.Instance.ShowEffect(EffectType.AwesomeEffect, new Vector3(0, 160));
            SoundManager.Instance.PlayFX(SoundType.UIIngameAwesome);
        }
    }

    /// <summary>
    /// Each location-changer tile, obstacle or normal, swaps cells with a randomly chosen
    /// transformable tile. A picked tile is taken out of the pool, so no tile is chosen twice.
    /// Without changers or candidates it returns at once, with no wait.
    /// </summary>
    public IEnumerator LocationChangeProcess()
    {
        List<Tile> locationChangers = null;
        var e = m_tileBoard.m_tiles.GetEnumerator();
        while (e.MoveNext())
        {
            var tile = (Tile)e.Current;
            if (tile == null) continue;
            if (tile.m_kind != TileKind.obstacle_locationChanger && tile.m_kind != TileKind.normal_locationChanger) continue;

            if (locationChangers == null) locationChangers = new List<Tile>();
            locationChangers.Add(tile);
        }

        if (locationChangers == null) yield break;

        List<Tile> transformableTIles = m_tileBoard.GetTransformableTiles();
        if (transformableTIles.Count == 0) yield break;

        m_tileBoardView.SetOverlayOff(m_tileBoard);
        foreach (var ltile in locationChangers)
        {
            Tile selected = transformableTIles[Random.Range(0, transformableTIles.Count)];
            transformableTIles.Remove(selected);

            Vector3 lloc = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, ltile.m_row, ltile.m_column);
            Vector3 sloc = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, selected.m_row, selected.m_column);

            // selected's cell is saved before it is overwritten, so ltile can take it afterwards.
            int tr = selected.m_row;
            int tc = selected.m_column;
            selected.m_row = ltile.m_row;
            selected.m_column = ltile.m_column;
            ltile.m_row = tr;
            ltile.m_column = tc;

            TileView ltileView = ltile.m_linkedGameObject.GetComponent<TileView>();
            TileView selectedView = selected.m_linkedGameObject.GetComponent<TileView>();

            ltileView.TurnOnEffect();
            selectedView.TurnOnEffect();

            // View coordinates are swapped in the same order: selectedView reads ltileView's row
            // and column before these are replaced by the saved cell.
            selectedView.row = ltileView.row;
            selectedView.column = ltileView.column;
            ltileView.row = tr;
            ltileView.column = tc;

            // Both tiles are written back into the board at their new cells. The tweens then move
            // ltile to selected's old position and selected to ltile's old one.
            m_tileBoard.SetTileAt(ltile);
            m_tileBoard.SetTileAt(selected);
            ltile.m_linkedGameObject.transform.DOLocalMove(sloc, 0.5f);
            selected.m_linkedGameObject.transform.DOLocalMove(lloc, 0.5f);
        }
        // All swaps start their 0.5 s tweens together, so one wait covers every swap.
        yield return Yielders.WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Without a PortalManager, each spawner runs as its own coroutine that is started but not
    /// awaited, so the caller goes on at once. With portals, the spawner runs immediately and
    /// appends its tiles to spawnedTiles.
    /// </summary>
    public void SpawnNewTileBelowSpawner(List<Tile> spawnedTiles, bool exceptItem = false)
    {
        if (m_tileBoard.m_etcTileSpawner == null || m_tileBoard.m_etcTileSpawner.Count == 0)
        {
            return;
        }
        using (var e = m_tileBoard.m_etcTileSpawner.GetEnumerator())
        {
            while (e.MoveNext())
            {
                Tile tileSpawner = e.Current;

                if (PortalManager == null)
                {
                    StartCoroutine(TileSpawnerProcess(tileSpawner, exceptItem));
                }
                else
                {
                    TileSpawnerProcessInPortalBoard(tileSpawner, spawnedTiles, exceptItem);
                }
            }
        }
    }

    //포탈이 없는 보드에서 스포너 타일 작동
    private IEnumerator TileSpawnerProcess(Tile generatorTile, bool exceptItem = false)
    {
        int minRow = generatorTile.m_row + 1;
        int maxRow = minRow;
        bool isTileSpawned = false;

        for (; m_tileBoard.IsInTileBoard(maxRow, generatorTile.m_column); ++maxRow)
        {
            if (m_tileBoard.GetTileAt(maxRow, generatorTile.m_column) != null) // 비어있지 않으면
            {
                break; // 생성할 자리가 없다.
            }

            if (!m_tileBoard.IsValidTileLocation(maxRow, generatorTile.m_column)) // 비정상이면
            {
                continue; //continue로 다음 타일 체크
            }

            TileInfo createdByMagicHatTileInfo = CurrentStage.GetRandomTileInfoCreatedByBlockMaker(exceptItem); // 생성할 수 있는 타일이 없으면 차단해줌
            if (createdByMagicHatTileInfo.kind == (int)TileKind.none)
            {
                break;
            }

            Tile newTile = m_tileBoard.CreateTile((TileKind)createdByMagicHatTileInfo.kind, (TileColorInfo)createdByMagicHatTileInfo.color, createdByMagicHatTileInfo.count, maxRow, generatorTile.m_column);
            newTile.m_linkedGameObject = m_tileBoardView.Pop();
            newTile.m_linkedGameObject.SetActive(true);
            TileView tileView = newTile.m_linkedGameObject.GetComponent<TileView>();
            tileView.Reset();
            tileView.Initialize(newTile.m_kind, newTile.m_colorInfo, newTile.m_row, newTile.m_column);


            //타일이 생성 되는 순간 생성된 타일 위치 지정
            newTile.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(
               CurrentStageRow,
               CurrentStageColumn,
               CurrentStageWidth,
               CurrentStageHeight,
               generatorTile.m_row,
               generatorTile.m_column);
            tileView.SetSpriteFor(newTile);

            var targetLocation = TileUtility.RowColumnToPosition(
                CurrentStageRow,
                CurrentStageColumn,
                CurrentStageWidth,
                CurrentStageHeight,
                newTile.m_row,
                newTile.m_column);

            newTile.m_linkedGameObject.transform.DOLocalMove(targetLocation, 0.3f).SetEase(Ease.OutBack, 1.1f, 0f);

            TileSpawnChecker.AddSpawn((TileKind)newTile.m_kind, newTile.m_colorInfo);

            isTileSpawned = true;

            yield return null;
        }

        // The spawner's action animation plays only if at least one tile was made.
        if (isTileSpawned)
        {
            AnimationTileView animationTileView = generatorTile.m_linkedGameObject.GetComponent<AnimationTileView>();
            if (animationTileView != null)
            {
                animationTileView.m_animator.SetTrigger(AnimatorHash.Action);
            }
        }
    }

    //포탈 관련 스포너 타일 작동
    private void TileSpawnerProcessInPortalBoard(Tile generatorTile, List<Tile> spawnedTiles, bool exceptItem = false)
    {
        bool isTileGenerated = false;

        List<RowColumn> dropLineInfo = PortalManager.FindDropLineStartedFromTileSpawner(generatorTile);
        if (dropLineInfo.Count <= 1)
        {
            return;
        }

        int maxIdx = dropLineInfo.Count - 1;
        for (int idx = 1; idx < dropLineInfo.Count; ++idx)
        {
            Tile tile = m_tileBoard.GetTileAt(dropLineInfo[idx].row, dropLineInfo[idx].column);
            if (tile == null)
            {
                if (!m_tileBoard.HasFixingWrapper(dropLineInfo[idx].row, dropLineInfo[idx].column))
                {
                    continue;
                }
            }

            maxIdx = idx - 1;
            break;
        }

        // Fills from the deepest free entry back to entry 1. Each next tile starts one row higher
        // above the spawner (row - step), so the tiles stack as they fall in. With entries 1–3
        // free, tiles go to entries 3, 2 and 1, starting at the spawner row, the row above it and
        // two rows above it.
        int step = 0;
        int i = maxIdx;
        while (i > 0)
        {
            TileInfo createdByMagicHatTileInfo = CurrentStage.GetRandomTileInfoCreatedByBlockMaker(exceptItem); // 생성할 수 있는 타일이 없으면 차단해줌
            if (createdByMagicHatTileInfo.kind == (int)TileKind.none)
            {
                break;
            }

            Tile newTile = m_tileBoard.CreateTile((TileKind)createdByMagicHatTileInfo.kind, (TileColorInfo)createdByMagicHatTileInfo.color, createdByMagicHatTileInfo.count, dropLineInfo[i].row, dropLineInfo[i].column);
            newTile.m_linkedGameObject = m_tileBoardView.Pop();
            newTile.m_linkedGameObject.SetActive(true);
            spawnedTiles.Add(newTile);
            TileView tileView = newTile.m_linkedGameObject.GetComponent<TileView>();
            tileView.Reset();
            tileView.Initialize(newTile.m_kind, newTile.m_colorInfo, newTile.m_row, newTile.m_column);

            //타일이 생성 되는 순간 생성된 타일 위치 지정
            newTile.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(
               CurrentStageRow,
               CurrentStageColumn,
               CurrentStageWidth,
               CurrentStageHeight,
               generatorTile.m_row - step,
               generatorTile.m_column);
            tileView.SetSpriteFor(newTile);
            tileView.SetSortingLayer("Backend");
            tileView.SetStartPosition(generatorTile.m_linkedGameObject.GetComponent<TileView>().transform.position.y);

            TileSpawnChecker.AddSpawn((TileKind)newTile.m_kind, newTile.m_colorInfo);

            var list = dropLineInfo;
            var row = generatorTile.m_row;
            var column = generatorTile.m_column;
            tileView.SetDestinationPosition();
            tileView.FindNextPortal(row, column, newTile.m_row, newTile.m_column, list);
            // Tiles fall by physics with a fixed downward velocity of 1000. The match coroutine's
            // settle loop waits for the body to turn kinematic again, so an existing body must be
            // made non-kinematic here.
            Rigidbody2D rigidbody = newTile.m_linkedGameObject.GetComponent<Rigidbody2D>();
            if (rigidbody == null)
            {
                Rigidbody2D addedComponent = newTile.m_linkedGameObject.AddComponent<Rigidbody2D>();
                addedComponent.velocity = Vector2.down * 1000;//중력 대신 적용할 속도
            }
            else
            {
                rigidbody.isKinematic = false;
                rigidbody.velocity = Vector2.down * 1000;
            }

            isTileGenerated = true;
            --i;
            ++step;
        }

        if (isTileGenerated)
        {
            AnimationTileView animationTileView = generatorTile.m_linkedGameObject.GetComponent<AnimationTileView>();
            if (animationTileView != null)
            {
                animationTileView.m_animator.SetTrigger(AnimatorHash.Action);
            }
        }
    }

    // 보드 초기화 확률 관련
    public void ResetTileboardInitializeRetryProb()
    {
        // Clears both the retry probability and the pending-reset flag.
        m_tileBoardInitializeRetryProbCurrent = 0;
        m_needTileBoardInitializeRetryProbReset = false;
    }
    /// <summary>
    /// A pending reset takes precedence: that call only resets and adds nothing. Otherwise the
    /// per-play step is added and capped. With step 10 and max 30, successive calls give 10, 20,
    /// 30, 30.
    /// </summary>
    public void IncreaseTileboardInitializeRetryProb()
    {
        if (m_needTileBoardInitializeRetryProbReset)
        {
            ResetTileboardInitializeRetryProb();
            return;
        }

        m_tileBoardInitializeRetryProbCurrent += m_gameConstData.TileBoardInitializeRetryProbPerPlay;
        if (m_tileBoardInitializeRetryProbCurrent > m_tileBoardInitializeRetryProbabMax)
        {
            m_tileBoardInitializeRetryProbCurrent = m_tileBoardInitializeRetryProbabMax;
        }
    }

    public void SetCharacter(GameObject characterGameObject)
    {
        // GetComponentInChildren also searches the object itself and returns the first Animator
        // found, or null when there is none.
        m_characterAnimator = characterGameObject.GetComponentInChildren<Animator>();
    }
}
