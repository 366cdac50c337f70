/*
 * Resolves the board after a player move, a super cube or a skill. It destroys the targeted tiles
 * and their wrapper and underlay layers, updates score, goal and move state, refills and spawns
 * tiles, and then runs the board's follow-up processes in a fixed order. SuperCubeMatchProcess,
 * MatchProcess and the tile overload of SkillMatchProcess share the same tail: remove tiles,
 * refill, wait for settling on portal stages, then the toy and underlay reveal steps, mission
 * checks and a shuffle. Each coroutine sets m_inputable false on entry and sets it true again only
 * at the end of a path that runs to completion; exits on mission success, mission failure, game
 * over or a failed shuffle leave input blocked. ShuffleProcess reports its outcome only through
 * m_shuffleFailed, which each caller reads right after yielding on it.
 */
using BPProtocol;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelbeLor.Library;
using UnityEngine;
public partial class GameManager : TMonoSingleton<GameManager> {

  /// <summary>
  /// Coroutine that looks for an ice tile near (row, column) and stops silently if FindNearIceTile
  /// returns null. An IceMaker with an AnimationTileView first plays its Action trigger and gets
  /// 0.5 s before the smoke appears; other ice tiles show the smoke at once.
  /// </summary>
  private IEnumerator ShowIceEffect(int row, int column) {
    Tile iceTile = this.m_tileBoard.FindNearIceTile(row, column);
    if (iceTile == null) yield break;
    if (iceTile.m_kind == TileKind.IceMaker) {
      AnimationTileView animationTileView = iceTile.m_linkedGameObject.GetComponent<AnimationTileView>();
      if ((UnityEngine.Object) animationTileView != (UnityEngine.Object) null) {
        animationTileView.m_animator.SetTrigger(AnimatorHash.Action);
        yield return Yielders.WaitForSeconds(0.5f);
      }
    }
    // The smoke is shown at the ice tile's transform, not at the target cell, and is then turned
    // to point toward the target.
    GameObject icemokeEffect = PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.Icemoke2, iceTile.m_linkedGameObject.transform);
    if ((UnityEngine.Object) icemokeEffect != (UnityEngine.Object) null) {
      icemokeEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
      // Rows are compared before columns. An ice tile one row above the target by index (larger
      // m_row) gets 0°, one row below gets 180°, and a tile in the same row with a larger column
      // gets 90°, a smaller one -90°. When both row and column match, the rotation is left as the
      // effect was created.
      if (iceTile.m_row > row)
        icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
      else if (iceTile.m_row < row)
        icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180f);
      else if (iceTile.m_column > column)
        icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90f);
      else if (iceTile.m_column < column)
        icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90f);
    }
    // The spread sound plays whenever a nearby ice tile was found, even if ShowEffect returned
    // null.
    PelbeLor.Library.TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.BlockIceSpread, false);
  }

  /// <summary>
  /// Synchronous counterpart of ShowIceEffect for a nearby honey underlay. It has no animation wait
  /// and no sound, and it returns early if either the underlay or the effect is missing.
  /// </summary>
  private void ShowHoneyEffect(int row, int column) {
    TileUnderlay tileUnderlay = this.m_tileBoard.FindNearHoneyTile(row, column);
    if (tileUnderlay == null) return;
    GameObject icemokeEffect = PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.Icemoke2, tileUnderlay.m_linkedGameObject.transform);
    if (!((UnityEngine.Object) icemokeEffect != (UnityEngine.Object) null))
      return;
    icemokeEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
    if (tileUnderlay.m_row > row)
      icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
    else if (tileUnderlay.m_row < row)
      icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 180f);
    else if (tileUnderlay.m_column > column)
      icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90f);
    else {
      // Reached only when the rows are equal and the honey column is not greater. An equal column
      // means the same cell, so the effect keeps its default rotation.
      if (tileUnderlay.m_column >= column)
        return;
      icemokeEffect.transform.rotation = Quaternion.Euler(0.0f, 0.0f, -90f);
    }
  }

  /// <summary>
  /// The selected tile acts as a black hole. Matched tiles are visited in square rings of growing
  /// distance around it, so nearer tiles are handled and pulled in first. Special tiles are
  /// processed in place, and the rest fly along a curve into the selected tile before the whole
  /// match is removed as one move.
  /// </summary>
  protected IEnumerator SuperCubeMatchProcess(Tile selectedTile, List<Tile> matchedTiles, float preDelay) {
    // Raised by any destroy step that reports SuccessWithClearCondition and later combined with
    // the clear-condition checker's result. It decides whether the goal trail effect is played.
    bool needUpdateClearConditionUI = false;
    // Collects each underlay removed during the sweep. After the refill it decides whether honey
    // generation runs.
    var matchedUnderlayTiles = new List<TileUnderlay>();
    this.m_inputable = false;
    yield return Yielders.WaitForSeconds(preDelay);
    PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.SuperNova, selectedTile.m_linkedGameObject.transform);
    PelbeLor.Library.TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.ComboStarStar, false);
    this.m_tileBoardPivotAnimator.SetTrigger(AnimatorHash.RainbowHole);
    GameManager.DestroyResult destroyResult;
    // The selected tile's wrapper and underlay are each removed from the board only when their
    // destroy call does not return Fail.
    if (selectedTile.IsDestroyBubbleToo()) {
      destroyResult = this.DestroyWrapper(selectedTile.m_row, selectedTile.m_column, DestroyBy.SuperOrb);
      if (destroyResult != GameManager.DestroyResult.Fail) {
        this.m_tileBoard.RemoveTileWrapper(selectedTile.m_row, selectedTile.m_column);
        PelbeLor.Library.TMonoSingleton<ScoreCalculator>.Instance.AddBrokenBlock(TileKind.UpperlayerWrap);
        if (destroyResult == GameManager.DestroyResult.SuccessWithClearCondition) {
          needUpdateClearConditionUI = true;
        }
      }
      destroyResult = this.DestroyUnderlay(selectedTile.m_row, selectedTile.m_column, DestroyBy.SuperOrb);
      if (destroyResult != GameManager.DestroyResult.Fail) {
        this.m_tileBoard.RemoveTileUnderlay(selectedTile.m_row, selectedTile.m_column);
        if (destroyResult == GameManager.DestroyResult.SuccessWithClearCondition) {
          needUpdateClearConditionUI = true;
        }
      }
    }
    // The selected tile itself is destroyed with DestroyBy.Default, unlike the swept tiles, which
    // use SuperOrb.
    selectedTile.Destroy(DestroyBy.Default);
    // Created lazily. It holds tiles that their own processes handle (generators, switches,
    // multi-life tiles, magic boxes). These tiles are taken out of matchedTiles after the sweep so
    // they are not removed as ordinary matches.
    List<Tile> removeList = null;
    // testCount paces the fly-in animation in batches. usedTime adds up those pauses so the final
    // wait can top the effect up to its full length.
    var testCount = 0;
    var usedTime = 0.0f;
    // Ring depth runs from 1 to biggerValue - 1. On a 9×9 board the depth goes to 8, which reaches
    // the opposite corner (8,8) from a selected tile at (0,0).
    var biggerValue = Mathf.Max(this.m_tileBoard.Rows, this.m_tileBoard.Columns);
    for (var depth = 1; depth < biggerValue; ++depth) {
      var checkColumnBegin = selectedTile.m_column - depth;
      var checkColumnEnd = selectedTile.m_column + depth;
      var checkRowBegin = selectedTile.m_row - depth;
      var checkRowEnd = selectedTile.m_row + depth;
      for (var row = checkRowBegin; row <= checkRowEnd; ++row) {
        for (var column = checkColumnBegin; column <= checkColumnEnd; ++column) {
          bool gotoTheBlackHole = false;
          // Only cells on the ring's border are visited, meaning cells exactly depth steps away in
          // row or column. Depth 1 covers the 8 neighbours and depth 2 covers 16 cells; inner
          // cells were already handled at a smaller depth.
          if (row == checkRowBegin || row == checkRowEnd || column == checkColumnBegin || column == checkColumnEnd) {
            Tile tile = this.m_tileBoard.GetTileAt(row, column);
            if (tile == null) {
              continue;
            }
            // Tiles that lie in the ring but are not part of the match are ignored.
            if (!matchedTiles.Contains(tile)) {
              continue;
            }
            // A tile held by a fixing wrapper loses only the wrapper. On success it is dropped
            // from matchedTiles so the tile itself stays on the board. This branch and the next
            // three skip the fly-in and the pacing count.
            if (this.HasFixingWrapper(tile.m_row, tile.m_column)) {
              destroyResult = this.DestroyWrapper(tile.m_row, tile.m_column, DestroyBy.SuperOrb);
              if (destroyResult != GameManager.DestroyResult.Fail) {
                tile.waitForDestroy = false;
                matchedTiles.Remove(tile);
                this.m_tileBoard.RemoveTileWrapper(tile.m_row, tile.m_column);
                PelbeLor.Library.TMonoSingleton<ScoreCalculator>.Instance.AddBrokenBlock(TileKind.Fence);
                if (destroyResult == GameManager.DestroyResult.SuccessWithClearCondition) {
                  needUpdateClearConditionUI = true;
                }
              }
            } else if (tile.IsGenerator()) {
              // The score counts a generator only when GeneratorTileMatchProcess returns true, but
              // the generator is added to removeList either way so it is never removed as a match.
              if (this.GeneratorTileMatchProcess(tile)) {
                PelbeLor.Library.TMonoSingleton<ScoreCalculator>.Instance.AddBrokenBlock(tile.m_kind);
              }
              if (removeList == null) {
                removeList = new List<Tile>();
              }
              removeList.Add(tile);
            } else if (tile.IsSwitch()) {
              this.SwitchTileMatchProcess(tile);
              if (removeList == null) {
                removeList = new List<Tile>();
              }
              removeList.Add(tile);
            } else if (!tile.CanDestroy()) {
              tile.waitForDestroy = false;
              matchedTiles.Remove(tile);
            } else {
              // Same wrapper and underlay clearing as for the selected tile. The underlay is read
              // before RemoveTileUnderlay so it can be recorded for the later honey check.
              if (tile.IsDestroyBubbleToo()) {
                destroyResult = this.DestroyWrapper(tile.m_row, tile.m_column, DestroyBy.SuperOrb);
                if (destroyResult != GameManager.DestroyResult.Fail) {
                  this.m_tileBoard.RemoveTileWrapper(tile.m_row, tile.m_column);
                  PelbeLor.Library.TMonoSingleton<ScoreCalculator>.Instance.AddBrokenBlock(TileKind.UpperlayerWrap);
                  if (destroyResult == GameManager.DestroyResult.SuccessWithClearCondition) {
                    needUpdateClearConditionUI = true;
                  }
                }
                destroyResult = this.DestroyUnderlay(tile.m_row, tile.m_column, DestroyBy.SuperOrb);
                if (destroyResult != GameManager.DestroyResult.Fail) {
                  matchedUnderlayTiles.Add(this.m_tileBoard.GetTileUnderlayAt(tile.m_row, tile.m_column));
                  this.m_tileBoard.RemoveTileUnderlay(tile.m_row, tile.m_column);
                  if (destroyResult == GameManager.DestroyResult.SuccessWithClearCondition) {
                    needUpdateClearConditionUI = true;
                  }
                }
              }
              // Multi-life tiles go to BowlingPinProcess when they are multi-cell tiles and to
              // DetectMultiLifeTileAndProcess otherwise. Either one can shrink matchedTiles
              // through ref, and a true result keeps the tile on the board. Single-life tiles are
              // destroyed with SuperOrb.
              if (!tile.IsSpawnAnotherTileAfterDestroy()) {
                if (tile.HasMultiLife()){
                  if (tile.IsMultiTile()){
                    // BOWLING PIN
                    if (BowlingPinProcess(tile, ref matchedTiles, ref removeList)){
                      if (removeList == null){
                        removeList = new List<Tile>();
                      }
                      removeList.Add(tile);
                    }
                  }else{
                    if (this.DetectMultiLifeTileAndProcess(tile, ref matchedTiles, DestroyBy.SuperOrb)) {
                      if (removeList == null) {
                        removeList = new List<Tile>();
                      }
                      removeList.Add(tile);
                    }
                  }
                }
                else {
                  tile.Destroy(DestroyBy.SuperOrb);
                }
              } else if (tile.m_kind == TileKind.MagicBox) {
                // A magic box always stays on the board. A true result from its processing only
                // raises the goal-UI flag.
                bool isStageClear = this.DetectMagicBoxTileAndProcess(tile, DestroyBy.SuperOrb);
                if (isStageClear) {
                  needUpdateClearConditionUI = true;
                }
                if (removeList == null) {
                  removeList = new List<Tile>();
                }
                removeList.Add(tile);
              }
              // True exactly when the tile is not in removeList, so only tiles that will leave the
              // board fly into the black hole.
              if (removeList == null || removeList != null && !removeList.Contains(tile)) {
                gotoTheBlackHole = true;
              }
              if (gotoTheBlackHole) {
                Vector3 tilePosition = tile.m_linkedGameObject.transform.position;
                Vector3 blackholePosition = selectedTile.m_linkedGameObject.transform.position;
                // The path goes from the tile to a waypoint and then to the selected tile. The
                // waypoint sits 100 units from the midpoint along the perpendicular (dir.y,
                // -dir.x), and CatmullRom turns this into a 0.35 s arc. For a tile directly left
                // of the selected tile, dir is (1,0) and the waypoint lies 100 units below the
                // midpoint.
                Vector3 centerPos = (tilePosition + blackholePosition) / 2.0f;
                Vector3 dir = (blackholePosition - tilePosition).normalized;
                Vector3 wayPoint = centerPos + new Vector3(dir.y, -dir.x) * 100.0f;
                tile.m_linkedGameObject.transform.DOPath(new Vector3[3]{ tilePosition, wayPoint, blackholePosition }, 0.35f, PathType.CatmullRom, PathMode.Full3D);
              }
              // A pause follows every fifth animated tile. Counts 1 to 4 pass through, count 5
              // meets 5 % 6 == 5, waits SuperCubeDelayPerLine and resets to 0, so a 12-tile sweep
              // pauses twice.
              ++testCount;
              if (testCount % 6 == 5) {
                yield return Yielders.WaitForSeconds(GameManager.SuperCubeDelayPerLine);
                usedTime += GameManager.SuperCubeDelayPerLine;
                testCount = 0;
              }
            }
          }
        }
      }
    }
    // Waits out the rest of SuperCubeEffectFullTime after the pacing pauses already spent, so the
    // refill starts after the whole effect.
    yield return Yielders.WaitForSeconds(GameManager.SuperCubeEffectFullTime - usedTime);
    // The kept tiles get destroySequence 0 and waitForDestroy false and are taken out of
    // matchedTiles. From here on the list holds only tiles that actually leave the board, and that
    // list drives progress, score, removal and the clear condition.
    if (removeList != null && removeList.Count > 0) {
      removeList.ForEach(tile => {
        tile.destroySequence = 0;
        tile.waitForDestroy = false;
      });
      matchedTiles.RemoveAll(tile => removeList.Contains(tile));
    }
    if (ClientDataManager.Instance.GetCurrentCharacter() != null) {
      ClientDataManager.Instance.GetCurrentCharacter().MatchProgress(matchedTiles);
    }
    this.UpdateCurrentScore(matchedTiles);
    // The position is captured before RemoveTiles because the goal trail starts from it
    // afterwards.
    Vector3 selectedTilePosition = selectedTile.m_linkedGameObject.transform.position;
    this.m_tileBoard.RemoveTiles(matchedTiles);
    // The checker's result can only raise the flag, never clear one already set during the sweep.
    bool result = this.m_clearConditionChecker.AddMatchedTileResult(matchedTiles);
    if (!needUpdateClearConditionUI) {
      needUpdateClearConditionUI = result;
    }
    // The super cube costs one move for both the clear-condition checker and the server move
    // counter.
    this.m_clearConditionChecker.MoveForward();
    ++this.m_currentUsedMoveCountForServer;
    UIGame uiGame = (UIGame) PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
    if ((UnityEngine.Object) uiGame != (UnityEngine.Object) null) {
      // The trail flies from the black hole through a random waypoint to the goal centre in 0.7 s.
      // The goal display is refreshed only when the trail arrives, together with the arrival
      // effect.
      if (needUpdateClearConditionUI) {
        Vector3 targetPosition = (UnityEngine.Object) uiGame ==(UnityEngine.Object) null ? Vector3.zero : uiGame.GetGoalCenterPosition();
        GameObject effect = PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.TrailParticleAfterBlackhole, selectedTilePosition);
        Vector3 wayPoint = TileUtility.GetRandomWaypoint(selectedTilePosition, targetPosition);
        effect.transform.DOPath(new Vector3[2]{ wayPoint, targetPosition }, 0.7f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutQuart).OnComplete(() => {
          effect.SendMessage("Disable");
          uiGame.UpdateGameGoal(TileKind.none, TileColorInfo.none);
          PelbeLor.Library.TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.GoalEffectAfterBlackhole, targetPosition);
        });
      }
      uiGame.UpdateStarRate();
      uiGame.UpdateMoveText();
    }
    // Existing tiles fall into the gaps before new tiles spawn. SpawnNewTileBelowSpawner then
    // handles spawner cells using the same spawned list.
    List<Tile> movedTiles = this.m_tileBoard.FillEmptyPlace();
    this.m_tileBoardView.FillTiles(movedTiles);
    List<Tile> spawnedTiles = this.m_tileBoard.SpawnNewTiles();
    this.m_tileBoardView.SpawnTiles(spawnedTiles);
    this.SpawnNewTileBelowSpawner(spawnedTiles, false);
    this.ShowMatchResult(matchedTiles.Count);
    // On portal stages the coroutine polls once per frame. It drops each moved or spawned tile
    // whose Rigidbody2D has turned kinematic, which marks it as settled, and continues only when
    // both lists are empty. Other stages wait zero seconds.
    if (this.CurrentStage.HasPortal()) {
      while (spawnedTiles.Count != 0 || movedTiles.Count != 0) {
        List<Tile> settedTile = spawnedTiles.FindAll(t => {
          bool isKinematic = true;
          return t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == isKinematic;
        });
        if (settedTile != null) {
          spawnedTiles.RemoveAll(t => settedTile.Contains(t));
        }
        List<Tile> moveCompleteTile = movedTiles.FindAll(t => {
          bool isKinematic = true;
          return t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == isKinematic;
        });
        if (moveCompleteTile != null) {
          movedTiles.RemoveAll(t => moveCompleteTile.Contains(t));
        }
        yield return null;
      }
    } else {
      yield return Yielders.WaitForSeconds(0.0f);
    }
    // The follow-up steps run in sequence, each started and awaited: toys, underlay reveals, then
    // the conveyor belts in the direction set by m_switchOn.
    yield return this.StartCoroutine(this.ToyMatchProcess());
    yield return this.StartCoroutine(this.UnderlayObjectRevealProcess());
    if (!this.m_switchOn) {
      yield return this.StartCoroutine(this.ConveyorBeltMovementProcess());
    } else {
      yield return this.StartCoroutine(this.ConveyorBeltMovementProcessReverse());
    }
    // A cleared mission ends the coroutine here, before any ice, honey or time-bomb step, with
    // input still blocked.
    bool missionSuccess = this.CheckMissionSuccess();
    if (missionSuccess) yield break;
    // Ice spreads only on a move that matched no tile able to make ice. Honey spreads likewise
    // only when no removed underlay can make honey.
    if (matchedTiles.Find(t => t.CanMakeIce()) == null) {
      yield return this.StartCoroutine(this.IceGenerateProcess());
    }
    if (matchedUnderlayTiles.Find(t => t.CanMakeHoney()) == null) {
      yield return this.StartCoroutine(this.HoneyGenerateProcess());
    }
    this.UpdateColorChanger(spawnedTiles);
    yield return this.StartCoroutine(this.SwitchTileProcess());
    yield return this.StartCoroutine(this.GeneratorTileProcess());
    List<Tile> timeOutTile;
    // A false result from UpdateTimeBomb ends the game with the timed-out tiles, and input is not
    // restored.
    if (!this.UpdateTimeBomb(spawnedTiles, out timeOutTile)) {
      this.GameOver(spawnedTiles, timeOutTile);
    } else {
      if (this.CheckMissionFailed()) yield break;
      yield return this.StartCoroutine(this.ShuffleProcess());
      if (this.m_shuffleFailed) {
        yield break;
      }
      this.UpdateTileOverlayState();
      // The passive skill step runs last, after the board has been checked for a playable match,
      // and only then is input re-enabled.
      yield return this.StartCoroutine(this.PassiveSkillProcess());
      this.m_inputable = true;
    }
  }

  /// <summary>
  /// Does nothing when the board already has a possible match. Otherwise it announces the
  /// reshuffle, waits 0.3 s and shuffles until a match exists. If three shuffles all fail, the game
  /// ends and m_shuffleFailed is set.
  /// </summary>
  private IEnumerator ShuffleProcess() {
    // Cleared on every call so callers read only this call's outcome.
    this.m_shuffleFailed = false;
    if (!this.m_tileBoard.FindMatchTiles()) {
      PelbeLor.Library.TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.BlockRealocateInform, false);
      yield return Yielders.WaitForSeconds(0.3f);
      var failCount = 0;
      do {
        // Trace: failCount goes 0→1→2→3 over three shuffles. If the third still finds no match,
        // the loop repeats and this check ends the game before a fourth shuffle.
        if (failCount >= 3) {
          this.GameOver(null, null);
          this.m_shuffleFailed = true;
          yield break;
        }
        this.m_tileBoard.Shuffle();
        PelbeLor.Library.TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.BlockRealocateAction, false);
        // The view animation finishes before FindMatchTiles tests the new layout.
        yield return this.StartCoroutine(this.m_tileBoardView.Shuffle(this.m_tileBoard));
        ++failCount;
      } while (!this.m_tileBoard.FindMatchTiles());
    }
  }

  /// <summary>
  /// Resolves an ordinary match. MatchDestroyProcess can change matchedTiles through ref and
  /// returns whether an item should be created. The item path calls its own view coroutine and
  /// updates character progress, score and star rate here. The other path calls only
  /// MatchViewProcess, and both then share the removal, refill and follow-up chain.
  /// </summary>
  protected IEnumerator MatchProcess(Tile selectedTile, List<Tile> matchedTiles, float preDelay, int destroySequence) {
    // Passed to the view coroutine and later checked to decide whether honey generation runs.
    var matchedUnderlayTiles = new List<TileUnderlay>();
    this.m_inputable = false;
    yield return Yielders.WaitForSeconds(preDelay);
    UIGame uiGame = (UIGame) PelbeLor.Library.TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
    bool itemCreated = this.MatchDestroyProcess(selectedTile, ref matchedTiles, destroySequence);
    if (itemCreated) {
      yield return this.StartCoroutine(this.MatchViewProcessWhenItemCreated(selectedTile, matchedTiles, matchedUnderlayTiles));
      if (ClientDataManager.Instance.GetCurrentCharacter() != null) {
        ClientDataManager.Instance.GetCurrentCharacter().MatchProgress(matchedTiles);
      }
      this.UpdateCurrentScore(matchedTiles);
      if ((UnityEngine.Object) uiGame != (UnityEngine.Object) null) {
        uiGame.UpdateStarRate();
      }
    } else {
      yield return this.StartCoroutine(this.MatchViewProcess(matchedTiles, matchedUnderlayTiles));
    }
    this.m_tileBoard.RemoveTiles(matchedTiles);
    this.m_clearConditionChecker.AddMatchedTileResult(matchedTiles);
    this.m_clearConditionChecker.MoveForward();
    ++this.m_currentUsedMoveCountForServer;
    if ((UnityEngine.Object) uiGame != (UnityEngine.Object) null) {
      // A bomb missile match refreshes the goal display at once. Other matches update only the
      // move text here.
      if (selectedTile.m_kind == TileKind.special_bombmissile)
        uiGame.UpdateGameGoal(TileKind.none, TileColorInfo.none);
      uiGame.UpdateMoveText();
    }
    // The item is created after the matched tiles are removed and before FillEmptyPlace, so the
    // refill runs with the item already in place. ValidTileCountInList supplies the count that
    // CreateItem receives.
    if (itemCreated) {
      Tile tile = this.m_tileBoard.CreateItem(selectedTile, this.ValidTileCountInList(matchedTiles));
      this.m_tileBoardView.CreateItem(tile, tile.m_colorInfo);
    }
    List<Tile> movedTiles = this.m_tileBoard.FillEmptyPlace();
    this.m_tileBoardView.FillTiles(movedTiles);
    // Overlay state is updated between the fall and the spawn. The super cube path has no such
    // call.
    this.UpdateTileOverlayStateOnDrop();
    List<Tile> spawnedTiles = this.m_tileBoard.SpawnNewTiles();
    this.m_tileBoardView.SpawnTiles(spawnedTiles);
    this.SpawnNewTileBelowSpawner(spawnedTiles, false);
    this.ShowMatchResult(matchedTiles.Count);
    if (this.CurrentStage.HasPortal()) {
      while (spawnedTiles.Count != 0 || movedTiles.Count != 0) {
        List<Tile> settedTile = spawnedTiles.FindAll(t => {
          bool isKinematic = true;
          return t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == isKinematic;
        });
        if (settedTile != null) {
          spawnedTiles.RemoveAll(t => settedTile.Contains(t));
        }
        List<Tile> moveCompleteTile = movedTiles.FindAll(t => {
          bool isKinematic = true;
          return t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == isKinematic;
        });
        if (moveCompleteTile != null) {
          movedTiles.RemoveAll(t => moveCompleteTile.Contains(t));
        }
        yield return null;
      }
    } else {
      yield return Yielders.WaitForSeconds(0.0f);
    }
    yield return this.StartCoroutine(this.ToyMatchProcess());
    yield return this.StartCoroutine(this.UnderlayObjectRevealProcess());
    // LocationChangeProcess runs only in this ordinary match path, between the underlay reveal and
    // the conveyor belts.
    yield return this.StartCoroutine(this.LocationChangeProcess());
    if (!this.m_switchOn) {
      yield return this.StartCoroutine(this.ConveyorBeltMovementProcess());
    } else {
      yield return this.StartCoroutine(this.ConveyorBeltMovementProcessReverse());
    }
    bool missionSuccess = this.CheckMissionSuccess();
    if (missionSuccess) yield break;
    if (matchedTiles.Find(t => t.CanMakeIce()) == null) {
      yield return this.StartCoroutine(this.IceGenerateProcess());
    }
    if (matchedUnderlayTiles.Find(t => t.CanMakeHoney()) == null) {
      yield return this.StartCoroutine(this.HoneyGenerateProcess());
    }
    this.UpdateColorChanger(spawnedTiles);
    yield return this.StartCoroutine(this.SwitchTileProcess());
    yield return this.StartCoroutine(this.GeneratorTileProcess());
    List<Tile> timeOutTile;
    if (!this.UpdateTimeBomb(spawnedTiles, out timeOutTile)) {
      this.GameOver(spawnedTiles, timeOutTile);
    } else {
      if (this.CheckMissionFailed()) yield break;
      yield return this.StartCoroutine(this.ShuffleProcess());
      if (this.m_shuffleFailed) {
        yield break;
      }
      this.UpdateTileOverlayState();
      yield return this.StartCoroutine(this.PassiveSkillProcess());
      this.m_inputable = true;
    }
  }

  /// <summary>
  /// Skill aimed at tiles. It sets SkillProcessing, shoots the character at the targets and then
  /// branches on IsDestroySkill. Neither branch calls MoveForward or increments the server move
  /// counter, so using a skill does not use up a move.
  /// </summary>
  protected IEnumerator SkillMatchProcess(Skill currentSkill, List<Tile> matchedTiles, float preDelay, int destroySequence) {
    var matchedUnderlayTiles = new List<TileUnderlay>();
    this.m_inputable = false;
    this.m_gameState = GameState.SkillProcessing;
    // The shot lands preDelay seconds after the start: with preDelay 1.0 the waits are 0.5 s, the
    // shot, then 0.5 s.
    yield return Yielders.WaitForSeconds(preDelay - 0.5f);
    this.ShootCharacterToTiles(matchedTiles, null, null);
    yield return Yielders.WaitForSeconds(0.5f);
    UIGame uiGame = (UIGame) TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
    if (!currentSkill.IsDestroySkill()) {
      // A MakeWrapper skill puts a wrapper of the skill's TargetTile kind and TargetTileColor on
      // every target. Other non-destroy skills only redraw each target's sprite through
      // SetSpriteFor.
      if (currentSkill is MakeWrapper) {
        using (List<Tile>.Enumerator enumerator = matchedTiles.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            Tile tile = enumerator.Current;
            this.AddNewWrapper(currentSkill.TargetTile, currentSkill.TargetTileColor, 0, tile.m_row, tile.m_column);
            TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.SkillTargetEffect, tile.m_linkedGameObject.transform);
          }
        }
      } else {
        using (List<Tile>.Enumerator enumerator = matchedTiles.GetEnumerator()) {
          while (enumerator.MoveNext()) {
            Tile tile = enumerator.Current;
            tile.m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(tile);
            TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.SkillTargetEffect, tile.m_linkedGameObject.transform);
          }
        }
      }
      if ((UnityEngine.Object) uiGame != (UnityEngine.Object) null) {
        uiGame.UpdateGameGoal(TileKind.none, TileColorInfo.none);
        uiGame.UpdateStarRate();
      }
      // The non-destroy branch checks only for mission success before shuffling. It has no failure
      // check and no refill.
      if (this.CheckMissionSuccess()) yield break;
      yield return this.StartCoroutine(this.ShuffleProcess());
      if (this.m_shuffleFailed) {
        yield break;
      }
      this.UpdateTileOverlayState();
      this.m_gameState = GameState.Playing;
      this.m_inputable = true;
    } else {
      using (List<Tile>.Enumerator enumerator = matchedTiles.GetEnumerator()) {
        while (enumerator.MoveNext()) {
          Tile tile = enumerator.Current;
          TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.SkillTargetEffect, tile.m_linkedGameObject.transform);
        }
      }
      // Passing null as the selected tile and ignoring the result means a destroy skill never
      // creates an item. The targets still count toward the clear condition below.
      this.MatchDestroyProcess(null, ref matchedTiles, destroySequence);
      yield return this.StartCoroutine(this.MatchViewProcess(matchedTiles, matchedUnderlayTiles));
      this.m_tileBoard.RemoveTiles(matchedTiles);
      this.m_clearConditionChecker.AddMatchedTileResult(matchedTiles);
      if ((UnityEngine.Object) uiGame != (UnityEngine.Object) null) {
        uiGame.UpdateMoveText();
      }
      // The refill and portal settling match MatchProcess. The chain after it is shorter: toys and
      // underlay reveals only, with no conveyor, ice, honey, generator or time-bomb steps.
      List<Tile> movedTiles = this.m_tileBoard.FillEmptyPlace();
      this.m_tileBoardView.FillTiles(movedTiles);
      this.UpdateTileOverlayStateOnDrop();
      List<Tile> spawnedTiles = this.m_tileBoard.SpawnNewTiles();
      this.m_tileBoardView.SpawnTiles(spawnedTiles);
      this.SpawnNewTileBelowSpawner(spawnedTiles, false);
      this.ShowMatchResult(matchedTiles.Count);
      if (this.CurrentStage.HasPortal()) {
        while (spawnedTiles.Count != 0 || movedTiles.Count != 0) {
          List<Tile> settedTile = spawnedTiles.FindAll(t => {
            bool isKinematic = true;
            return t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == isKinematic;
          });
          if (settedTile != null) {
            spawnedTiles.RemoveAll(t => settedTile.Contains(t));
          }
          List<Tile> moveCompleteTile = movedTiles.FindAll(t => {
            bool isKinematic = true;
            return t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == isKinematic;
          });
          if (moveCompleteTile != null) {
            movedTiles.RemoveAll(t => moveCompleteTile.Contains(t));
          }
          yield return null;
        }
      } else {
        yield return Yielders.WaitForSeconds(0.0f);
      }
      yield return this.StartCoroutine(this.ToyMatchProcess());
      yield return this.StartCoroutine(this.UnderlayObjectRevealProcess());
      bool missionSuccess = this.CheckMissionSuccess();
      if (missionSuccess) yield break;
      if (this.CheckMissionFailed()) yield break;
      yield return this.StartCoroutine(this.ShuffleProcess());
      if (this.m_shuffleFailed) {
        yield break;
      }
      this.UpdateTileOverlayState();
      // The state goes back to Playing only on this full path, so any early exit leaves the game
      // in SkillProcessing.
      this.m_gameState = GameState.Playing;
      this.m_inputable = true;
    }
  }

  /// <summary>
  /// Skill aimed at wrappers. A destroy skill destroys the wrappers, gives their effects 0.7 s and
  /// removes them from the board. No refill follows because the tiles underneath stay in place. A
  /// non-destroy skill only re-checks the board with a shuffle.
  /// </summary>
  protected IEnumerator SkillMatchProcess(Skill skill, List<TileWrapper> matchedTileWrappers, float preDelay, int destroySequence) {
    this.m_inputable = false;
    this.m_gameState = GameState.SkillProcessing;
    yield return Yielders.WaitForSeconds(preDelay - 0.5f);
    this.ShootCharacterToTiles(null, matchedTileWrappers, null);
    yield return Yielders.WaitForSeconds(0.5f);
    using (List<TileWrapper>.Enumerator enumerator = matchedTileWrappers.GetEnumerator()) {
      while (enumerator.MoveNext()) {
        TileWrapper tileWrapper = enumerator.Current;
        TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.SkillTargetEffect, tileWrapper.m_linkedGameObject.transform);
      }
    }
    if (skill.IsDestroySkill()) {
      this.MatchDestroyProcess(ref matchedTileWrappers);
      yield return Yielders.WaitForSeconds(0.7f);
      this.m_tileBoard.RemoveTileWrappers(matchedTileWrappers);
      // Success and failure are checked together before the shuffle, and either one ends the
      // coroutine with input blocked.
      if (this.CheckMissionSuccess() || this.CheckMissionFailed()) yield break;
      yield return this.StartCoroutine(this.ShuffleProcess());
      if (this.m_shuffleFailed) {
        yield break;
      }
      this.UpdateTileOverlayState();
      // ShowMatchResult runs after the shuffle here, using the number of targeted wrappers.
      this.ShowMatchResult(matchedTileWrappers.Count);
      this.m_gameState = GameState.Playing;
      this.m_inputable = true;
    } else {
      yield return this.StartCoroutine(this.ShuffleProcess());
      if (this.m_shuffleFailed) {
        yield break;
      }
      this.UpdateTileOverlayState();
      this.ShowMatchResult(matchedTileWrappers.Count);
      this.m_gameState = GameState.Playing;
      this.m_inputable = true;
    }
  }

  /// <summary>
  /// Runs any other skill by yielding on its own Activate coroutine. Input stays blocked and the
  /// state stays SkillProcessing until it finishes.
  /// </summary>
  protected IEnumerator EtcSkillProcess(Skill currentSkill) {
    this.m_inputable = false;
    this.m_gameState = GameState.SkillProcessing;
    yield return this.StartCoroutine(currentSkill.Activate());
    this.m_gameState = GameState.Playing;
    this.m_inputable = true;
  }
}
