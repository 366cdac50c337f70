/*
 * Keeps the scene objects of a tile board in step with a TileBoard model: Refresh lays out one
 * pooled GameObject per tile, and the other methods animate moved, spawned and shuffled tiles and
 * switch their overlays. Ordinary tiles come from a pool of children under a DefaultTiles
 * container, while each maker kind has its own container whose children are reused by index. Each
 * tile's m_linkedGameObject links it to its object, and Refresh, SpawnTiles or CreateItem must
 * have set it before FillTiles, Shuffle or the overlay methods reach it. Every cell position comes
 * from TileUtility.RowColumnToPosition with the stage size held by GameManager.Instance.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PelbeLor.Library;
using ProtoBufClientData;
using UnityEngine.Assertions;

public class TileBoardView : MonoBehaviour
{
    public GameObject m_tilePrefab;
    public GameObject m_cannonPrefab;
    public GameObject m_bubbleMakerPrefab;
    public GameObject m_iceMakerPrefab;
    /// <summary>
    /// The containers are created on the first Refresh and parented to this object; they persist
    /// across later Refresh calls so their children can be reused.
    /// </summary>
    private GameObject m_defaultTiles;
    private GameObject m_cannonTiles;
    private GameObject m_bubbleMakerTiles;
    private GameObject m_iceMakerTiles;
    private GameObject m_blockMakerTiles;

    public void Refresh(TileBoard tileBoard)
    {
        if (m_defaultTiles == null)
        {
            m_defaultTiles = new GameObject("DefaultTiles");
            m_defaultTiles.transform.SetParent(transform, false);
        }

        int cannonNumber = 0;
        if (m_cannonTiles == null)
        {
            m_cannonTiles = new GameObject("CannonTiles");
            m_cannonTiles.transform.SetParent(transform, false);
        }

        int bubbleMakerNumber = 0;
        if (m_bubbleMakerTiles == null)
        {
            m_bubbleMakerTiles = new GameObject("BubbleMakerTiles");
            m_bubbleMakerTiles.transform.SetParent(transform, false);
        }

        int iceMakerNumber = 0;
        if (m_iceMakerTiles == null)
        {
            m_iceMakerTiles = new GameObject("IceMakerTiles");
            m_iceMakerTiles.transform.SetParent(transform, false);
        }

        int blockMakerNumber = 0;
        if (m_blockMakerTiles == null)
        {
            m_blockMakerTiles = new GameObject("BlockMakerTiles");
            m_blockMakerTiles.transform.SetParent(transform, false);
        }

        // The pool holds at least one more row and column than the board: a 9x9 board keeps 100
        // default tiles, while at most 81 cells can draw from it, so the enumerator below never
        // runs past its children during the layout.
        var tileCount = (tileBoard.Columns + 1) * (tileBoard.Rows + 1);
        while (m_defaultTiles.transform.childCount < tileCount)
        {
            var tileObject = Instantiate(m_tilePrefab);
            tileObject.transform.SetParent(m_defaultTiles.transform);
        }

        // A single enumerator walks the pool in child order, so each non-maker tile takes the next
        // child, and whatever remains after the loop is the unused remainder that is hidden below.
        var iter = m_defaultTiles.transform.GetEnumerator();

        for (int row = 0; row < tileBoard.Rows; ++row)
        {
            for (int column = 0; column < tileBoard.Columns; ++column)
            {
                var tile = tileBoard.GetTileAt(row, column);
                if (tile == null)
                    continue;

                GameObject tileObject = null;

                // Maker tiles reuse the child whose index equals how many of that kind were placed
                // so far in this call, and instantiate only when the container has too few.
                if (tile.m_kind == TileKind.BalloonMaker)
                {
                    if (cannonNumber < m_cannonTiles.transform.childCount)
                    {
                        tileObject = m_cannonTiles.transform.GetChild(cannonNumber).gameObject;
                    }
                    else
                    {
                        tileObject = Instantiate(m_cannonPrefab);
                        tileObject.transform.SetParent(m_cannonTiles.transform);
                    }
                    ++cannonNumber;

                    // Cannons in the right half face the other way: with CurrentStageColumn 9,
                    // integer division gives 4, so columns 4 to 8 get a negative x scale and the
                    // rest return to the prefab's scale, which matters because pooled cannons keep
                    // their previous scale.
                    if (column >= GameManager.Instance.CurrentStageColumn / 2)
                    {
                        tileObject.transform.localScale = new Vector3(-1, 1, 1);
                    }
                    else
                    {
                        tileObject.transform.localScale = m_cannonPrefab.transform.localScale;
                    }
                }
                else if (tile.m_kind == TileKind.WrapMaker)
                {
                    if (bubbleMakerNumber < m_bubbleMakerTiles.transform.childCount)
                    {
                        tileObject = m_bubbleMakerTiles.transform.GetChild(bubbleMakerNumber).gameObject;
                    }
                    else
                    {
                        tileObject = Instantiate(m_bubbleMakerPrefab);
                        tileObject.transform.SetParent(m_bubbleMakerTiles.transform);
                    }
                    ++bubbleMakerNumber;
                }
                else if (tile.m_kind == TileKind.IceMaker)
                {
                    if (iceMakerNumber < m_iceMakerTiles.transform.childCount)
                    {
                        tileObject = m_iceMakerTiles.transform.GetChild(iceMakerNumber).gameObject;
                    }
                    else
                    {
                        tileObject = Instantiate(m_iceMakerPrefab);
                        tileObject.transform.SetParent(m_iceMakerTiles.transform);
                    }
                    ++iceMakerNumber;
                }
                else if (tile.m_kind == TileKind.BlockMaker)
                {
                    if (blockMakerNumber < m_blockMakerTiles.transform.childCount)
                    {
                        tileObject = m_blockMakerTiles.transform.GetChild(blockMakerNumber).gameObject;
                    }
                    else
                    {
                        // This kind loads its prefab from Resources for each new instance instead
                        // of using an inspector field.
                        tileObject = Instantiate(Resources.Load("Prefabs/BlockMaker")) as GameObject;
                        tileObject.transform.SetParent(m_blockMakerTiles.transform);
                    }
                    ++blockMakerNumber;
                }
                else
                {
                    iter.MoveNext();
                    tileObject = (iter.Current as Transform).gameObject;
                }

                // Activated here because a reused child may have been hidden by an earlier
                // Refresh.
                tileObject.SetActive(true);

                tile.m_linkedGameObject = tileObject;

                var tileView = tileObject.GetComponent<TileView>();
                // Reset runs before Initialize and SetSpriteFor on every reused object, the same
                // order SpawnTiles and CreateItem use.
                tileView.Reset();
                tileView.Initialize(tile.m_kind, tile.m_colorInfo, tile.m_row, tile.m_column);
                tileView.SetSpriteFor(tile);

                var position = TileUtility.RowColumnToPosition(
                    GameManager.Instance.CurrentStageRow,
                    GameManager.Instance.CurrentStageColumn,
                    GameManager.Instance.CurrentStageWidth,
                    GameManager.Instance.CurrentStageHeight, row, column);
                tileObject.transform.localPosition = position;
            }
        }

        // Leftover default tiles are hidden rather than destroyed so Pop can hand them out again;
        // maker objects beyond this board's count are hidden the same way.
        while (iter.MoveNext())
        {
            var objectElement = (Transform)iter.Current;
            objectElement.gameObject.SetActive(false);
        }

        HideFrom(m_cannonTiles.transform, cannonNumber);
        HideFrom(m_bubbleMakerTiles.transform, bubbleMakerNumber);
        HideFrom(m_iceMakerTiles.transform, iceMakerNumber);
        HideFrom(m_blockMakerTiles.transform, blockMakerNumber);
    }

    /// <summary>
    /// Deactivates every child from index start onward; a start at or past childCount does nothing.
    /// </summary>
    private void HideFrom(Transform container, int start)
    {
        for (int i = start; i < container.childCount; ++i)
            container.GetChild(i).gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves tiles whose model row and column have already changed; the TileView still holds the
    /// old cell, which is read as the source before it is overwritten.
    /// </summary>
    public void FillTiles(List<Tile> movedTiles)
    {
        var iter = movedTiles.GetEnumerator();
        while (iter.MoveNext())
        {
            var tile = iter.Current;
            var tileView = tile.m_linkedGameObject.GetComponent<TileView>();
            var srcRow = tileView.row;
            var srcColumn = tileView.column;
            var destRow = tile.m_row;
            var destColumn = tile.m_column;

            var destination = TileUtility.RowColumnToPosition(
                GameManager.Instance.CurrentStageRow,
                GameManager.Instance.CurrentStageColumn,
                GameManager.Instance.CurrentStageWidth,
                GameManager.Instance.CurrentStageHeight, destRow, destColumn);

            // Updated only after srcRow and srcColumn are captured, because the portal path below
            // needs both ends.
            tileView.row = destRow;
            tileView.column = destColumn;

            Animator animator = tile.m_linkedGameObject.GetComponent<Animator>();

            // With portals, tiles fall under physics instead of tweening: a Rigidbody2D is added
            // on first use or made non-kinematic again, and is given a downward velocity of 1000.
            if (GameManager.Instance.CurrentStage.HasPortal())
            {
                tileView.SetDestinationPosition();
                tileView.FindNextPortal(srcRow, srcColumn, destRow, destColumn, null);

                var rigidbody2D = tile.m_linkedGameObject.GetComponent<Rigidbody2D>();
                if (rigidbody2D == null)
                {
                    var rigidbody = tile.m_linkedGameObject.AddComponent<Rigidbody2D>();
                    rigidbody.velocity = Vector2.down * 1000.0f;
                }
                else
                {
                    rigidbody2D.isKinematic = false;
                    rigidbody2D.velocity = Vector2.down * 1000.0f;
                }
            }
            else
            {
                // DOKill stops any tween still running on this transform so two moves don't
                // compete; the 0.3-second OutBack ease overshoots slightly past the cell before
                // settling.
                tile.m_linkedGameObject.transform.DOKill();
                tile.m_linkedGameObject.transform.DOLocalMove(destination, 0.3f, false).SetEase(Ease.OutBack, 1.1f, 0f);
                animator.Play(AnimatorHash.tiyong);
            }

            // Both branches reset layer 1 of the animator to IdleColor and clear Pressed.
            animator.Play(AnimatorHash.IdleColor, 1);
            animator.SetBool(AnimatorHash.Pressed, false);
        }
    }

    /// <summary>
    /// Places new tiles above the board and drops them to their cells; without portals the start is
    /// one stage height higher, so row 2 on a 9-row stage starts at row -7.
    /// </summary>
    public void SpawnTiles(List<Tile> spawnedTiles)
    {
        var iter = spawnedTiles.GetEnumerator();

        // These two values stack consecutive portal spawns that enter through the same drop
        // column.
        int _prevColumn = -1;
        int _prevIndex = -1;
        while (iter.MoveNext())
        {
            var tile = iter.Current;
            // SetActive right after Pop matters: Pop hands out the first inactive pool child, so
            // leaving this one inactive would give the next tile in this loop the same object.
            var tileObject = Pop();
            tileObject.SetActive(true);

            tile.m_linkedGameObject = tileObject;

            int srcRow = tile.m_row - GameManager.Instance.CurrentStageRow;
            int srcColumn = tile.m_column;

            var destRow = tile.m_row;
            var destColumn = tile.m_column;

            var destination = TileUtility.RowColumnToPosition(
                GameManager.Instance.CurrentStageRow,
                GameManager.Instance.CurrentStageColumn,
                GameManager.Instance.CurrentStageWidth,
                GameManager.Instance.CurrentStageHeight,
                destRow, destColumn);

            var tileView = tileObject.GetComponent<TileView>();
            tileView.Reset();
            tileView.Initialize(tile.m_kind, tile.m_colorInfo, tile.m_row, tile.m_column);

            if (GameManager.Instance.CurrentStage.HasPortal())
            {
                // paths[0] is read as the entry point, so the returned drop line must hold at
                // least one element.
                var paths = GameManager.Instance.PortalManager.FindDropLine(tile.m_row, tile.m_column);

                // A new entry column restarts the stack at row -3, and following tiles in that
                // column take -4, -5 and so on, so three tiles entering at column 4 start at -3,
                // -4 and -5. The check compares only with the previous tile, so list order decides
                // the stacking.
                if (_prevColumn != paths[0].column)
                {
                    _prevColumn = paths[0].column;
                    _prevIndex = -3;
                }

                srcRow = _prevIndex;
                
                srcColumn = paths[0].column;

                _prevIndex -= 1;

                tileView.SetDestinationPosition();
                tileView.FindNextPortal(srcRow, srcColumn, tile.m_row, tile.m_column, paths);

                tileObject.transform.localPosition = TileUtility.RowColumnToPosition(
                    GameManager.Instance.CurrentStageRow,
                    GameManager.Instance.CurrentStageColumn,
                    GameManager.Instance.CurrentStageWidth,
                    GameManager.Instance.CurrentStageHeight,
                    srcRow,
                    srcColumn);

                var rigidbody2D = tileObject.GetComponent<Rigidbody2D>();
                if (rigidbody2D == null)
                {
                    var rigidbody = tileObject.AddComponent<Rigidbody2D>();
                    rigidbody.velocity = Vector2.down * 1000.0f;
                }
                else
                {
                    rigidbody2D.isKinematic = false;
                    rigidbody2D.velocity = Vector2.down * 1000.0f;
                }
            }
            else
            {
                tileObject.transform.localPosition = TileUtility.RowColumnToPosition(
                    GameManager.Instance.CurrentStageRow,
                    GameManager.Instance.CurrentStageColumn,
                    GameManager.Instance.CurrentStageWidth,
                    GameManager.Instance.CurrentStageHeight,
                    srcRow,
                    srcColumn);

                tileObject.transform.DOKill();
                tileObject.transform.DOLocalMove(destination, 0.3f, false).SetEase(Ease.OutBack, 1.1f, 0f);
                tileObject.GetComponent<Animator>().Play(AnimatorHash.tiyong);
            }

            // The sprite is set last, after either branch has positioned the object.
            tileView.SetSpriteFor(tile);
        }
    }

    /// <summary>
    /// Returns the first inactive child of the default pool, or a new instance parented there when
    /// every child is active; callers activate the result themselves.
    /// </summary>
    public GameObject Pop()
    {
        foreach (Transform tile in m_defaultTiles.transform)
        {
            if (!tile.gameObject.activeSelf)
            {
                return tile.gameObject;
            }
        }

        var newTileObject = Instantiate(m_tilePrefab);
        newTileObject.transform.SetParent(m_defaultTiles.transform);
        return newTileObject;
    }

    /// <summary>
    /// Coroutine that animates tiles to the cells the model has already given them; it then waits 2
    /// seconds, longer than the 1.5-second paths, so a caller yielding on it resumes after every
    /// move has ended.
    /// </summary>
    public IEnumerator Shuffle(TileBoard tileBoard)
    {
        var iter = tileBoard.m_tiles.GetEnumerator();
        while (iter.MoveNext())
        {
            var tile = (Tile)iter.Current;
            if (tile == null)
                continue;

            // Tiles that can't shuffle or are held by a fixing wrapper keep their objects
            // untouched.
            if (tile.CanShuffle() == false)
                continue;

            if(tileBoard.HasFixingWrapper(tile))
                continue;

            var fromPosition = tile.m_linkedGameObject.transform.localPosition;

            var toPosition = TileUtility.RowColumnToPosition(
                GameManager.Instance.CurrentStageRow,
                GameManager.Instance.CurrentStageColumn,
                GameManager.Instance.CurrentStageWidth,
                GameManager.Instance.CurrentStageHeight, tile.m_row, tile.m_column);

            // A tile already at its cell gets no tween but still has its TileView re-initialized
            // with the current row and column.
            if (!fromPosition.Equals(toPosition))
            {
                tile.m_linkedGameObject.transform.DOLocalPath(new[] { fromPosition, toPosition }, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InOutSine);
            }

            var tileView = tile.m_linkedGameObject.GetComponent<TileView>();
            tileView.Initialize(tile.m_kind, tile.m_colorInfo, tile.m_row, tile.m_column);
        }

        yield return Yielders.WaitForSeconds(2.0f);
    }

    /// <summary>
    /// Shows a new item tile at its cell at once, with no drop animation, using a pooled object
    /// whose overlay is cleared.
    /// </summary>
    public void CreateItem(Tile itemTile, TileColorInfo colorInfo = TileColorInfo.none)
    {
        var tileObject = Pop();
        tileObject.SetActive(true);

        var tileView = tileObject.GetComponent<TileView>();
        tileView.Reset();
        tileView.Initialize(itemTile.m_kind, itemTile.m_colorInfo, itemTile.m_row, itemTile.m_column);
        tileView.SetOverlay(null);
        tileObject.transform.localPosition = TileUtility.RowColumnToPosition(
            GameManager.Instance.CurrentStageRow,
            GameManager.Instance.CurrentStageColumn,
            GameManager.Instance.CurrentStageWidth,
            GameManager.Instance.CurrentStageHeight, itemTile.m_row, itemTile.m_column);

        itemTile.m_linkedGameObject = tileObject;
        tileView.SetSpriteFor(itemTile);
    }

    /// <summary>
    /// Turns off the overlay of every tile on the board, skipping empty cells.
    /// </summary>
    public void SetOverlayOff(TileBoard tileBoard)
    {
        var iter = tileBoard.m_tiles.GetEnumerator();
        while (iter.MoveNext())
        {
            var tile = (Tile)iter.Current;
            if (tile == null)
                continue;

            tile.SetOverlayOff();
        }
    }

    /// <summary>
    /// Like SetOverlayOff, and also sets the given animator bool on each tile, so every non-null
    /// tile must have a linked object with a TileView.
    /// </summary>
    public void SetOverlayOffAndSetAnimatorParam(TileBoard tileBoard, int animatorHash, bool value)
    {
        var iter = tileBoard.m_tiles.GetEnumerator();
        while (iter.MoveNext())
        {
            var tile = (Tile)iter.Current;
            if (tile == null)
                continue;

            tile.SetOverlayOff();

            var tileView = tile.m_linkedGameObject.GetComponent<TileView>();
            tileView.m_animator.SetBool(animatorHash, value);
        }
    }

    /// <summary>
    /// A tile keeps its overlay only when the first matched group containing it is big enough: 2
    /// for an item tile, GameManager.MinimumItemCount for any other. Tiles in no group lose it. If
    /// the minimum were 4, a plain tile in a group of 3 would lose its overlay while an item tile
    /// in that group would keep it.
    /// </summary>
    public void SetOverlayOffIfCantBeItem(TileBoard tileBoard)
    {
        var iter = tileBoard.m_tiles.GetEnumerator();
        while (iter.MoveNext())
        {
            var tile = (Tile)iter.Current;
            if (tile == null)
                continue;

            bool overlayOff = true;

            for(int i=0; i<tileBoard.MatchedList.Count; ++i)
            {
                if(tileBoard.MatchedList[i].Contains(tile))
                {
                    if (tile.IsItem())
                    {
                        if(tileBoard.MatchedList[i].Count < 2)
                            overlayOff = true;
                        else
                            overlayOff = false;
                    }
                    else
                    {
                        if (tileBoard.MatchedList[i].Count < GameManager.MinimumItemCount)
                            overlayOff = true;
                        else
                            overlayOff = false;
                    }
                    break;
                }
            }

            if(overlayOff)
                tile.SetOverlayOff();
        }
    }

    /// <summary>
    /// Picks one overlay for the whole list from matchingCount: none below MinimumItemCount, the
    /// horizontal special sprite inside the missile range, the bomb sprite inside the bomb range,
    /// and the color cube sprite for any other count. The missile range is tested first, so a count
    /// inside both ranges gets the missile overlay.
    /// </summary>
    public void SetItemOverlay(List<Tile> tileList, int matchingCount)
    {
        if (matchingCount < GameManager.MinimumItemCount)
            return;

        if (GameManager.MissileMinCount <= matchingCount && matchingCount <= GameManager.MissileMaxCount)
        {
            var iter = tileList.GetEnumerator();
            var sprite = TileSpriteManager.Instance.GetOverlaySprite(TileKind.special_horizontal, TileColorInfo.none);
            while (iter.MoveNext())
            {
                var tile = iter.Current;
                // Tiles held by a fixing wrapper or lacking a TileView are skipped.
                if(GameManager.Instance.HasFixingWrapper(tile))
                    continue;

                var tileView = tile.m_linkedGameObject.GetComponent<TileView>();
                if (tileView == null)
                    continue;
                tileView.SetOverlay(sprite);
            }
        }
        else if (GameManager.BombMinCount <= matchingCount && matchingCount <= GameManager.BombMaxCount)
        {
            var iter = tileList.GetEnumerator();
            var sprite = TileSpriteManager.Instance.GetOverlaySprite(TileKind.special_bomb, TileColorInfo.none);
            while (iter.MoveNext())
            {
                var tile = iter.Current;
                if(GameManager.Instance.HasFixingWrapper(tile))
                    continue;

                var tileView = tile.m_linkedGameObject.GetComponent<TileView>();
                if (tileView == null)
                    continue;
                tileView.SetOverlay(sprite);
            }
        }
        else
        {
            var iter = tileList.GetEnumerator();
            var sprite = TileSpriteManager.Instance.GetOverlaySprite(TileKind.special_colorcube, TileColorInfo.none);
            while (iter.MoveNext())
            {
                var tile = iter.Current;
                if(GameManager.Instance.HasFixingWrapper(tile))
                    continue;

                var tileView = tile.m_linkedGameObject.GetComponent<TileView>();
                if (tileView == null)
                    continue;
                tileView.SetOverlay(sprite);
            }
        }
    }

    /// <summary>
    /// Marks each tile's view as highlighted, skipping tiles held by a fixing wrapper.
    /// </summary>
    public void SetHighlightOverlay(List<Tile> tileList)
    {
        var iter = tileList.GetEnumerator();
        var sprite = TileSpriteManager.Instance.GetOverlaySprite(TileKind.etc_highlight, TileColorInfo.none);
        while (iter.MoveNext())
        {
            var tile = iter.Current;
            if(GameManager.Instance.HasFixingWrapper(tile))
                continue;

            var tileView = tile.m_linkedGameObject.GetComponent<TileView>();
            tileView.SetHighlight(true);
        }
    }
}
