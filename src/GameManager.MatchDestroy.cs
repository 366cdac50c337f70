/*
 * Plays the destroy phase of a match and the board changes that follow it. ShowHint and StopHint
 * share m_animatingTile, so StopHint can reset exactly the tiles that ShowHint animated. The model
 * pass, MatchDestroyProcess, marks matched tiles with waitForDestroy and a destroySequence step,
 * and fires special tiles that add more tiles to the same list. The view coroutines then play
 * those tiles wave by wave in step order, or slide them into a newly created item, and take any
 * surviving tiles back out of the list. ToyMatchProcess, IceGenerateProcess and
 * HoneyGenerateProcess then clear toys and spread ice or honey; a flag set by magic box processing
 * makes the next ice spread skip once.
 */
using System;
using ProtoBufClientData;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;

public partial class GameManager : TMonoSingleton<GameManager>
{
	// 버틀 땜용
	protected void ShowHint()
	{
		// Hints only run while the game is Playing; in any other state the call does nothing.
		if (m_gameState == GameState.Playing)
		{
			// A null result means no move is available; the method returns quietly without showing
			// any UI.
			List<Tile> hintTiles = m_tileBoard.GetAvailableTileHint();
			if (hintTiles == null)
			{
				// 이동 가능한 경우의수 없음
				// UI 처리 해야 하지만, 이 기능은 사용하지 않기로 하였음
				return;
			}

			// 블럭들을 살랑 살랑 
			foreach (Tile tile in hintTiles)
			{
				// This assumes every hinted tile still has a linked object with an Animator. The
				// Contains check below keeps m_animatingTile free of duplicates when the hint is
				// shown more than once.
				tile.m_linkedGameObject.GetComponent<Animator>().Play(AnimatorHash.Hint);

				// 멈출 때를 대비해 저장해 둔다
				if (!m_animatingTile.Contains(tile))
				m_animatingTile.Add(tile);
			}

			// The sound plays once per call, however many tiles are animated.
			SoundManager.Instance.PlayFX(SoundType.BlockHint, false);
		}
	}


	// 버틀 땜용
	protected void StopHint()
	{
		// If there is nothing to stop, the method returns early.
		if (m_animatingTile.Count == 0) return;

		foreach (Tile hintTile in m_animatingTile)
		{
			// Tiles whose view has already been released are skipped.
			if (null == hintTile.m_linkedGameObject) continue;

			hintTile.m_linkedGameObject.GetComponent<Animator>().Play(AnimatorHash.Idle);
		}

		// Clearing the list makes the next StopHint return early until ShowHint runs again.
		m_animatingTile.Clear();
	}

	//!< 주의! 내부적으로 사용되는 코드임!!! 외부에서 사용금지!!!!
	protected int ValidTileCountInList(List<Tile> tiles)
	{
		// A tile counts as invalid if it cannot mix or sits under a fixing wrapper. Example: 5
		// tiles, one that cannot mix and one under a fence, give 2 invalid tiles and 3 valid ones.
		int invalidTileCount = tiles.FindAll(tile => tile.CanMix() == false //믹스되지 않음
										  || HasFixingWrapper(tile.m_row, tile.m_column) == true).Count;//또는 고정된 wrapper에 덮혀있음

		return tiles.Count - invalidTileCount;
	}

	///////////////////
	//변형된 블럭 처리//
	///////////////////
	protected virtual bool DetectMultiLifeTileAndProcess(Tile multiLifeTile, ref List<Tile> matchedTiles, DestroyBy destroyBY = DestroyBy.Default)
	{
		bool itemCreationPassed = false;
		// One life is taken first, so the sprite refresh below shows the reduced count.
		multiLifeTile.m_count -= 1;

		////이미지 처리
		if (multiLifeTile.m_linkedGameObject != null)
		{
			TileView tileView = multiLifeTile.m_linkedGameObject.GetComponent<TileView>();
			tileView.SetSpriteFor(multiLifeTile);
		}

		//블럭 처리 
		if (multiLifeTile.HasMultiLife() == true)
		{
			//아직 블럭의 체력이 남아 있는 경우.
			itemCreationPassed = true;

			// The tile still has life, so it stays on the board: it scores as a broken block and
			// plays its hit effect, but it is not destroyed.
			ScoreCalculator.Instance.AddBrokenBlock(multiLifeTile.m_kind);
			multiLifeTile.PlayDestroyFX();
		}
		else
		{
			// With no life left, the tile is destroyed, using the cause the caller passed in.
			multiLifeTile.Destroy(destroyBY);
		}

		// True means the tile survived. The callers in this file then add it to their removeList,
		// so it is taken out of the matched list.
		return itemCreationPassed;
	}

	//////////////////////
	//매직 박스 블럭 처리//
	//////////////////////
	protected virtual bool DetectMagicBoxTileAndProcess(Tile magicBoxTile, DestroyBy destroyBY = DestroyBy.Default)
	{
		bool itemCreationPassed = false;

		// The box's current kind is removed from the spawn counts here, and AddSpawn below adds
		// the kind it turns into, so the counts stay balanced.
		this.TileSpawnChecker.RemoveOnBoard(magicBoxTile.m_kind, magicBoxTile.m_colorInfo);

		//Goal 달성 여부 검사 중에 magicbox에 더해진 타일이 있다면 생성 처리 
		bool isChangedForGoal = m_clearConditionChecker.AddMagicBoxCount(magicBoxTile);

		// When the box counted toward a goal and was not hit by a SuperOrb, a particle flies to
		// the goal image. With a SuperOrb, no particle is shown and the method returns true
		// instead.
		if ( isChangedForGoal == true && destroyBY != DestroyBy.SuperOrb )
		{
			//목표 달성을 위한 애니메이션 in
			GameObject newParticle = EffectManager.Instance.ShowEffect( EffectType.TrailParticle, magicBoxTile.m_linkedGameObject.transform );
			UIGame gameUI = (UIGame)UIManager.Instance.GetUI( UIType.kGame );
			Vector3 targetPosition;
			if ( gameUI == null )
				targetPosition = Vector3.zero;
			else
				targetPosition = gameUI.GetGoalImagePosition( magicBoxTile );
			// The path has two points, a random waypoint and then the goal position. The
			// CatmullRom curve passes through both in 0.7 s.
			Vector3[] path = new Vector3[2]
				{ TileUtility.GetRandomWaypoint( magicBoxTile.m_linkedGameObject.transform.position, targetPosition ), targetPosition };
			newParticle.transform.DOPath( path, 0.7f, PathType.CatmullRom, PathMode.Full3D, 10 ).SetEase( Ease.InOutQuart ).
				OnComplete(() =>
				{
					// SendMessage calls any method named Disable on the particle's components. The
					// goal display is refreshed only once the flight has finished.
					newParticle.SendMessage ( "Disable" );
					gameUI.UpdateGameGoal( TileKind.none, TileColorInfo.none );
					EffectManager.Instance.ShowEffect( EffectType.GoalEffect, targetPosition );
				});
		}
		else if ( isChangedForGoal == true && destroyBY == DestroyBy.SuperOrb )
		{
			// 소원구에 의해 제거되는 경우는 생성하지 않음
			itemCreationPassed = true;
		}

		//아이템 화 
		TileInfo tile = CurrentStage.GetRandomTileInfoCreatedByMagicHat();
		// If the magic hat produced Ice, the flag makes the next IceGenerateProcess skip its own
		// spread once, and the ice goal count is raised.
		if ( tile.kind == (int)TileKind.Ice )
		{
			m_iceTileCreatedByMagicHat = true;
			m_clearConditionChecker.IncreaseIceCount();
		}
		// The box tile becomes the rolled tile in place, and its cube markers and destroyedBy are
		// reset so it acts as a fresh tile.
		magicBoxTile.m_kind = (TileKind)tile.kind;
		magicBoxTile.m_colorInfo = (TileColorInfo)tile.color;
		magicBoxTile.m_count = tile.count;
		magicBoxTile.destroyByCube = false;
		magicBoxTile.cubeSequenceNum = 0;
		magicBoxTile.destroyedBy = TileKind.none;
		this.TileSpawnChecker.AddSpawn(magicBoxTile.m_kind, magicBoxTile.m_colorInfo);

		//이미지 처리
		if (magicBoxTile.m_linkedGameObject != null)
		{
			TileView tileview = magicBoxTile.m_linkedGameObject.GetComponent<TileView>();
			tileview.SetSpriteFor(magicBoxTile);
			tileview.kind = magicBoxTile.m_kind;
			tileview.colorinfo = magicBoxTile.m_colorInfo;
			SoundManager.Instance.PlayFX(SoundType.BlockMagicBox, false);
			EffectManager.Instance.ShowEffect(EffectType.MagicBoxExplosion, magicBoxTile.m_linkedGameObject.transform);
		}
		// The flag is cleared so the converted tile is not removed with the rest of the match.
		magicBoxTile.waitForDestroy = false;
		// Score is recorded as a MagicBox break, not as the new kind.
		ScoreCalculator.Instance.AddBrokenBlock(TileKind.MagicBox);
		
		return itemCreationPassed;
	}

	#region MatchDestroyProcess
	//모델용 3매치로 기록된 리스트를 아이템화 전략에 따라 수정하는 코드.
	protected bool MatchDestroyProcess(ref List<TileWrapper> totalMatchedTileWrappers)
	{
		// Each matched wrapper is destroyed with the Default cause, and the method always returns
		// true.
		foreach (TileWrapper wrapper in totalMatchedTileWrappers)
		{
			DestroyWrapper(wrapper, DestroyBy.Default);
		}

		return true;
	}

	//모델용 2차 폭발 처리에 의해 추가된 블럭을 처리하는 함수
	//경우에 따라 블럭의 정보를 3매치로 기록된 리스트에 넣고 다시 체크하도록 처리해줘야 할 수 있으므로, ref.
	protected bool MatchDestroyProcess(Tile selectedTile, ref List<Tile> totalMatchedTiles, int destroySequence)
	{
		// No item is created if there is no selected tile, if the selected tile is not normal, or
		// if there are fewer valid tiles than MinimumItemCount. In that case every tile is marked
		// for plain destruction and the method returns false. Otherwise it returns true and leaves
		// the list unchanged.
		if ( selectedTile == null || 
				selectedTile.IsNormalTile() == false ||
				ValidTileCountInList(totalMatchedTiles) < MinimumItemCount )
		{
			// removeList is a snapshot of the list taken before any special tile fires. Tiles
			// those specials add to totalMatchedTiles are therefore not fired again by this loop.
			List<Tile> removeList = new List<Tile>();

			for (int i = 0; i < totalMatchedTiles.Count; ++i)
			{
				Tile removeTile = totalMatchedTiles[i];
				removeList.Add(removeTile);
				// A tile that is already marked keeps its earlier step, so a tile reached by two
				// blasts is played at the first one.
				if (removeTile.waitForDestroy == false)
				{
					removeTile.waitForDestroy = true;
					removeTile.destroySequence = destroySequence;
				}
			}
			for (int i = 0; i < removeList.Count; ++i)
			{
				Tile removeTile = removeList[i];
				// The selected tile itself is never fired as a special here.
				if (removeTile == selectedTile)
				{
					continue;
				}

				//폭발중에 다른 아이템에 폭발에 포함되었던 아이템.
				if (removeTile.touchedByOtherItem == true)
				{
					// Items already set off by another item's blast are not fired a second time.
					continue;
				}

				//파괴된 위치에 보호막 형태의 wrapper 가 있는 경우는 건너뛴다.
				if (HasFixingWrapper(removeTile.m_row, removeTile.m_column) == true)
				{
					// A fixing wrapper takes the hit, so the special tile underneath is not fired.
					continue;
				}

				//폭탄
				if (removeTile.m_kind == TileKind.special_bomb)
				{
					// The bomb's own step rises by one, for example from 0 to 1, and that higher
					// number is passed as the sequence for its blast. The blast is therefore
					// played after the wave that matched the bomb.
					++removeTile.destroySequence;//영역 폭발이 시작됐으므로 sequence 번호를 미리 증가.
					this.m_tileBoard.UseSpecialBomb(removeTile, ref totalMatchedTiles, removeTile.destroySequence);
				}
				//세로 미사일
				else if (removeTile.m_kind == TileKind.special_vertical
				      || removeTile.m_kind == TileKind.special_horizontal)
				{
					++removeTile.destroySequence;//일자 폭발이 시작됐으므로 sequence 번호를 미리 증가.
					this.m_tileBoard.UseSpecialMissile( removeTile, ref totalMatchedTiles, removeTile.destroySequence);
				}
				else if (removeTile.m_kind == TileKind.special_colorcube)
				{
					++removeTile.destroySequence;//컬러 큐브이므로 시퀀스 번호를 증가
					this.m_tileBoard.UseColorCube(removeTile, ref totalMatchedTiles, removeTile.destroySequence);
				}
			}

			// False tells the caller that no item was created.
			return false;
		}

		return true;
	}
	#endregion

	/// <summary>
	/// Coroutine for a match that becomes an item at selectedTile. Matched tiles are destroyed with
	/// the ItemCreation cause and slide into the selected tile. Any tiles that survive are taken
	/// out of matchedTiles before the coroutine yields.
	/// </summary>
	protected IEnumerator MatchViewProcessWhenItemCreated(	Tile selectedTile,
	                                                      List<Tile> matchedTiles, 
	                                                      List<TileUnderlay> matchedUnderlayTiles
	                                                     )
	{
		// The list is created only when the first surviving tile is found.
		List<Tile> removeList = null;

		for (int i = 0; i < matchedTiles.Count; ++i)
		{
			Tile currentTile = matchedTiles[i];
			//폭발 처리 될 위치에 wrapper 먼저 처리.
			if (HasFixingWrapper(currentTile.m_row, currentTile.m_column) == true)
			{
				// The wrapper absorbs the hit, so the tile underneath survives and the break is
				// scored as a Fence.
				if (DestroyWrapper(currentTile.m_row, currentTile.m_column, DestroyBy.Default) != DestroyResult.Fail)
				{
					//fixing을 처리한 후 fixing이라면 더이상 처리하지 않는다.
					if (removeList == null)
						removeList = new List<Tile>();

					removeList.Add(currentTile);
					
					m_tileBoard.RemoveTileWrapper(currentTile.m_row, currentTile.m_column);
					ScoreCalculator.Instance.AddBrokenBlock(TileKind.Fence);
				}
			}

			//이하, wrap이나 Fix가 처리되지 않을 경우..
			else
			{
				//폭발에 의해 제거될 타일이 wrapper나 bubble을 가지고 있는지 상황에 따라 처리한다.
				if (currentTile.IsDestroyBubbleToo() == true)
				{
					// Tiles that also clear bubbles remove the wrapper and underlay at their
					// position.
					if (DestroyWrapper(currentTile.m_row, currentTile.m_column, DestroyBy.Default) != DestroyResult.Fail)
					{
						m_tileBoard.RemoveTileWrapper(currentTile.m_row, currentTile.m_column);
						ScoreCalculator.Instance.AddBrokenBlock(TileKind.UpperlayerWrap);
					}

					if (DestroyUnderlay(currentTile.m_row, currentTile.m_column, DestroyBy.Default) != DestroyResult.Fail)
					{
						// The underlay is added to the caller's list before it is removed from the
						// board, so the caller still receives it.
						matchedUnderlayTiles.Add(m_tileBoard.GetTileUnderlayAt(currentTile.m_row, currentTile.m_column));
						m_tileBoard.RemoveTileUnderlay(currentTile.m_row, currentTile.m_column);
					}
				}

				//Q타일 파괴 처리
				if (currentTile.IsGenerator() == true)
				{
					// A generator is scored only if its processing succeeded, but it always stays
					// on the board through removeList.
					bool succeeded = GeneratorTileMatchProcess(currentTile);
					if (succeeded == true)
					{
						ScoreCalculator.Instance.AddBrokenBlock(currentTile.m_kind);
					}

					if (removeList == null)
						removeList = new List<Tile>();

					removeList.Add(currentTile);
				}
				//특수 블럭(반사블럭) 처리 
				//내부에서 리스트를 수정하지 않으므로, for을 생성 처리로 돌려도 된다.
				else if ( currentTile.IsSwitch() == true )
				{
					// A switch tile is processed and stays on the board.
					SwitchTileMatchProcess(currentTile);

					if (removeList == null)
						removeList = new List<Tile>();

					removeList.Add(currentTile);
				}
				else
				{
					// 개구리 알, 수박, 랜덤 아이템 블럭들
					if ( currentTile.IsSpawnAnotherTileAfterDestroy() == false )
					{
						// 변형 블럭
						if ( currentTile.HasMultiLife() == true )
						{
							// BowlingPinProcess receives removeList by ref, so it may create that
							// list or add tiles to it.
							if ( currentTile.IsMultiTile() == true )
							{
								//멀티 블럭
								if ( BowlingPinProcess(currentTile, ref matchedTiles, ref removeList) == true )
								{
									if ( removeList == null )
										removeList = new List<Tile>();

									removeList.Add( currentTile );
								}
							}
							else
							{
								//일반 변형 블럭
								if ( DetectMultiLifeTileAndProcess(currentTile, ref matchedTiles, DestroyBy.ItemCreation) == true )
								{
									if ( removeList == null )
										removeList = new List<Tile>();

									removeList.Add( currentTile );
								}
							}
						}
						else
						{
							//in 3match.
							//변형 블럭이 아닌 아이템화 과정.
							currentTile.Destroy(DestroyBy.ItemCreation);
						}
					}
					// magicbox 처리
					else if (currentTile.m_kind == TileKind.MagicBox)
					{
						//magicbox 폭발처리
						DetectMagicBoxTileAndProcess(currentTile);

						//리스트에서 제거를 위한 처리
						if (removeList == null)
							removeList = new List<Tile>();

						removeList.Add(currentTile);
						
						// The box has turned into a new tile in place, so it skips the slide
						// animation.
						continue;
					}
	
					//이동 없이 제거되는 tile 은 이동 연출을 하지 않는다.
					if (currentTile.IsDestroyWithoutMove() == true)
						continue;

					// Running tweens are killed without completing, so the slide starts from the
					// tile's current position.
					currentTile.m_linkedGameObject.transform.DOKill(false);
					// The slide takes 0.2 s, the same length as the wait below, so every slide has
					// finished before the goal check.
					currentTile.m_linkedGameObject.transform.DOLocalMove(selectedTile.m_linkedGameObject.transform.localPosition, 0.2f).SetEase(Ease.OutSine);
				}
			}
		}

		// The effect and sound play once, on the selected tile.
		EffectManager.Instance.ShowEffect(EffectType.NormalTileToItem, selectedTile.m_linkedGameObject.transform);
		SoundManager.Instance.PlayFX(SoundType.SpecialCreated, false);

		// Surviving tiles have their flags reset and are removed from matchedTiles. The caller's
		// list is changed directly, so later steps ignore these tiles.
		if (removeList != null && removeList.Count > 0)
		{
			//1. removeList 정보 리셋
			removeList.ForEach(t => { t.destroySequence = 0; t.waitForDestroy = false; });

			//2. removeList를 토대로 총 3매치 정보 수정.
			matchedTiles.RemoveAll(tile => removeList.Contains(tile));
		}

		yield return Yielders.WaitForSeconds(0.2f);

		// If the new item counts toward a goal, a trail particle flies from it to the goal image.
		if ( m_clearConditionChecker.NeedThisTile( selectedTile ) )
		{
			//목표 달성을 위한 애니메이션 in
			UIGame gameUI = (UIGame)UIManager.Instance.GetUI( UIType.kGame );
			Vector3 targetPosition;
			if ( gameUI == null )
				targetPosition = Vector3.zero;
			else
				targetPosition = gameUI.GetGoalImagePosition(selectedTile.m_kind, selectedTile.m_colorInfo);
			GameObject newParticle = EffectManager.Instance.ShowEffect( EffectType.TrailParticleAfterBlackhole, selectedTile.m_linkedGameObject.transform );
			Vector3[] path = new Vector3[2]
				{ TileUtility.GetRandomWaypoint( selectedTile.m_linkedGameObject.transform.position, targetPosition ), targetPosition };
			newParticle.transform.DOPath( path, 0.7f, PathType.CatmullRom, PathMode.Full3D, 10 ).SetEase( Ease.InOutQuart ).
				OnComplete(() =>
				{	
					newParticle.SendMessage( "Disable" );
					gameUI.UpdateGameGoal( TileKind.none, TileColorInfo.none );
					EffectManager.Instance.ShowEffect( EffectType.GoalEffectAfterBlackhole, targetPosition );
				});
		}
	}

	/// <summary>
	/// Plays matched tiles in waves, one destroySequence step at a time from 0. Example: 3 tiles at
	/// step 0 and 2 added by a bomb at step 1. Wave 0 handles 3 tiles (3 &lt; 5), wave 1 handles 2
	/// tiles, and the loop stops at 5.
	/// </summary>
	protected IEnumerator MatchViewProcess( List<Tile> matchedTiles, 
	                                        List<TileUnderlay> matchedUnderlayTiles
	                                      )
	{
		int currentSequence = 0;
		int processCount = 0;
		List<Tile> removeList = null;

		bool isBombMissileProcess = false;

		// The count is taken once, so tiles removed from matchedTiles during a wave are still
		// counted through that wave's list.
		int matchedTileCount = matchedTiles.Count;

		//view 처리 
		do
		{
			//현재 폭발 처리 대상 찾기.
			List<Tile> currentDestroyTiles = matchedTiles.FindAll(tile => tile.destroySequence == currentSequence);

			for (int i = 0; i < currentDestroyTiles.Count; ++i)
			{
				Tile tile = currentDestroyTiles[i];

				if (tile == null)
					continue;

				//폭발 처리 될 위치에 wrapper 먼저 처리.
				if (HasFixingWrapper(tile.m_row, tile.m_column) == true)
				{
					if (DestroyWrapper(tile.m_row, tile.m_column, DestroyBy.Default) != DestroyResult.Fail)
					{
						if (removeList == null)
							removeList = new List<Tile>();

						removeList.Add(tile);

						m_tileBoard.RemoveTileWrapper(tile.m_row, tile.m_column);
						ScoreCalculator.Instance.AddBrokenBlock(TileKind.Fence);
					}
				}
					//폭발에 의해 제거될 타일이 wrapper나 bubble을 가지고 있는지 상황에 따라 처리한다.
				else
				{
					//Q타일 파괴 처리
					if (tile.IsGenerator() == true)
					{
						// When a generator fails, its entry in the wave list is set to null. The
						// tile stays in the wave count, but the progress and score calls receive
						// null in its place.
						bool succeeded = GeneratorTileMatchProcess(tile);
						if ( succeeded == false )
							currentDestroyTiles[i] = null;

						if (removeList == null)
							removeList = new List<Tile>();

						removeList.Add(tile);
					}
					else if ( tile.IsSwitch() == true )
					{
						SwitchTileMatchProcess(tile);

						if (removeList == null)
							removeList = new List<Tile>();

						removeList.Add(tile);
					}
					else if ( tile.CanDestroy() == false )
					{
						// A tile that cannot be destroyed is dropped from matchedTiles and plays
						// no effect.
						matchedTiles.Remove(tile);
					}
					else
					{
						if (tile.IsDestroyBubbleToo() == true)
						{
							if (DestroyWrapper(tile.m_row, tile.m_column, DestroyBy.Default) != DestroyResult.Fail)
							{
								m_tileBoard.RemoveTileWrapper(tile.m_row, tile.m_column);
								ScoreCalculator.Instance.AddBrokenBlock(TileKind.UpperlayerWrap);
							}

							if (DestroyUnderlay(tile.m_row, tile.m_column, DestroyBy.Default) != DestroyResult.Fail)
							{
								matchedUnderlayTiles.Add(m_tileBoard.GetTileUnderlayAt(tile.m_row, tile.m_column));
								m_tileBoard.RemoveTileUnderlay(tile.m_row, tile.m_column);
							}
						}

						// The kind is read once and decides which effect branch runs below.
						TileKind tileKind = tile.m_kind;
						// 개구리 알, 수박, 랜덤 아이템 블럭들
						if (tile.IsSpawnAnotherTileAfterDestroy() == false && tile.HasMultiLife() == false )
						{
							// Only plain tiles are destroyed here. Spawning tiles and multi-life
							// tiles go through their own branches or stay on the board.
							tile.Destroy(DestroyBy.Default);
						}

						//폭발 처리.
						if ( tileKind == TileKind.special_bomb )
						{
							PlaySpecialBombEffect( tile );
						}
						else if ( tileKind == TileKind.special_vertical )
						{
							PlaySpecialVerticalEffect( tile );
							SoundManager.Instance.PlayFX( SoundType.SpecialMissileUsed, false );
						}
						else if ( tileKind == TileKind.special_horizontal )
						{
							PlaySpecialHorizontalEffect( tile );
							SoundManager.Instance.PlayFX( SoundType.SpecialMissileUsed, false );
						}
						else if ( tileKind == TileKind.special_cross )
						{
							PlaySpecialVerticalEffect( tile );
							PlaySpecialHorizontalEffect( tile );
							SoundManager.Instance.PlayFX( SoundType.ComboMissileMissile, false );
						}
						else if ( tileKind == TileKind.special_bombmissile )
						{
							PlaySpecialBombMissileHorizontalEffect( tile );
							// The bomb-missile plays its horizontal blast, waits 0.3 s, then plays
							// its vertical blast. The flag adds a final 0.2 s wait after all
							// waves.
							yield return Yielders.WaitForSeconds(0.3f);
							PlaySpecialBombMissileVerticalEffect ( tile );
							isBombMissileProcess = true;
						}
						else if ( tileKind == TileKind.special_superbomb )
						{
							PlaySpecialSuperBombEffect( tile );
						}
						else if ( tile.HasMultiLife() == true )
						{
							if ( tile.IsMultiTile() == true )
							{
								//멀티 블럭
								if ( BowlingPinProcess(tile, ref matchedTiles, ref removeList) == true )
								{
									if ( removeList == null )
										removeList = new List<Tile>();

									removeList.Add( tile );
								} 
							}
							else
							{
								//일반 변형 블럭
								if ( DetectMultiLifeTileAndProcess(tile, ref matchedTiles, DestroyBy.Default) == true)
								{
									if ( removeList == null )
										removeList = new List<Tile>();

									removeList.Add(tile);
								}
							}

						}
						else if ( tileKind == TileKind.MagicBox )
						{
							DetectMagicBoxTileAndProcess(tile);

							if ( removeList == null )
								removeList = new List<Tile>();

							removeList.Add( tile );
						}
						// 큐브
						else if ( tileKind == TileKind.special_colorcube )
						{
							// A cube plays an effect only for the tiles it tagged. If there are
							// none, the effect and the 0.3 s pause are skipped.
							List<Tile> cubeDestroyedTiles = DetectDestroyedByCube( tile, matchedTiles);
							if ( cubeDestroyedTiles.Count == 0 ) continue;
							PlayColorCubeEffect( tile, cubeDestroyedTiles );
							yield return Yielders.WaitForSeconds(0.3f); // 폭발 처리후 보스 깎기 전에 시간을 둔다
						}
					}
				}
			}
			
			//모델 처리 완료 숫자 증가
			processCount += currentDestroyTiles.Count;

			//처리해주고자 하는 시퀀스 증가.
			++currentSequence;

			//스타이스 정보에서 progress 관련 정보 처리.
			if (ClientDataManager.Instance.GetCurrentCharacter() != null)
				ClientDataManager.Instance.GetCurrentCharacter().MatchProgress(currentDestroyTiles);

			// Score and star rating are updated only for waves that destroyed something. Each such
			// wave waits 0.2 s before the next one.
			if ( currentDestroyTiles.Count > 0 )
				UpdateCurrentScore( currentDestroyTiles );
			else continue;  // 폭발이 없으면 UI를 갱신할 필요는 없다

			UIGame gameUI = (UIGame)UIManager.Instance.GetUI( UIType.kGame );
			if ( gameUI != null )
			{
				gameUI.UpdateStarRate();
			}

			yield return Yielders.WaitForSeconds(0.2f);
		}
		while (processCount < matchedTileCount); // 나중에 제자리에서 해결될 블럭들이 있는 경우 현재 폭발 블럭만 체크하면 연쇄폭발에 대한 체크가 안되므로


		// Same cleanup as in item creation: surviving tiles are reset and taken out of
		// matchedTiles.
		if (removeList != null && removeList.Count > 0)
		{
			
			//1. removeList 정보 리셋
			removeList.ForEach(t => { t.destroySequence = 0; t.waitForDestroy = false; });
			
			//2. removeList를 토대로 총 3매치 정보 수정.
			matchedTiles.RemoveAll(tile => removeList.Contains(tile));
		}

		// The extra wait lets the bomb-missile's vertical blast finish.
		if (isBombMissileProcess)
		yield return Yielders.WaitForSeconds(0.2f);
	}

	//큐브의해 제거되는 Q타일 체크
	protected List<Tile> DetectDestroyedByCube(Tile cubeTile, List<Tile> tileList)
	{
		// Collects tiles whose cubeSequenceNum matches the cube's destroySequence. Example: a cube
		// at step 2 gets every destroyByCube tile tagged 2, but not itself.
		List<Tile> tiles = new List<Tile>();
		foreach (Tile t in tileList)
		{
			if ( cubeTile == t ) continue; // 컬러큐브는 제외
			if ( t.destroyByCube == false) continue;
			if ( t.cubeSequenceNum == cubeTile.destroySequence ) tiles.Add(t);
		}
		return tiles;
	}

	protected IEnumerator ToyMatchProcess()
	{
		// Repeats until no toy reaches the bottom, because refilling the board can bring another
		// toy down.
		bool toyApproached = false;

		do
		{
			toyApproached = false;

			List<Tile> approachedToyList = m_tileBoard.CheckToyApproachAtBottom();

			if (approachedToyList != null && approachedToyList.Count > 0)
			{
				// The wait lets the board settle before the toys are cleared.
				yield return Yielders.WaitForSeconds( 0.35f );

				toyApproached = true;

				foreach (Tile toy in approachedToyList)
				{
					toy.Destroy(DestroyBy.Default);
				}
				// toy 제거후 spawn
				m_tileBoard.RemoveTiles(approachedToyList);

				// Toys are recorded as goal results after they are removed from the board.
				m_clearConditionChecker.AddMatchedTileResult(approachedToyList);
				//갱신할 결과
				SoundManager.Instance.PlayFX(SoundType.BlockJewel, false);
				UIGame gameUI = (UIGame)UIManager.Instance.GetUI( UIType.kGame );
				if ( gameUI != null )
				{
					gameUI.UpdateStarRate();
				}

				// 채우기, 채울 타일 view.
				List<Tile> movedTiles = m_tileBoard.FillEmptyPlace();
				// Tiles are filled into the gaps first, then new tiles spawn, and the view follows
				// each step.
				m_tileBoardView.FillTiles(movedTiles);

				// 리스폰, 리스폰 타일 view.
				List<Tile> spawnedTiles = m_tileBoard.SpawnNewTiles();
				m_tileBoardView.SpawnTiles(spawnedTiles);

				SpawnNewTileBelowSpawner( spawnedTiles, false );
			}
		}
		while (toyApproached);
	}

	// 얼음 생성 효과
	protected IEnumerator IceGenerateProcess()
	{
		// If the magic hat already made ice this turn, the spread is skipped once and the flag is
		// reset.
		if (m_iceTileCreatedByMagicHat == true)
		{
			m_iceTileCreatedByMagicHat = false;
			yield break;
		}

		List<TileRowColumn> iceableTiles = m_tileBoard.GetIceableTiles();

		if (iceableTiles.Count == 0)
			yield break;

		// Ice is placed on an occupied cell when one exists; an empty cell is used only if there
		// is none.
		List<TileRowColumn> noblankList = iceableTiles.FindAll(t => t.tile != null);
		List<TileRowColumn> blankList = iceableTiles.FindAll(t => t.tile == null);

		//스폰되려고 하는 위치에 타일이 있다? 그 타일이 존재하는 기준으로 부여하면 끝난다. 
		//그렇지 않다 ... ? 기준 타일이 없다 . 기준 타일 없는 상황에서 애니메이션이 나올 방법이 없다....
		if (noblankList.Count > 0)
		{
			TileRowColumn randomTileLoc = noblankList[UnityEngine.Random.Range(0, noblankList.Count)];

			// The old kind leaves the spawn counts, and the tile becomes Ice in place.
			this.TileSpawnChecker.RemoveOnBoard( randomTileLoc.tile.m_kind, randomTileLoc.tile.m_colorInfo );
			randomTileLoc.tile.m_kind = TileKind.Ice;
			randomTileLoc.tile.m_colorInfo = TileColorInfo.none;

			TileView tileView = randomTileLoc.tile.m_linkedGameObject.GetComponent<TileView>();
			tileView.Initialize(TileKind.Ice, TileColorInfo.none, randomTileLoc.row, randomTileLoc.column);

			m_clearConditionChecker.IncreaseIceCount();

			UIGame gameUI = (UIGame)UIManager.Instance.GetUI( UIType.kGame );
			if ( gameUI != null )
			{
				gameUI.UpdateGameGoal( TileKind.Ice, TileColorInfo.none );
				gameUI.UpdateStarRate();
			}

			// The coroutine waits for the ice effect, then 0.3 s more, before the final sprite is
			// applied.
			yield return StartCoroutine( ShowIceEffect( randomTileLoc.row, randomTileLoc.column ) );

			yield return Yielders.WaitForSeconds( 0.3f );

			tileView.SetSpriteFor( randomTileLoc.tile );
		}
		//스폰되려고 하는 위치에 타일이 없다? 무슨 타일로 view를 출력해야할지 모르니까~ 변형 없는 기본 타일로 초기화 해준다. 
		//그래서 생기는 것이 아래 코드. (직후 애니메이션은 Ice로 처리된다.)
		else if (blankList.Count > 0)
		{
			// For an empty cell, a new Ice tile is created and a pooled view is taken, reset and
			// placed at its board position.
			TileRowColumn randomblankTileLoc = blankList[UnityEngine.Random.Range(0, blankList.Count)];

			//얼음 블럭을 생성
			Tile newTile = m_tileBoard.CreateTile(TileKind.Ice, TileColorInfo.none, 0, randomblankTileLoc.row, randomblankTileLoc.column);

			//타일보드에서 뷰 하나를 가져온다.
			newTile.m_linkedGameObject = m_tileBoardView.Pop();

			newTile.m_linkedGameObject.SetActive(true);

			//GameObject의 TileView 컴포넌트를 초기화 한다.
			TileView tileView = newTile.m_linkedGameObject.GetComponent<TileView>();

			tileView.Reset();
			tileView.Initialize(newTile.m_kind, newTile.m_colorInfo, newTile.m_row, newTile.m_column);
			// The position comes from the stage size and the tile's row and column.
			newTile.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, newTile.m_row, newTile.m_column);

			//뷰와 Sprite를 처리해준다.
			tileView.HideBaseRenderer();

			m_clearConditionChecker.IncreaseIceCount();

			UIGame gameUI = (UIGame)UIManager.Instance.GetUI( UIType.kGame );
			if ( gameUI != null )
			{
				gameUI.UpdateGameGoal( TileKind.Ice, TileColorInfo.none );
				gameUI.UpdateStarRate();
			}

			yield return StartCoroutine( ShowIceEffect( randomblankTileLoc.row, randomblankTileLoc.column ) );

			yield return Yielders.WaitForSeconds( 0.3f );

			// The base renderer was hidden during the effect and is shown again only at this
			// point.
			tileView.ShowBaseRenderer();
			tileView.SetSpriteFor(newTile);
		}
	}

	// 반짝이 생성 효과
	protected IEnumerator HoneyGenerateProcess()
	{
		// Picks one random cell that can take honey and creates a honey underlay there, with a
		// pooled view.
		List<TileRowColumn> honeyableTiles = m_tileBoard.GetHoneyableTiles();

		if (honeyableTiles.Count == 0)
			yield break;

		if (honeyableTiles.Count > 0)
		{
			TileRowColumn randomblankTileLoc = honeyableTiles[UnityEngine.Random.Range(0, honeyableTiles.Count)];

			TileUnderlay newTileUnderlay = m_tileBoard.CreateTileUnderlay(TileKind.UnderlayerHoney, TileColorInfo.none, 0, randomblankTileLoc.row, randomblankTileLoc.column);

			//타일보드에서 뷰 하나를 가져온다.
			newTileUnderlay.m_linkedGameObject = m_tileUnderlayBoardView.Pop();

			newTileUnderlay.m_linkedGameObject.SetActive(true);

			//GameObject의 TileView 컴포넌트를 초기화 한다.
			TileUnderlayView tileView = newTileUnderlay.m_linkedGameObject.GetComponent<TileUnderlayView>();

			tileView.Reset();
			tileView.Initialize(newTileUnderlay.m_kind, newTileUnderlay.m_colorInfo, newTileUnderlay.m_row, newTileUnderlay.m_column);
			newTileUnderlay.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, newTileUnderlay.m_row, newTileUnderlay.m_column);

			//뷰와 Sprite를 처리해준다.
			tileView.HideBaseRenderer();

			// The honey goal count and the UI are updated before the effect plays.
			m_clearConditionChecker.IncreaseHoneyCount();

			UIGame gameUI = (UIGame)UIManager.Instance.GetUI( UIType.kGame );
			if ( gameUI != null )
			{
				gameUI.UpdateGameGoal( TileKind.UnderlayerHoney, TileColorInfo.none );
				gameUI.UpdateStarRate();
			}

			SoundManager.Instance.PlayFX( SoundType.BlockIceSpread, false );
			// The honey effect is not awaited; the fixed 0.3 s wait covers it before the sprite is
			// shown.
			ShowHoneyEffect( randomblankTileLoc.row, randomblankTileLoc.column );

			yield return Yielders.WaitForSeconds( 0.3f );

			tileView.ShowBaseRenderer();
			tileView.SetSprite(newTileUnderlay);
		}
	}
}
