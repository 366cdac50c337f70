/*
 * Ends a stage, either won or lost. On a win, FinalMatchProcess fires every remaining special tile
 * on the board, one at a time, until no more are left. It then adds the character's score bonus,
 * records and logs the result, and reports the clear to the server before opening the result
 * popup. On a loss, GameOver offers extra moves or reports the failure through sendGameOver, which
 * takes a life. The file also handles stage restarts, wrapper and underlay destruction, start-item
 * placement and in-game item selection, all sharing m_gameState, m_tileBoard and
 * m_clearConditionChecker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ProtoBufClientData;
using PelbeLor.Library;
using UnityEngine;
using Stores;
using BPProtocol;
using ElneFen.Data;
using ElneFen.Logic;

public partial class GameManager : TMonoSingleton<GameManager>
{
	/// <summary>
	/// Coroutine run after a stage is won. It is given specials made during the final moves, adds
	/// every other qualifying special on the board, and fires each one in turn. After each firing
	/// it waits for the board to refill, then scans again, because the blasts and refills can leave
	/// new specials behind. It ends once a scan finds none, and only then applies the bonus and
	/// sends the clear.
	/// </summary>
	protected IEnumerator FinalMatchProcess(List<Tile> generatedItemTiles)
	{
		// Nothing in this coroutine sets input back on, so the player cannot act during the
		// sequence or afterwards.
		m_inputable = false;
		List<Tile> matchedTiles = new List<Tile>();
		List<TileUnderlay> matchedUnderlayTiles = new List<TileUnderlay>();
		int destroySequence = 0;
		foreach (Tile tile in m_tileBoard.m_tiles)
		{
			// Skips empty cells, normal tiles and tiles already in the list, so a special passed
			// in by the caller is not added a second time.
			if (tile == null || tile.m_kind == TileKind.normal || generatedItemTiles.Contains(tile))
			{
				continue;
			}
			// A tile held by a fixing wrapper is left alone and does not fire here.
			if (HasFixingWrapper(tile))
			{
				continue;
			}
			// The scan collects only these four kinds. Cross specials can still fire in the loop
			// below, but only when the caller passed them in.
			if (tile.m_kind == TileKind.special_horizontal || tile.m_kind == TileKind.special_vertical || tile.m_kind == TileKind.special_bomb || tile.m_kind == TileKind.special_colorcube)
			{
				generatedItemTiles.Add(tile);
			}
		}
		UIGame uiGame = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
		// Each pass of this loop fires the current list, then rebuilds it from the board. A pass
		// that fires nothing still rescans, so the loop ends only when a scan finds no special.
		while (generatedItemTiles.Count > 0)
		{
			using (List<Tile>.Enumerator enumerator = generatedItemTiles.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					// Each item starts a new chain at sequence 0 with an empty match list, so
					// earlier results do not carry over.
					destroySequence = 0;
					matchedTiles.Clear();
					Tile itemTile = enumerator.Current;
					// The two checks below read flags set further down in this loop. A tile
					// already flagged is not fired a second time.
					if (itemTile.waitForDestroy)
					{
						continue;
					}
					if (itemTile.touchedByOtherItem)
					{
						continue;
					}
					// Flags are set before the Use call, so the tile is marked as handled while
					// its own effect is built.
					itemTile.waitForDestroy = true;
					itemTile.destroySequence = destroySequence;
					itemTile.touchedByOtherItem = true;
					if (itemTile.m_kind == TileKind.special_bomb)
					{
						m_tileBoard.UseSpecialBomb(itemTile, ref matchedTiles, itemTile.destroySequence);
					}
					else if (itemTile.m_kind == TileKind.special_horizontal || itemTile.m_kind == TileKind.special_vertical || itemTile.m_kind == TileKind.special_cross)
					{
						m_tileBoard.UseSpecialMissile(itemTile, ref matchedTiles, itemTile.destroySequence);
					}
					else if (itemTile.m_kind == TileKind.special_colorcube)
					{
						m_tileBoard.UseColorCube(itemTile, ref matchedTiles, itemTile.destroySequence);
					}
					// The steps run in a fixed order: destroy logic, then the animation (awaited),
					// then removing the tiles from the model, then gravity fill, then spawning.
					// Each view call copies the model change just made before it.
					MatchDestroyProcess(null, ref matchedTiles, destroySequence);
					yield return StartCoroutine(MatchViewProcess(matchedTiles, matchedUnderlayTiles));
					m_tileBoard.RemoveTiles(matchedTiles);
					if (uiGame != null)
					{
						uiGame.UpdateStarRate();
					}
					List<Tile> movedTiles = m_tileBoard.FillEmptyPlace();
					m_tileBoardView.FillTiles(movedTiles);
					List<Tile> spawnedTiles = m_tileBoard.SpawnNewTiles();
					m_tileBoardView.SpawnTiles(spawnedTiles);
					SpawnNewTileBelowSpawner(spawnedTiles, exceptItem: true);
					SetAnimatorParamToTiles(spawnedTiles, AnimatorHash.Clear, true);
					updateStarRate();
					// With portals, tiles move under physics. The coroutine waits one frame at a
					// time and drops each tile once its Rigidbody2D turns kinematic, until both
					// lists are empty. Without portals it waits a fixed 0.35 s instead.
					if (CurrentStage.HasPortal())
					{
						while (spawnedTiles.Count != 0 || movedTiles.Count != 0)
						{
							List<Tile> settedTile = spawnedTiles.FindAll((Tile t) => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic);
							if (settedTile != null)
							{
								spawnedTiles.RemoveAll((Tile t) => settedTile.Contains(t));
							}
							List<Tile> moveCompleteTile = movedTiles.FindAll((Tile t) => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic);
							if (moveCompleteTile != null)
							{
								movedTiles.RemoveAll((Tile t) => moveCompleteTile.Contains(t));
							}
							yield return null;
						}
					}
					else
					{
						yield return Yielders.WaitForSeconds(0.35f);
					}
				}
			}
			// Rebuilds the list with the same filter as the first scan, so the next pass catches
			// specials created by the blasts just played.
			generatedItemTiles.Clear();
			foreach (Tile tile2 in m_tileBoard.m_tiles)
			{
				if (tile2 == null || tile2.m_kind == TileKind.normal || generatedItemTiles.Contains(tile2))
				{
					continue;
				}
				if (HasFixingWrapper(tile2))
				{
					continue;
				}
				if (tile2.m_kind == TileKind.special_horizontal || tile2.m_kind == TileKind.special_vertical || tile2.m_kind == TileKind.special_bomb || tile2.m_kind == TileKind.special_colorcube)
				{
					generatedItemTiles.Add(tile2);
				}
			}
		}
		// The bonus is a percentage of the score. For example, a rate of 20 on a score of 10000
		// adds 2000, for a total of 12000.
		Character currentCharacter = ClientDataManager.Instance.GetCurrentCharacter();
		if (currentCharacter != null)
		{
			CharacterData characterData = TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.GetCharacterData(currentCharacter.m_id);
			if (characterData != null)
			{
				m_currentStageBonusRate = characterData.bonus;
				// For stage type 200, the rate is doubled when the character's type matches the
				// current season's bonus character. A rate of 20 becomes 40, so 10000 gains 4000.
				if ((int)TMonoSingleton<StageManager>.Instance.CurrentStageType == 200)
				{
					RankingMapData seasonData = TMonoSingleton<LogicDataManager>.Instance.RankingMapDataStorage.GetSeasonData(TimeUtility.ServerBaseUtcNow);
					if (seasonData != null && characterData.type == seasonData.bonusCharacter)
					{
						m_currentStageBonusRate *= 2;
					}
				}
				// The cast truncates, so a bonus of 1234.6 becomes 1234. A rate of 0 adds nothing
				// and shows no notification.
				m_currentStageBonusScore = (int)(CurrentScore * (m_currentStageBonusRate / 100f));
				CurrentScore += m_currentStageBonusScore;
				// The star display refreshes partway through the notification, and the coroutine
				// pauses about 2.4 s in total before moving on.
				if (uiGame != null && m_currentStageBonusRate > 0)
				{
					uiGame.ShowCharacterScoreBonusNotification(m_currentStageBonusRate);
					yield return Yielders.WaitForSeconds(1.18f);
					uiGame.UpdateStarRate();
					TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.UICharacterBonusApply);
					yield return Yielders.WaitForSeconds(1.2200001f);
				}
			}
		}
		TMonoSingleton<SoundManager>.Instance.ChangeBGMVolume(SoundVolumeStandard.Half);
		updateStarRate();
		int gamePlayTime = (int)(Time.time - m_gameStartTime);
		GoogleAnalyticsBP.LogStageProgress(TMonoSingleton<StageManager>.Instance.CurrentStageType, m_useStartItemMissile, m_useStartItemBomb, m_useStartItemColorCube, m_oneClearItemUseCount, m_colorClearItemUseCount, m_colorChangerItemUseCount, m_shuffleItemUseCount, m_itemCreateUseCount, CurrentStage.Number, "clear", m_remainMovesForAnalytics, CurrentScore, m_currentStarRate, m_addMoveCount, gamePlayTime, 0, 0, 0, 0, string.Empty);
		// A win that reached no star threshold has its score raised to the minimum star score
		// before the clear is stored.
		if (CurrentStarRate == 0)
		{
			SetCurrentScoreToMinimumStarRate();
		}
		// The clear info is stored locally before the server call, so the result popup opened by
		// the callback can use it.
		ClientDataManager.Instance.SetStageClearInfo(TMonoSingleton<StageManager>.Instance.CurrentStageType, TMonoSingleton<StageManager>.Instance.CurrentStageNum, CurrentScore, m_currentStarRate);
		if (TMonoSingleton<StageManager>.Instance.CurrentStageType == PlayType.NORMAL)
		{
			if (TMonoSingleton<StageManager>.Instance.CurrentStageNum == 1)
			{
				ClientDataManager.Instance.SetStageScoreList(1, false);
			}
			ClientDataManager.Instance.UpdateClearedMyScore(TMonoSingleton<StageManager>.Instance.CurrentStageNum);
		}
		// The result popup opens only after the server accepts the clear or when there is no
		// server. The rating popup chance is raised for weekly-rank stages, or for stage 15 and
		// later when cleared with 3 stars.
		sendGameClear(delegate
		{
			if (TMonoSingleton<StageManager>.Instance.CurrentStageType == PlayType.WEEKLY_RANK)
			{
				TMonoSingleton<UIManager>.Instance.RaiseRatingPopupChance(100);
			}
			else if (CurrentStage.Number >= 15 && CurrentStarRate >= 3)
			{
				TMonoSingleton<UIManager>.Instance.RaiseRatingPopupChance(100);
			}
			TMonoSingleton<UIManager>.Instance.Open(UIType.kPopUpResult);
		});
	}

	/// <summary>
	/// Picks the highest threshold the score meets. With thresholds 1000, 2000 and 3000, a score of
	/// 2500 gives 2 stars. A score below Star1Score leaves the current rating as it was.
	/// </summary>
	protected void updateStarRate()
	{
		if (CurrentScore >= CurrentStage.Star3Score)
		{
			m_currentStarRate = 3;
		}
		else if (CurrentScore >= CurrentStage.Star2Score)
		{
			m_currentStarRate = 2;
		}
		else if (CurrentScore >= CurrentStage.Star1Score)
		{
			m_currentStarRate = 1;
		}
	}

	/// <summary>
	/// Sets the Game Over state, then chooses a path. If a time bomb ran out or no moves remain, it
	/// offers the add-move popup; otherwise it reports the failure right away.
	/// </summary>
	public void GameOver(List<Tile> spawnedTile = null, List<Tile> timeOutTile = null)
	{
		m_gameState = GameState.GameOver;
		m_needTileBoardInitializeRetryProbReset = false;
		updateStarRate();
		// The add-move offer appears only for these two causes. Any other failure goes straight to
		// sendGameOver below.
		if ((timeOutTile != null && timeOutTile.Count > 0) || RemainMoves == 0)
		{
			UIAddMovePopUp uIAddMovePopUp = (UIAddMovePopUp)TMonoSingleton<UIManager>.Instance.Open(UIType.kAddMove);
			if (uIAddMovePopUp != null)
			{
				uIAddMovePopUp.SetDescriptionText(timeOutTile, RemainMoves);
				// Accept path. It adds 5 to every time bomb and counts the purchase. It adds 5
				// moves only when fewer than 5 remain, so 0 becomes 5 while a case with moves left
				// and a bomb out of time gets none. AfterAddMoveAction then resumes play.
				uIAddMovePopUp.SetAddMovePopUp(m_addMoveCount, delegate
				{
					AddCountToAllTimeBomb(5);
					m_addMoveCount++;
					if (RemainMoves < 5)
					{
						AddMove(5);
					}
					StartCoroutine(AfterAddMoveAction());
				}, delegate
				{
					sendGameOver(isRetry: false, delegate
					{
						if (timeOutTile != null && timeOutTile.Count > 0)
						{
							TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.TimebombExplosion, timeOutTile[0].m_linkedGameObject.transform);
						}
						PlayCharacterAnimation(AnimatorHash.Cry);
						UIGame uIGame = (UIGame)TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
						if (uIGame != null)
						{
							uIGame.SetMoveAlert(isAlertActivate: false);
						}
						// The 2 s delay and the apple effect happen only when unlimited life has
						// expired, which is the same case in which sendGameOver takes a life.
						float seconds = 0f;
						if (ClientDataManager.Instance.UnlimitedLife < TimeUtility.ServerBaseUtcNow)
						{
							TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.AppleDecreaseEffect, new Vector3(0f, 160f, 0f));
							seconds = 2f;
						}
						StartCoroutine(BPUtillity.SleepEndEvent(delegate
						{
							TMonoSingleton<UIManager>.Instance.Open(UIType.kPopUpResult);
						}, seconds));
					});
				});
			}
		}
		else
		{
			// Same ending as the decline path above, but without the cry animation.
			sendGameOver(isRetry: false, delegate
			{
				if (timeOutTile != null && timeOutTile.Count > 0)
				{
					TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.TimebombExplosion, timeOutTile[0].m_linkedGameObject.transform);
				}
				UIGame uIGame2 = (UIGame)TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
				if (uIGame2 != null)
				{
					uIGame2.SetMoveAlert(isAlertActivate: false);
				}
				float seconds2 = 0f;
				if (ClientDataManager.Instance.UnlimitedLife < TimeUtility.ServerBaseUtcNow)
				{
					TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.AppleDecreaseEffect, new Vector3(0f, 160f, 0f));
					seconds2 = 2f;
				}
				StartCoroutine(BPUtillity.SleepEndEvent(delegate
				{
					TMonoSingleton<UIManager>.Instance.Open(UIType.kPopUpResult);
				}, seconds2));
			});
		}
	}

	/// <summary>
	/// With the stage editor or no server, it calls the callback at once. Otherwise it sends the
	/// clear and calls the callback only once the server accepts it.
	/// </summary>
	protected void sendGameClear(Action requestSuccessFunc = null)
	{
		if (TMonoSingleton<EditorStageDataManager>.Instance != null)
		{
			requestSuccessFunc();
		}
		else if (TMonoSingleton<BPNetworkManager>.Instance.IsNoneServer)
		{
			requestSuccessFunc();
		}
		else
		{
			// The score sent is the best stored score for this stage, not CurrentScore. The
			// game-over request below sends CurrentScore instead.
			TMonoSingleton<BPNetworkManager>.Instance.SendStageClear(TMonoSingleton<StageManager>.Instance.CurrentStageNum, ClientDataManager.Instance.GetBestScore(TMonoSingleton<StageManager>.Instance.CurrentStageType, TMonoSingleton<StageManager>.Instance.CurrentStageNum), m_currentUsedMoveCountForServer, m_remainMovesForAnalytics, m_currentSkillUseCountForServer, isClear: true, ClientDataManager.Instance.UsedItemInfoList, TMonoSingleton<StageManager>.Instance.CurrentStageType, delegate
			{
				if (requestSuccessFunc != null)
				{
					requestSuccessFunc();
				}
			}, delegate(string requestType, string errorType)
			{
				UIMessagePopUp uIMessagePopUp2 = (UIMessagePopUp)TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp);
				if (uIMessagePopUp2 != null)
				{
					uIMessagePopUp2.SetMassegePopUp(BPMessageType.kOk, requestType, errorType, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), "Cancel", "No", isOver: false, delegate
					{
						// Pressing OK on the error popup resends the request with the same
						// callback, unless the error is StageClearRewardFail; in that case nothing
						// more happens and the callback never runs.
						if (!errorType.Equals(RequestErrorType.StageClearRewardFail.ToString()))
						{
							sendGameClear(requestSuccessFunc);
						}
					}, null, null, MessageXButtonType.kOk, XbuttonHide: false, null, isKakao: false);
				}
			});
		}
	}

	/// <summary>
	/// Reports a failed stage. With the editor or no server, it only lowers the music. Otherwise
	/// the server's acceptance takes a life, logs the failure and then calls the callback.
	/// </summary>
	private void sendGameOver(bool isRetry = false, Action requestSuccessFunc = null)
	{
		if (TMonoSingleton<EditorStageDataManager>.Instance != null)
		{
			editorSendGameover(isRetry, requestSuccessFunc);
		}
		else if (TMonoSingleton<BPNetworkManager>.Instance.IsNoneServer)
		{
			editorSendGameover(isRetry, requestSuccessFunc);
		}
		else
		{
			TMonoSingleton<BPNetworkManager>.Instance.SendStageClear(TMonoSingleton<StageManager>.Instance.CurrentStageNum, CurrentScore, m_currentUsedMoveCountForServer, m_clearConditionChecker.RemainMoves, m_currentSkillUseCountForServer, isClear: false, ClientDataManager.Instance.UsedItemInfoList, TMonoSingleton<StageManager>.Instance.CurrentStageType, delegate
			{
				// When life is at its maximum, the refresh time is stamped now, before the
				// decrement below takes it under the maximum.
				if (ClientDataManager.Instance.LifeInfo.Value == TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.MaxLife)
				{
					ClientDataManager.Instance.LifeInfo.LastRefreshTime = TimeUtility.ServerBaseUtcNow;
				}
				// A life is taken only when the unlimited-life expiry is already in the past.
				if (ClientDataManager.Instance.UnlimitedLife < TimeUtility.ServerBaseUtcNow)
				{
					ClientDataManager.Instance.LifeInfo.Value--;
				}
				TMonoSingleton<SoundManager>.Instance.ChangeBGMVolume(SoundVolumeStandard.Half);
				int gamePlayTime = (int)(Time.time - m_gameStartTime);
				// The failure log also reports how many of each clear-condition target were still
				// left.
				m_clearConditionChecker.GetRemainClearConditionCount(out var remainBlockCollectCount, out var remainWrapperCollectCount, out var remainEnemyCount, out var remainGoldCount);
				GoogleAnalyticsBP.LogStageProgress(TMonoSingleton<StageManager>.Instance.CurrentStageType, m_useStartItemMissile, m_useStartItemBomb, m_useStartItemColorCube, m_oneClearItemUseCount, m_colorClearItemUseCount, m_colorChangerItemUseCount, m_shuffleItemUseCount, m_itemCreateUseCount, CurrentStage.Number, "fail", m_remainMovesForAnalytics, CurrentScore, m_currentStarRate, m_addMoveCount, gamePlayTime, remainBlockCollectCount, remainWrapperCollectCount, remainEnemyCount, remainGoldCount, string.Empty);
				if (requestSuccessFunc != null)
				{
					requestSuccessFunc();
				}
			}, delegate(string requestType, string errorType)
			{
				UIMessagePopUp uIMessagePopUp2 = (UIMessagePopUp)TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp);
				if (uIMessagePopUp2 != null)
				{
					// Same retry rule as sendGameClear: OK resends unless the error is
					// StageClearRewardFail.
					uIMessagePopUp2.SetMassegePopUp(BPMessageType.kOk, requestType, errorType, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("common.stage.bonus.notice"), "Cancel", "No", isOver: false, delegate
					{
						if (!errorType.Equals(RequestErrorType.StageClearRewardFail.ToString()))
						{
							sendGameOver(isRetry, requestSuccessFunc);
						}
					}, null, null, MessageXButtonType.kOk, XbuttonHide: false, null, isKakao: false);
				}
			});
		}
	}

	/// <summary>
	/// Stands in for the server round trip: it lowers the music, then calls the callback if one was
	/// given.
	/// </summary>
	private void editorSendGameover(bool isRetry = false, Action requestSuccessFunc = null)
	{
		TMonoSingleton<SoundManager>.Instance.ChangeBGMVolume(SoundVolumeStandard.Half);
		if (requestSuccessFunc != null)
		{
			requestSuccessFunc();
		}
	}

	/// <summary>
	/// Quitting counts as a failure. Input is blocked and the state set before the report, so no
	/// move can start while it is sent.
	/// </summary>
	public void GameQuit(bool isRetry = false, Action sendGameOverEnd = null)
	{
		m_inputable = false;
		m_gameState = GameState.GameOver;
		sendGameOver(isRetry, sendGameOverEnd);
	}

	/// <summary>
	/// Resets the stage in place: clear conditions, multi-tiles, underlay objects, board and view.
	/// Then it reopens the game UI and the goal popup.
	/// </summary>
	public void RestartStage()
	{
		// A restart is refused while the state is Playing, so it only works after the game has
		// ended or from another state.
		if (m_gameState == GameState.Playing)
		{
			Logger.Log("try restartStage during playing", "#000000");
			return;
		}
		ResetWork();
		IncreaseTileboardInitializeRetryProb();
		m_clearConditionChecker.Initialize(m_currentStageSpec.MoveLimit, m_currentStageSpec.ClearCondition);
		if (m_currentStageSpec.MultiTiles != null)
		{
			foreach (ProtoBufClientData.MultiTile multiTile in m_currentStageSpec.MultiTiles)
			{
				m_multiTileDict[multiTile.ID].Count = multiTile.Count;
				m_multiTileDict[multiTile.ID].ResetColor();
			}
		}
		if (m_currentStageSpec.UnderlayObjectDatas != null)
		{
			foreach (UnderlayObjectData underlayObjectData in m_currentStageSpec.UnderlayObjectDatas)
			{
				m_underlayObjectDict[underlayObjectData.ID].Reset();
			}
		}
		// The spawn checker and board are rebuilt from the spec until FindMatchTiles returns true,
		// so a board that fails that check is never kept.
		do
		{
			m_tileSpawnChecker.Reset();
			m_tileSpawnChecker.Initialize(m_currentStageSpec);
			m_tileBoard.UncheckAllTiles();
			m_tileBoard.Initialize(CurrentStage);
		}
		while (!m_tileBoard.FindMatchTiles());
		// Start items are logged again on each restart in which they are turned on.
		if (m_useStartItemMissile)
		{
			GoogleAnalyticsBP.LogUseStartItem(CurrentStage.Number, "Missile");
		}
		if (m_useStartItemBomb)
		{
			GoogleAnalyticsBP.LogUseStartItem(CurrentStage.Number, "Bomb");
		}
		if (m_useStartItemColorCube)
		{
			GoogleAnalyticsBP.LogUseStartItem(CurrentStage.Number, "ColorCube");
		}
		UIGame uIGame = (UIGame)TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
		Character currentCharacter = ClientDataManager.Instance.GetCurrentCharacter();
		if (currentCharacter != null)
		{
			Skill skill = ClientDataManager.Instance.GetCurrentCharacter().SetSkill();
			if (uIGame != null)
			{
				uIGame.UpdateSkill(skill);
			}
		}
		else if (uIGame != null)
		{
			uIGame.UpdateSkill(null);
		}
		// The view is rebuilt before input is turned back on, so the player cannot touch tiles
		// that are not drawn yet.
		InitializeView();
		m_inputable = true;
		if (uIGame != null)
		{
			UIGame uIGame2 = uIGame;
			uIGame2.UpdateGameGoal(TileKind.none, TileColorInfo.none);
			uIGame2.UpdateStarRate();
		}
		TMonoSingleton<UIManager>.Instance.Open(UIType.kGame);
		TMonoSingleton<UIManager>.Instance.Open(UIType.kStartGoalPopUp);
		TMonoSingleton<SoundManager>.Instance.ChangeBGMVolume(SoundVolumeStandard.Normal);
	}

	public void SetGameStateInvaild()
	{
		m_gameState = GameState.Invalid;
	}

	public void ForceGameState(GameState newState)
	{
	}

	public void ChangeGameState(GameState newState)
	{
		m_gameState = newState;
	}

	/// <summary>
	/// For merge objects in a match other than the selected tile: a tile held by a fixing wrapper
	/// loses its wrapper and stays on the board. The others are marked with count -1 and slide
	/// toward the selected tile.
	/// </summary>
	public void MergeObjectProcess(Tile selectedTile, ref List<Tile> matchedTiles)
	{
		List<Tile> dontDestroyList = null;
		foreach (Tile matchedTile in matchedTiles)
		{
			if (matchedTile.IsDestroyWithoutMove())
			{
				continue;
			}
			if (matchedTile.m_kind != TileKind.MergeObject)
			{
				continue;
			}
			if (selectedTile == matchedTile)
			{
				continue;
			}
			// A wrapped merge object stays alive: its wrapper is destroyed, its destroy flag
			// cleared, and the break is scored as Fence.
			if (HasFixingWrapper(matchedTile.m_row, matchedTile.m_column))
			{
				if (dontDestroyList == null)
				{
					dontDestroyList = new List<Tile>();
				}
				dontDestroyList.Add(matchedTile);
				DestroyWrapper(matchedTile.m_row, matchedTile.m_column);
				matchedTile.waitForDestroy = false;
				m_tileBoard.RemoveTileWrapper(matchedTile.m_row, matchedTile.m_column);
				TMonoSingleton<ScoreCalculator>.Instance.AddBrokenBlock(TileKind.Fence);
				continue;
			}
			// The slide takes the selected tile's position, so selectedTile must have a linked
			// object whenever any merged tile has one.
			matchedTile.m_count = -1;
			if (matchedTile.m_linkedGameObject != null)
			{
				Vector3 localPosition = selectedTile.m_linkedGameObject.transform.localPosition;
				// Any tween still running on the object is killed first, so it cannot fight the
				// 0.2 s slide.
				DOTween.Kill(matchedTile.m_linkedGameObject.transform);
				matchedTile.m_linkedGameObject.transform.DOLocalMove(localPosition, 0.2f).SetEase(Ease.OutSine);
			}
		}
		// Kept tiles are removed after the loop, because changing matchedTiles during the foreach
		// would throw InvalidOperationException.
		if (dontDestroyList != null)
		{
			matchedTiles.RemoveAll((Tile tile) => dontDestroyList.Contains(tile));
		}
	}

	/// <summary>
	/// Both overloads pass the question to the tile board by cell position.
	/// </summary>
	public bool HasFixingWrapper(int row, int column)
	{
		return m_tileBoard.HasFixingWrapper(row, column);
	}

	public bool HasFixingWrapper(Tile tile)
	{
		return HasFixingWrapper(tile.m_row, tile.m_column);
	}

	/// <summary>
	/// Adds the wrapper to the model first, then takes a view object from the wrapper pool, sets
	/// its sprite and places it at the cell's board position. The color argument is not used here.
	/// </summary>
	public TileWrapper AddNewWrapper(TileKind kind, TileColorInfo color, int count, int row, int column)
	{
		TileWrapper tileWrapper = m_tileBoard.AddWrapperAt(kind, row, column, count);
		tileWrapper.m_linkedGameObject = m_tileWrapperBoardView.Pop();
		tileWrapper.m_linkedGameObject.GetComponent<TileWrapperView>().SetSprite(tileWrapper);
		tileWrapper.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, row, column);
		return tileWrapper;
	}

	protected virtual DestroyResult DestroyWrapper(TileWrapper wrapper, DestroyBy destroyBY = DestroyBy.Default)
	{
		return DestroyWrapper(wrapper.m_row, wrapper.m_column, destroyBY);
	}

	/// <summary>
	/// Fail means either that the cell had no wrapper or that the wrapper lost a life and is still
	/// there. Success means it was destroyed; SuccessWithClearCondition means the destruction also
	/// counted toward a clear condition.
	/// </summary>
	protected virtual DestroyResult DestroyWrapper(int row, int column, DestroyBy destroyBY = DestroyBy.Default)
	{
		TileWrapper tileWrapperAt = m_tileBoard.GetTileWrapperAt(row, column);
		if (tileWrapperAt == null)
		{
			return DestroyResult.Fail;
		}
		// The explosion effect plays on every hit that reaches a wrapper with a view object, even
		// when the wrapper survives.
		if (tileWrapperAt.m_linkedGameObject != null)
		{
			if (tileWrapperAt.m_kind == TileKind.UpperlayerWrap)
			{
				TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.BubbleExplosion, tileWrapperAt.m_linkedGameObject.transform);
				TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.BlockBubbleExplosion);
			}
			else
			{
				TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.DefaultWrapperExplosion, tileWrapperAt.m_linkedGameObject.transform);
			}
		}
		// A wrapper with several lives loses one and is scored as a broken block, but still
		// returns Fail.
		if (tileWrapperAt.HasMultiLife())
		{
			tileWrapperAt.DecreaseLife();
			TMonoSingleton<ScoreCalculator>.Instance.AddBrokenBlock(tileWrapperAt.m_kind);
			return DestroyResult.Fail;
		}
		tileWrapperAt.Destroy(destroyBY);
		if (m_clearConditionChecker.AddWrapperCount(tileWrapperAt.m_kind))
		{
			return DestroyResult.SuccessWithClearCondition;
		}
		return DestroyResult.Success;
	}

	/// <summary>
	/// Works like DestroyWrapper, but also returns Fail when CanDestroy says no, and it plays no
	/// effect.
	/// </summary>
	protected virtual DestroyResult DestroyUnderlay(int row, int column, DestroyBy destroyBY = DestroyBy.Default)
	{
		TileUnderlay tileUnderlayAt = m_tileBoard.GetTileUnderlayAt(row, column);
		if (tileUnderlayAt == null)
		{
			return DestroyResult.Fail;
		}
		if (!tileUnderlayAt.CanDestroy())
		{
			return DestroyResult.Fail;
		}
		if (tileUnderlayAt.HasMultiLife())
		{
			tileUnderlayAt.DecreaseLife();
			TMonoSingleton<ScoreCalculator>.Instance.AddBrokenBlock(tileUnderlayAt.m_kind);
			return DestroyResult.Fail;
		}
		tileUnderlayAt.Destroy(destroyBY);
		if (m_clearConditionChecker.AddUnderlayCount(tileUnderlayAt.m_kind))
		{
			return DestroyResult.SuccessWithClearCondition;
		}
		return DestroyResult.Success;
	}

	/// <summary>
	/// Returns null when no start item is chosen. Otherwise it turns random transformable tiles
	/// into a missile, bomb or color cube, in that order. Each chosen tile is removed from the
	/// candidates, so no tile is picked twice. If candidates run out, it returns the items placed
	/// so far.
	/// </summary>
	protected List<Tile> SetupStartItem()
	{
		if (!m_useStartItemMissile && !m_useStartItemBomb && !m_useStartItemColorCube)
		{
			return null;
		}
		List<Tile> list = new List<Tile>();
		List<Tile> transformableTilesAtStartup = m_tileBoard.GetTransformableTilesAtStartup();
		if (m_useStartItemMissile)
		{
			int index = UnityEngine.Random.Range(0, transformableTilesAtStartup.Count);
			if (transformableTilesAtStartup == null || transformableTilesAtStartup.Count == 0)
			{
				return list;
			}
			Tile tile = transformableTilesAtStartup[index];
			transformableTilesAtStartup.RemoveAt(index);
			// Range with int arguments excludes the upper bound, so this gives 0 or 1: vertical or
			// horizontal, each with even odds.
			int num = UnityEngine.Random.Range(0, 2);
			if (num == 1)
			{
				tile.m_kind = TileKind.special_vertical;
			}
			else
			{
				tile.m_kind = TileKind.special_horizontal;
			}
			tile.m_colorInfo = TileColorInfo.none;
			tile.m_count = 0;
			list.Add(tile);
		}
		if (m_useStartItemBomb)
		{
			int index2 = UnityEngine.Random.Range(0, transformableTilesAtStartup.Count);
			if (transformableTilesAtStartup == null || transformableTilesAtStartup.Count == 0)
			{
				return list;
			}
			Tile tile2 = transformableTilesAtStartup[index2];
			transformableTilesAtStartup.RemoveAt(index2);
			tile2.m_kind = TileKind.special_bomb;
			tile2.m_colorInfo = TileColorInfo.none;
			tile2.m_count = 0;
			list.Add(tile2);
		}
		if (m_useStartItemColorCube)
		{
			int index3 = UnityEngine.Random.Range(0, transformableTilesAtStartup.Count);
			if (transformableTilesAtStartup == null || transformableTilesAtStartup.Count == 0)
			{
				return list;
			}
			Tile tile3 = transformableTilesAtStartup[index3];
			transformableTilesAtStartup.RemoveAt(index3);
			tile3.m_kind = TileKind.special_colorcube;
			// Only the color cube gets a color. The missile and bomb get none.
			GetRandomColorBasedOnSpawnableInfo(out tile3.m_colorInfo);
			tile3.m_count = 0;
			list.Add(tile3);
		}
		return list;
	}

	/// <summary>
	/// Asks for a color for normal tiles first, then color changers, then time bombs, stopping at
	/// the first success. If all three fail, color is whatever the last call wrote.
	/// </summary>
	public void GetRandomColorBasedOnSpawnableInfo(out TileColorInfo color)
	{
		if (!CurrentStage.GetRandomColorBasedOnSpawnableInfo(TileKind.normal, out color) && !CurrentStage.GetRandomColorBasedOnSpawnableInfo(TileKind.normal_colorchanger, out color))
		{
			CurrentStage.GetRandomColorBasedOnSpawnableInfo(TileKind.normal_timebomb, out color);
		}
	}

	/// <summary>
	/// Each UseIngameItem method only sets the UseItem state and records which item is selected. It
	/// does not change the board or use up the item.
	/// </summary>
	public void UseIngameItemDrill()
	{
		m_gameState = GameState.UseItem;
		m_currentIngameItem = IngameItemType.hammer;
	}

	public void UseIngameItemHorizontalClear()
	{
		m_gameState = GameState.UseItem;
		m_currentIngameItem = IngameItemType.horizontalClear;
	}

	public void UseIngameItemVerticalClear()
	{
		m_gameState = GameState.UseItem;
		m_currentIngameItem = IngameItemType.verticalClear;
	}

	public void UseIngameItemColorClear()
	{
		m_gameState = GameState.UseItem;
		m_currentIngameItem = IngameItemType.cupid;
	}

	public void UseIngameItemColorChanger()
	{
		m_gameState = GameState.UseItem;
		m_currentIngameItem = IngameItemType.magicHat;
	}

	public void UseIngameItemShuffle()
	{
		m_gameState = GameState.UseItem;
		m_currentIngameItem = IngameItemType.mirrorBall;
	}

	public void UseIngameItemRandomBox()
	{
		m_gameState = GameState.UseItem;
		m_currentIngameItem = IngameItemType.magicWand;
	}
}
