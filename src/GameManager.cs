/*
 * Runs the conveyor-belt part of the match board. It links belt underlays into chains and keeps
 * one head cell and one tail cell per chain. On each belt turn it shifts every tile one cell along
 * its chain, forward or backward. InitializeConveyorBelt must run before either movement
 * coroutine, because both read the start and end lists it builds, and entry i of each list
 * describes the same chain. Walks share the underlays' m_alreadyChecked flags, so each pass clears
 * them with UncheckUnderlays before marking. After moving tiles, the coroutines refill and respawn
 * the board, wait for falling tiles when the stage has portals, then run ToyMatchProcess.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElneFen.Logic;
using BPProtocol;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using PelbeLor.Library;
using UnityEngine;

public partial class GameManager : TMonoSingleton<GameManager>
{
	public const int kStarMaxNum = 3;

	public const int kInGameItemMax = 5;

	public const int kTileColorMax = 6;

	public const int MoveAlertNum = 5;

	private GameState m_gameState;

	public ClearConditionChecker m_clearConditionChecker;

	private StageSpec m_currentStageSpec;

	private GameConstantsData m_gameConstData;

	public TileBoard m_tileBoard;

	public TileBackground m_tileBackground;

	public TileBoardView m_tileBoardView;

	public TileBackgroundView m_tileBackgroundView;

	public TileWrapperBoardView m_tileWrapperBoardView;

	public TileUnderlayBoardView m_tileUnderlayBoardView;

	public UnderlayObjectBoardView m_underlayObjectBoardView;

	protected bool m_inputable;

	protected bool m_iceTileCreatedByMagicHat;

	protected bool m_switchOn;

	/// <summary>
	/// ObscuredInt from the anti-cheat library keeps the score encoded in memory, which hinders
	/// plain memory scanning. The initializer and later reads and writes go through its implicit
	/// int conversions.
	/// </summary>
	private ObscuredInt m_currentScore = 0;

	private int m_realCurrentScore;

	private const float FlyingBalloonEffectTime = 1f;

	private const float FlyingBubbleEffectTime = 2f;

	/// <summary>
	/// Heads of the belt chains, one per chain once InitializeConveyorBelt has pruned them. The
	/// forward coroutine starts each of its walks here.
	/// </summary>
	public List<TileUnderlay> m_conveyorBeltStartPosition = new List<TileUnderlay>();

	/// <summary>
	/// Tail of each chain, at the same index as its head in m_conveyorBeltStartPosition. The
	/// reverse coroutine starts each of its walks here.
	/// </summary>
	public List<TileUnderlay> m_conveyorBeltEndPosition = new List<TileUnderlay>();

	private GameObject m_conveyorBeltPortals;

	private float m_elapsedTime;

	public bool m_useStartItemMissile;

	public bool m_useStartItemBomb;

	public bool m_useStartItemColorCube;

	public IngameItemType m_currentIngameItem;

	public Tile m_colorChangeTarget;

	protected int m_currentStarRate;

	public float m_hintTime = 4.4f;

	public List<Tile> m_animatingTile = new List<Tile>();

	private const float StartItemMakingDelay = 0.5f;

	private const float AfterSpawnDelay = 0f;

	private const float ToyMatchDelay = 0.35f;

	private const float FinalMatchSpawnDelay = 0.35f;

	private const float ShufflePreDelay = 0.3f;

	private const float RemainMoveToItemDelay = 0.3f;

	private const float SuperCubeDelayPerLine = 0.14f;

	private const float SuperCubeEffectFullTime = 3.75f;

	/// <summary>
	/// Same value as the 0.5-second wait at the start of the forward belt move, which writes it as
	/// a literal.
	/// </summary>
	private const float ConveyorBeltPreDelay = 0.5f;

	/// <summary>
	/// Length of each belt tile tween and of the wait after the whole move. The forward process
	/// uses the same 0.75 as literals, and the reverse process uses this constant.
	/// </summary>
	private const float ConveyorBeltPostDelay = 0.75f;

	private const float ItemCreationTime = 0.2f;

	private const float TileDestroyDelay = 0.2f;

	private const float MergeObjectPreDelay = 0.2f;

	private const float MergeObjectMergeTime = 0.2f;

	private const float IngameItemRandomBoxEffectPreDelay = 0.87f;

	private const float IngameItemMirrorBallEffectPreDelay = 0.8f;

	private const float IngameItemMagicHatEffectPreDelay = 0.8f;

	private const float IngameItemColorClearPreDelay = 0.9f;

	private const float IngameItemColorClearPostDelay = 1f;

	private const float IngameItemHammerEffectPreDelay = 0.87f;

	private const float BombMissileDelay = 0.2f;

	public const float SkillUseDelay = 2.15f;

	public const float SkillShootTime = 0.5f;

	private const float CharacterBonusShowDelay = 1.18f;

	private const float CharacterBonusAnimationTime = 2.4f;

	private int m_originalCurrentScore;

	public int m_remainMovesForAnalytics;

	private List<GameObject> m_portalList;

	private TileSpawnChecker m_tileSpawnChecker;

	public int m_addMoveCount;

	protected bool m_shuffleFailed;

	public float m_gameStartTime;

	public int m_oneClearItemUseCount;

	public int m_colorClearItemUseCount;

	public int m_colorChangerItemUseCount;

	public int m_shuffleItemUseCount;

	public int m_itemCreateUseCount;

	public bool m_needTileBoardInitializeRetryProbReset;

	public int m_tileBoardInitializeRetryProbabMax;

	public int m_tileBoardInitializeRetryProbCurrent;

	public Dictionary<int, MultiTile> m_multiTileDict = new Dictionary<int, MultiTile>();

	public Dictionary<int, UnderlayObject> m_underlayObjectDict = new Dictionary<int, UnderlayObject>();

	public Animator m_characterAnimator;

	private UICurrency m_uiCurrency;

	private Animator m_tileBoardPivotAnimator;

	private int m_currentUsedMoveCountForServer;

	private int m_currentSkillUseCountForServer;

	private PortalManager m_portalManager;

	private float dkaghghktlrks = 1f;

	public int m_currentStageBonusScore;

	public int m_currentStageBonusRate;

	/// <summary>
	/// The order matters. Links must exist before starts are pruned, ends are derived from the
	/// pruned starts, and portal objects are built last.
	/// </summary>
	public void InitializeConveyorBelt()
	{
		MakeConveyorBeltLink();
		VerificationConveyorBeltStartPosition();
		GetConveyorBeltEndPosition();
		MakeConveyorBeltPortalGameObject();
	}

	/// <summary>
	/// Rebuilds both position lists from scratch, so calling it again does not duplicate entries.
	/// </summary>
	private void MakeConveyorBeltLink()
	{
		m_conveyorBeltStartPosition.Clear();
		m_conveyorBeltEndPosition.Clear();
		// m_tileUnderlays is walked through the non-generic IEnumerator, so each element is cast
		// and null cells are skipped. The finally block disposes the enumerator the same way
		// foreach would.
		IEnumerator enumerator = m_tileBoard.m_tileUnderlays.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TileUnderlay tileUnderlay;
				if ((tileUnderlay = (TileUnderlay)enumerator.Current) != null)
				{
					// Only plain ConveyorBelt underlays seed a chain, so portal kinds are skipped
					// here, and an underlay already recorded as a start is not seeded twice. That
					// Contains test only has an effect if FindNextUnderlay adds to the list it
					// receives.
					if (tileUnderlay.m_kind != TileKind.ConveyorBelt || m_conveyorBeltStartPosition.Contains(tileUnderlay))
					{
						continue;
					}
					tileUnderlay.FindNextUnderlay(m_tileBoard, m_conveyorBeltStartPosition);
				}
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
	}

	/// <summary>
	/// Drops start candidates that lie downstream of another start, so each chain keeps one head.
	/// Example: with A→B→C→D and both A and C listed, the walk from A reaches C, so C is dropped
	/// and only A remains.
	/// </summary>
	private void VerificationConveyorBeltStartPosition()
	{
		List<TileUnderlay> list = new List<TileUnderlay>();
		using (List<TileUnderlay>.Enumerator enumerator = m_conveyorBeltStartPosition.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				// Flags are cleared for each start so one walk's marks do not cut short the next
				// walk.
				m_tileBoard.UncheckUnderlays();
				// Walks forward, marking each visited node. The checked test stops the walk on a
				// closed loop instead of cycling forever. In a loop with a single listed start,
				// the walk ends when it comes back to that start, so the start is kept.
				for (TileUnderlay nextUnderlay = enumerator.Current; nextUnderlay.m_nextUnderlay != null && !nextUnderlay.m_nextUnderlay.m_alreadyChecked; nextUnderlay = nextUnderlay.m_nextUnderlay)
				{
					if (m_conveyorBeltStartPosition.Contains(nextUnderlay.m_nextUnderlay))
					{
						list.Add(nextUnderlay.m_nextUnderlay);
						break;
					}
					nextUnderlay.m_alreadyChecked = true;
				}
			}
		}
		if (list.Count > 0)
		{
			// Removal waits until enumeration is over, because changing the list while its
			// enumerator is in use would throw InvalidOperationException.
			m_conveyorBeltStartPosition.RemoveAll((TileUnderlay x) => list.Contains(x));
		}
	}

	/// <summary>
	/// Adds exactly one end per start, in the same order, which keeps the two lists index-aligned.
	/// </summary>
	private void GetConveyorBeltEndPosition()
	{
		m_tileBoard.UncheckUnderlays();
		using (List<TileUnderlay>.Enumerator enumerator = m_conveyorBeltStartPosition.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TileUnderlay current = enumerator.Current;
				// A start with no predecessor is an open chain, so the walk goes to its last node.
				// A start with a predecessor closes a loop, so the node just before it is the end.
				if (current.m_prevUnderlay == null)
				{
					// The checked flag guards against endless walking. Example: for A→B→C where C
					// has no next, the walk stops at C and C is recorded as the end.
					while (current.m_nextUnderlay != null && !current.m_alreadyChecked)
					{
						current.m_alreadyChecked = true;
						current = current.m_nextUnderlay;
					}
					// Marks are cleared so the next chain's walk is unaffected.
					m_tileBoard.UncheckUnderlays();
					m_conveyorBeltEndPosition.Add(current);
				}
				else
				{
					m_conveyorBeltEndPosition.Add(current.m_prevUnderlay);
				}
			}
		}
	}

	/// <summary>
	/// Moves every tile one step forward along each belt chain, passing tiles hand to hand. Each
	/// step reads the next cell's occupant before writing the carried tile there.
	/// </summary>
	public IEnumerator ConveyorBeltMovementProcess()
	{
		// With no belts the coroutine ends at once, without waiting or running ToyMatchProcess.
		if (m_conveyorBeltStartPosition.Count == 0)
		{
			yield break;
		}
		yield return Yielders.WaitForSeconds(0.5f);
		// The checked flags here mark underlays already processed, so a loop walk stops when it
		// returns to its head.
		m_tileBoard.UncheckUnderlays();
		using (List<TileUnderlay>.Enumerator startPosEnumerator = m_conveyorBeltStartPosition.GetEnumerator())
		{
			while (startPosEnumerator.MoveNext())
			{
				TileUnderlay current = startPosEnumerator.Current;
				TileUnderlay nextUnderlay = current.m_nextUnderlay;
				// The head's tile is taken off the board first, leaving its cell empty. In a
				// closed loop, that empty cell is where the last carried tile lands.
				Tile tile = m_tileBoard.GetTileAt(current.m_row, current.m_column);
				if (tile != null)
				{
					m_tileBoard.RemoveTile(tile.m_row, tile.m_column);
				}
				// Loop invariant: tile is the tile leaving current (null if the cell was empty),
				// and nextUnderlay is where it goes. The walk ends at an open chain's end (next is
				// null) or, in a loop, on reaching the already-marked head.
				while (nextUnderlay != null && !nextUnderlay.m_alreadyChecked)
				{
					Sprite prevSprite = null;
					Sprite nextSprite = null;
					if (current.m_kind == TileKind.ConveyorBeltPortal)
					{
						// Current is entered from a portal. The tile that the previous step
						// already wrote into current's cell is the arriving one, and its sprite
						// becomes the second argument of SetFakeSprite.
						if (current.m_prevUnderlay != null && current.m_prevUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							Tile tileAt = m_tileBoard.GetTileAt(current.m_row, current.m_column);
							if (tileAt != null)
							{
								DefaultTileView component4 = tileAt.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component4 != null)
								{
									prevSprite = component4.m_baseSpriteRenderer.sprite;
								}
								else if (tileAt.m_kind == TileKind.IceMaker)
								{
									// Tiles without a DefaultTileView have no base renderer to
									// copy. IceMaker takes its base sprite from TileSpriteManager,
									// and other kinds get no sprite.
									prevSprite = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									prevSprite = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite, prevSprite);
						}
						else if (current.m_nextUnderlay != null && current.m_nextUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							if (tile != null)
							{
								DefaultTileView component5 = tile.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component5 != null)
								{
									nextSprite = component5.m_baseSpriteRenderer.sprite;
								}
								else if (tile.m_kind == TileKind.IceMaker)
								{
									nextSprite = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									nextSprite = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite, prevSprite);
						}
					}
					current.m_linkedGameObject.GetComponent<TileUnderlayView>().Action();
					current.m_alreadyChecked = true;
					// The next cell's occupant is read before it is overwritten, and it becomes
					// the carried tile for the following step.
					Tile tile2 = m_tileBoard.GetTileAt(nextUnderlay.m_row, nextUnderlay.m_column);
					if (tile != null)
					{
						TileView component = tile.m_linkedGameObject.GetComponent<TileView>();
						tile.m_row = nextUnderlay.m_row;
						tile.m_column = nextUnderlay.m_column;
						// Between two portal cells the tween would cross the board, so the sprite
						// is hidden for the 0.75-second move.
						if (current.m_kind == TileKind.ConveyorBeltPortal && nextUnderlay.m_kind == TileKind.ConveyorBeltPortal && component != null)
						{
							component.HideSprite(0.75f);
						}
						// Data and view move together: the tile tweens linearly to the next
						// underlay's local position, and the view's row and column are synced to
						// the tile.
						tile.m_linkedGameObject.transform.DOLocalMove(nextUnderlay.m_linkedGameObject.transform.localPosition, 0.75f).SetEase(Ease.Linear);
						component.column = tile.m_column;
						component.row = tile.m_row;
					}
					// This runs even when no tile was carried, so the next cell then receives
					// null.
					m_tileBoard.SetTileAt(tile, nextUnderlay.m_row, nextUnderlay.m_column);
					current = nextUnderlay;
					nextUnderlay = current.m_nextUnderlay;
					tile = tile2;
				}
				// A non-null nextUnderlay means the walk stopped at a marked node, so the chain
				// closed back on its head.
				if (nextUnderlay != null)
				{
					Sprite prevSprite2 = null;
					Sprite nextSprite2 = null;
					if (current.m_kind == TileKind.ConveyorBeltPortal)
					{
						if (current.m_prevUnderlay != null && current.m_prevUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							Tile tileAt2 = m_tileBoard.GetTileAt(current.m_row, current.m_column);
							if (tileAt2 != null)
							{
								DefaultTileView component6 = tileAt2.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component6 != null)
								{
									prevSprite2 = component6.m_baseSpriteRenderer.sprite;
								}
								else if (tileAt2.m_kind == TileKind.IceMaker)
								{
									prevSprite2 = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									prevSprite2 = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite2, prevSprite2);
						}
						else if (current.m_nextUnderlay != null && current.m_nextUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							if (tile != null)
							{
								DefaultTileView component7 = tile.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component7 != null)
								{
									nextSprite2 = component7.m_baseSpriteRenderer.sprite;
								}
								else if (tile.m_kind == TileKind.IceMaker)
								{
									nextSprite2 = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									nextSprite2 = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite2, prevSprite2);
						}
					}
					// If the target cell holds a tile whose own row and column match that cell,
					// the cell is taken. In that case the carried tile is destroyed and removed
					// from TileSpawnChecker's on-board tracking. Otherwise the carried tile wraps
					// into the cell, which is normally the emptied head.
					Tile tileAt3 = m_tileBoard.GetTileAt(nextUnderlay.m_row, nextUnderlay.m_column);
					if (tileAt3 != null && tileAt3.m_row == nextUnderlay.m_row && tileAt3.m_column == nextUnderlay.m_column)
					{
						if (tile != null)
						{
							TileSpawnChecker.RemoveOnBoard(tile.m_kind, tile.m_colorInfo);
							tile.DestroyImmediately();
						}
					}
					else
					{
						if (tile != null)
						{
							tile.m_row = nextUnderlay.m_row;
							tile.m_column = nextUnderlay.m_column;
							tile.m_linkedGameObject.transform.DOLocalMove(nextUnderlay.m_linkedGameObject.transform.localPosition, 0.75f).SetEase(Ease.Linear);
							TileView component2 = tile.m_linkedGameObject.GetComponent<TileView>();
							component2.column = tile.m_column;
							component2.row = tile.m_row;
						}
						m_tileBoard.SetTileAt(tile, nextUnderlay.m_row, nextUnderlay.m_column);
					}
					current.m_linkedGameObject.GetComponent<TileUnderlayView>().Action();
				}
				else
				{
					// Open end of the chain: the carried tile leaves the belt through the side
					// given by the last cell's m_count.
					current.m_linkedGameObject.GetComponent<TileUnderlayView>().Action();
					if (tile != null)
					{
						int num = -1;
						int num2 = -1;
						// m_count picks the exit side: 2/8/9 go to row−1, 3/10/11 to row+1, 1/5/7
						// to column−1, and 0/4/6 to column+1. Example: an end at (4,2) with
						// m_count 0 sends its tile to (4,3). Any other value leaves the target at
						// (-1,-1).
						if (current.m_count == 2 || current.m_count == 8 || current.m_count == 9)
						{
							num = current.m_row - 1;
							num2 = current.m_column;
						}
						else if (current.m_count == 3 || current.m_count == 10 || current.m_count == 11)
						{
							num = current.m_row + 1;
							num2 = current.m_column;
						}
						else if (current.m_count == 1 || current.m_count == 5 || current.m_count == 7)
						{
							num = current.m_row;
							num2 = current.m_column - 1;
						}
						else if (current.m_count == 0 || current.m_count == 4 || current.m_count == 6)
						{
							num = current.m_row;
							num2 = current.m_column + 1;
						}
						// An exit off the board, or no exit at all, destroys the tile and removes
						// it from spawn tracking.
						if (!m_tileBoard.IsValidTileLocation(num, num2))
						{
							TileSpawnChecker.RemoveOnBoard(tile.m_kind, tile.m_colorInfo);
							tile.DestroyImmediately();
						}
						else
						{
							// Any tile already at the exit cell is destroyed to make room for the
							// incoming one.
							Tile tileAt4 = m_tileBoard.GetTileAt(num, num2);
							if (tileAt4 != null)
							{
								TileSpawnChecker.RemoveOnBoard(tileAt4.m_kind, tileAt4.m_colorInfo);
								tileAt4.DestroyImmediately();
							}
							tile.m_row = num;
							tile.m_column = num2;
							// The single-argument SetTileAt places the tile by its own updated row
							// and column.
							m_tileBoard.SetTileAt(tile);
							TileView component3 = tile.m_linkedGameObject.GetComponent<TileView>();
							component3.column = tile.m_column;
							component3.row = tile.m_row;
							// The exit cell may have no belt underlay, so its position comes from
							// the stage grid size instead of an underlay transform.
							Vector3 vector = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, num, num2);
							tile.m_linkedGameObject.transform.DOLocalMove(vector, 0.75f).SetEase(Ease.Linear);
						}
					}
				}
			}
		}
		ActivateBeltPortalAnimator();
		// This waits the full move time so all tweens finish before the board is refilled.
		yield return Yielders.WaitForSeconds(0.75f);
		// Gaps left by the belt move are refilled and new tiles are spawned, then both lists go to
		// the view.
		List<Tile> movedTiles = m_tileBoard.FillEmptyPlace();
		m_tileBoardView.FillTiles(movedTiles);
		List<Tile> spawnedTiles = m_tileBoard.SpawnNewTiles();
		m_tileBoardView.SpawnTiles(spawnedTiles);
		SpawnNewTileBelowSpawner(spawnedTiles);
		// With portals, the coroutine polls each frame until every moved and spawned tile's
		// Rigidbody2D is kinematic, which is taken as the tile having settled. List.FindAll never
		// returns null, so the null tests always pass.
		if (CurrentStage.HasPortal())
		{
			while (spawnedTiles.Count != 0 || movedTiles.Count != 0)
			{
				List<Tile> settedTile = spawnedTiles.FindAll((Tile t) => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);
				if (settedTile != null)
				{
					spawnedTiles.RemoveAll((Tile t) => settedTile.Contains(t));
				}
				List<Tile> moveCompleteTile = movedTiles.FindAll((Tile t) => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);
				if (moveCompleteTile != null)
				{
					movedTiles.RemoveAll((Tile t) => moveCompleteTile.Contains(t));
				}
				yield return null;
			}
		}
		else
		{
			// Without portals the code does not wait for tiles to settle; it only yields once with
			// a zero wait.
			yield return Yielders.WaitForSeconds(0f);
		}
		// Matches caused by the shift are resolved before this coroutine finishes, because it
		// waits on ToyMatchProcess.
		yield return StartCoroutine(ToyMatchProcess());
	}

	/// <summary>
	/// Mirror of the forward move. It starts at each chain's end, moves tiles one step along
	/// m_prevUnderlay, plays ActionReverse, and uses ConveyorBeltPostDelay where the forward code
	/// writes 0.75.
	/// </summary>
	public IEnumerator ConveyorBeltMovementProcessReverse()
	{
		if (m_conveyorBeltEndPosition.Count == 0)
		{
			yield break;
		}
		yield return Yielders.WaitForSeconds(0.5f);
		m_tileBoard.UncheckUnderlays();
		using (List<TileUnderlay>.Enumerator endPositionEnumerator = m_conveyorBeltEndPosition.GetEnumerator())
		{
			while (endPositionEnumerator.MoveNext())
			{
				TileUnderlay current = endPositionEnumerator.Current;
				// Loop invariant: tile is the tile leaving current, and prevUnderlay is where it
				// goes. In a loop, the walk stops on returning to the marked end cell.
				TileUnderlay prevUnderlay = current.m_prevUnderlay;
				Tile tile = m_tileBoard.GetTileAt(current.m_row, current.m_column);
				if (tile != null)
				{
					m_tileBoard.RemoveTile(tile.m_row, tile.m_column);
				}
				while (prevUnderlay != null && !prevUnderlay.m_alreadyChecked)
				{
					Sprite prevSprite = null;
					Sprite nextSprite = null;
					if (current.m_kind == TileKind.ConveyorBeltPortal)
					{
						// The portal tests swap roles here. A portal after current means the
						// arriving tile came from it, and a portal before current means the
						// leaving tile enters it.
						if (current.m_nextUnderlay != null && current.m_nextUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							Tile tileAt = m_tileBoard.GetTileAt(current.m_row, current.m_column);
							if (tileAt != null)
							{
								DefaultTileView component3 = tileAt.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component3 != null)
								{
									prevSprite = component3.m_baseSpriteRenderer.sprite;
								}
								else if (tileAt.m_kind == TileKind.IceMaker)
								{
									prevSprite = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									prevSprite = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite, prevSprite);
						}
						else if (current.m_prevUnderlay != null && current.m_prevUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							if (tile != null)
							{
								DefaultTileView component4 = tile.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component4 != null)
								{
									nextSprite = component4.m_baseSpriteRenderer.sprite;
								}
								else if (tile.m_kind == TileKind.IceMaker)
								{
									nextSprite = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									nextSprite = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite, prevSprite);
						}
					}
					current.m_linkedGameObject.GetComponent<TileUnderlayView>().ActionReverse();
					current.m_alreadyChecked = true;
					// The previous cell's occupant is read before it is overwritten, and it
					// becomes the next carried tile.
					Tile tile2 = m_tileBoard.GetTileAt(prevUnderlay.m_row, prevUnderlay.m_column);
					if (tile != null)
					{
						TileView component = tile.m_linkedGameObject.GetComponent<TileView>();
						tile.m_row = prevUnderlay.m_row;
						tile.m_column = prevUnderlay.m_column;
						if (current.m_kind == TileKind.ConveyorBeltPortal && prevUnderlay.m_kind == TileKind.ConveyorBeltPortal && component != null)
						{
							component.HideSprite(ConveyorBeltPostDelay);
						}
						tile.m_linkedGameObject.transform.DOLocalMove(prevUnderlay.m_linkedGameObject.transform.localPosition, ConveyorBeltPostDelay).SetEase(Ease.Linear);
						component.column = tile.m_column;
						component.row = tile.m_row;
					}
					m_tileBoard.SetTileAt(tile, prevUnderlay.m_row, prevUnderlay.m_column);
					current = prevUnderlay;
					prevUnderlay = current.m_prevUnderlay;
					tile = tile2;
				}
				// A non-null prevUnderlay means a closed loop: the carried tile goes into the
				// emptied end cell unless a tile registered at that cell already occupies it.
				if (prevUnderlay != null)
				{
					Sprite prevSprite2 = null;
					Sprite nextSprite2 = null;
					if (current.m_kind == TileKind.ConveyorBeltPortal)
					{
						if (current.m_nextUnderlay != null && current.m_nextUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							Tile tileAt2 = m_tileBoard.GetTileAt(current.m_row, current.m_column);
							if (tileAt2 != null)
							{
								DefaultTileView component5 = tileAt2.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component5 != null)
								{
									prevSprite2 = component5.m_baseSpriteRenderer.sprite;
								}
								else if (tileAt2.m_kind == TileKind.IceMaker)
								{
									prevSprite2 = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									prevSprite2 = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite2, prevSprite2);
						}
						else if (current.m_prevUnderlay != null && current.m_prevUnderlay.m_kind == TileKind.ConveyorBeltPortal)
						{
							if (tile != null)
							{
								DefaultTileView component6 = tile.m_linkedGameObject.GetComponent<DefaultTileView>();
								if (component6 != null)
								{
									nextSprite2 = component6.m_baseSpriteRenderer.sprite;
								}
								else if (tile.m_kind == TileKind.IceMaker)
								{
									nextSprite2 = TileSpriteManager.Instance.GetBaseSprite(TileKind.IceMaker, TileColorInfo.none);
								}
								else
								{
									nextSprite2 = null;
								}
							}
							current.m_linkedGameObject.GetComponent<TileUnderlayView>().SetFakeSprite(nextSprite2, prevSprite2);
						}
					}
					Tile tileAt3 = m_tileBoard.GetTileAt(prevUnderlay.m_row, prevUnderlay.m_column);
					if (tileAt3 != null && tileAt3.m_row == prevUnderlay.m_row && tileAt3.m_column == prevUnderlay.m_column)
					{
						if (tile != null)
						{
							TileSpawnChecker.RemoveOnBoard(tile.m_kind, tile.m_colorInfo);
							tile.DestroyImmediately();
						}
					}
					else
					{
						if (tile != null)
						{
							tile.m_row = prevUnderlay.m_row;
							tile.m_column = prevUnderlay.m_column;
							tile.m_linkedGameObject.transform.DOLocalMove(prevUnderlay.m_linkedGameObject.transform.localPosition, ConveyorBeltPostDelay).SetEase(Ease.Linear);
							TileView component2 = tile.m_linkedGameObject.GetComponent<TileView>();
							component2.column = tile.m_column;
							component2.row = tile.m_row;
						}
						m_tileBoard.SetTileAt(tile, prevUnderlay.m_row, prevUnderlay.m_column);
					}
				}
				else
				{
					current.m_linkedGameObject.GetComponent<TileUnderlayView>().ActionReverse();
					if (tile != null)
					{
						int num = -1;
						int num2 = -1;
						// Exit sides are the opposite of the forward case: 2/8/9 go to row+1,
						// 3/10/11 to row−1, 1/5/7 to column+1, and 0/4/6 to column−1. Example: a
						// head at (4,2) with m_count 0 pushes its tile to (4,1).
						if (current.m_count == 2 || current.m_count == 8 || current.m_count == 9)
						{
							num = current.m_row + 1;
							num2 = current.m_column;
						}
						else if (current.m_count == 3 || current.m_count == 10 || current.m_count == 11)
						{
							num = current.m_row - 1;
							num2 = current.m_column;
						}
						else if (current.m_count == 1 || current.m_count == 5 || current.m_count == 7)
						{
							num = current.m_row;
							num2 = current.m_column + 1;
						}
						else if (current.m_count == 0 || current.m_count == 4 || current.m_count == 6)
						{
							num = current.m_row;
							num2 = current.m_column - 1;
						}
						if (!m_tileBoard.IsValidTileLocation(num, num2))
						{
							TileSpawnChecker.RemoveOnBoard(tile.m_kind, tile.m_colorInfo);
							tile.DestroyImmediately();
						}
						else
						{
							// Whatever sits at the exit cell is destroyed before the carried tile
							// is placed there.
							Tile tileAt4 = m_tileBoard.GetTileAt(num, num2);
							if (tileAt4 != null)
							{
								TileSpawnChecker.RemoveOnBoard(tileAt4.m_kind, tileAt4.m_colorInfo);
								tileAt4.DestroyImmediately();
							}
							tile.m_row = num;
							tile.m_column = num2;
							m_tileBoard.SetTileAt(tile);
							TileView component7 = tile.m_linkedGameObject.GetComponent<TileView>();
							component7.column = tile.m_column;
							component7.row = tile.m_row;
							Vector3 vector = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, num, num2);
							tile.m_linkedGameObject.transform.DOLocalMove(vector, ConveyorBeltPostDelay).SetEase(Ease.Linear);
						}
					}
				}
				// This runs for every chain after its walk, including chains where the open-end
				// branch has already called it.
				current.m_linkedGameObject.GetComponent<TileUnderlayView>().ActionReverse();
			}
		}
		// The forward process runs the same settle-and-match tail after this point, so both
		// directions end the same way.
		ActivateBeltPortalAnimator();
		yield return Yielders.WaitForSeconds(ConveyorBeltPostDelay);
		List<Tile> movedTiles = m_tileBoard.FillEmptyPlace();
		m_tileBoardView.FillTiles(movedTiles);
		List<Tile> spawnedTiles = m_tileBoard.SpawnNewTiles();
		m_tileBoardView.SpawnTiles(spawnedTiles);
		SpawnNewTileBelowSpawner(spawnedTiles);
		if (CurrentStage.HasPortal())
		{
			while (spawnedTiles.Count != 0 || movedTiles.Count != 0)
			{
				List<Tile> settedTile = spawnedTiles.FindAll((Tile t) => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);
				if (settedTile != null)
				{
					spawnedTiles.RemoveAll((Tile t) => settedTile.Contains(t));
				}
				List<Tile> moveCompleteTile = movedTiles.FindAll((Tile t) => t.m_linkedGameObject.GetComponent<Rigidbody2D>().isKinematic == true);
				if (moveCompleteTile != null)
				{
					movedTiles.RemoveAll((Tile t) => moveCompleteTile.Contains(t));
				}
				yield return null;
			}
		}
		else
		{
			yield return Yielders.WaitForSeconds(0f);
		}
		yield return StartCoroutine(ToyMatchProcess());
	}

	/// <summary>
	/// Finds the partner portal: the first other ConveyorBeltPortal underlay whose m_count divided
	/// by 10 equals portalIndex. Because of integer division, m_count values 20 to 29 all match
	/// index 2. Returns null when there is no match, and if several underlays match, scan order
	/// decides which is returned.
	/// </summary>
	public TileUnderlay FindLinkedPortal(TileUnderlay inPortal, int portalIndex)
	{
		// The same non-generic walk as in MakeConveyorBeltLink, with disposal in the finally
		// block.
		IEnumerator enumerator = m_tileBoard.m_tileUnderlays.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TileUnderlay tileUnderlay;
				if ((tileUnderlay = (TileUnderlay)enumerator.Current) != null)
				{
					if (tileUnderlay.m_kind != TileKind.ConveyorBeltPortal || tileUnderlay == inPortal || tileUnderlay.m_count / 10 != portalIndex)
					{
						continue;
					}
					return tileUnderlay;
				}
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
		return null;
	}
}
