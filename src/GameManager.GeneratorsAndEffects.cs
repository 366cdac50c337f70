/*
 * Drives the special-tile behaviour of the match-3 board and the visual effects that go with it:
 * conveyor-belt portal markers, bomb, missile, color-cube and cupid effects, generator tiles that
 * fire after three hits, and the switch, silo and hat generators. Match handlers such as
 * GeneratorTileMatchProcess and SwitchTileMatchProcess change tile counts and flags during
 * matching. The coroutines GeneratorTileProcess and SwitchTileProcess later read those counts to
 * spawn or convert tiles, and wait so their effects can finish. Much of the work shares
 * m_tileBoard, the pooled views from m_tileBoardView and m_tileWrapperBoardView, and
 * m_tileBoardPivotAnimator. The file also holds the state properties, Initialize and the per-game
 * ResetWork.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtoBufClientData;
using PelbeLor.Library;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class GameManager : TMonoSingleton<GameManager> 
{
    /// <summary>
    /// Builds one portal marker for each ConveyorBeltPortal underlay. It runs once: later calls
    /// return early as long as the container already has children.
    /// </summary>
    public void MakeConveyorBeltPortalGameObject()
    {
        // The container is created lazily. It is parented to the board pivot so the portals follow
        // the pivot animator's shake and bomb triggers.
        if(m_conveyorBeltPortals == null)
        {
            m_conveyorBeltPortals = new GameObject("ConveyorBeltPortals");
            // The pivot animator is looked up by tag only when it is not cached yet, so the
            // parenting below always has a target.
            if(m_tileBoardPivotAnimator == null)
                m_tileBoardPivotAnimator = GameObject.FindGameObjectWithTag("TileBoardPivot").GetComponent<Animator>();

            m_conveyorBeltPortals.transform.SetParent(m_tileBoardPivotAnimator.transform);
        }
        
        // Keeps the method idempotent. If this check were missing, a second call would stack
        // duplicate portals on every cell.
        if(m_conveyorBeltPortals.transform.childCount > 0)
            return;
        
        foreach(TileUnderlay underlay in m_tileBoard.m_tileUnderlays)
        {
            if(underlay == null)
                continue;
            
            if(underlay.m_kind != TileKind.ConveyorBeltPortal)
                continue;
            
            GameObject beltPortal = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ConveyorBeltPortal"));
            beltPortal.transform.SetParent(m_conveyorBeltPortals.transform, false);
            // Uses the fixed 81-unit cell size from CurrentStageWidth and CurrentStageHeight, the
            // same mapping used for tiles, so each portal lines up with its cell.
            beltPortal.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, underlay.m_row, underlay.m_column);
            
            // The last decimal digit of the count is the direction. A count of 23, for example,
            // gives 3.
            int direction = underlay.m_count % 10;
            // This portal has a portal before it in the chain. An underlay that has neither a
            // previous nor a next portal still gets a marker, but it keeps the prefab's default
            // rotation and sprite.
            if(underlay.m_prevUnderlay != null && underlay.m_prevUnderlay.m_kind == TileKind.ConveyorBeltPortal)
            {
                // Every angle here is the next branch's angle turned 180 degrees for the same
                // direction. For direction 2, this branch uses 0 and the other uses 180.
                if(direction == 0)
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                else if(direction == 1)
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                else if(direction == 2)
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                else if(direction == 3)
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
                
                // This branch uses the false sprite variant and the next one uses the true
                // variant, which visually separates the two ends of a linked pair.
                beltPortal.GetComponent<SpriteRenderer>().sprite = TileSpriteManager.Instance.GetConveyorBeltPortalSprite(false);
            }
            else if(underlay.m_nextUnderlay != null && underlay.m_nextUnderlay.m_kind == TileKind.ConveyorBeltPortal)
            {
                if(direction == 0) // UP
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
                else if(direction == 1) // DOWN
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
                else if(direction == 2) // RIGHT
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
                else if(direction == 3) // LEFT
                    beltPortal.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                
                beltPortal.GetComponent<SpriteRenderer>().sprite = TileSpriteManager.Instance.GetConveyorBeltPortalSprite(true);
            }
        }
    }

    /// <summary>
    /// Precondition: MakeConveyorBeltPortalGameObject must already have created
    /// m_conveyorBeltPortals, and every child portal must carry an Animator.
    /// </summary>
    private void ActivateBeltPortalAnimator()
    {
        SoundManager.Instance.PlayFX(SoundType.BlockBelt);
        foreach(Transform child in m_conveyorBeltPortals.transform)
        {
            child.GetComponent<Animator>().SetTrigger(AnimatorHash.Action);
        }
        
    }

    /// <summary>
    /// The bomb explosion is scaled by 2.25. PlaySpecialSuperBombEffect uses the same effect at
    /// 4.5, twice the size.
    /// </summary>
    protected virtual void PlaySpecialBombEffect(Tile tile)
    {
        Vector3 pos = tile.m_linkedGameObject.transform.position;
        
        GameObject go = EffectManager.Instance.ShowEffect(EffectType.BombExplosion);
        if(go != null)
        {
            go.transform.position = pos;
            go.transform.localScale = new Vector3(2.25f, 2.25f, 1f);
        }
        
        SoundManager.Instance.PlayFX(SoundType.SpecialBombUsed);

        // Triggers the board-wide Bomb animation on the pivot, which also moves the portal markers
        // parented under it.
        m_tileBoardPivotAnimator.SetTrigger(AnimatorHash.Bomb);
    }

    protected virtual void PlaySpecialHorizontalEffect(Tile tile)
    {
        // A tile that was itself destroyed by a horizontal special does not launch another
        // missile. That stops chains of horizontals from stacking missile visuals on one row.
        if(tile.destroyedBy == TileKind.special_horizontal)
            return;
        
        // The missile starts off-board at x = -700 on the tile's row and flies to x = 900 over 1
        // second. The negative x-scale mirrors the sprite so it faces its direction of travel.
        Vector3 pos = new Vector3(-700f, tile.m_linkedGameObject.transform.position.y, 0f);
        
        GameObject go = EffectManager.Instance.ShowEffect(EffectType.Missile, pos);
        if(go != null)
        {
            go.transform.localScale = new Vector3(-1f, 1f, 1f);

            Vector3 movePos = new Vector3(900f, tile.m_linkedGameObject.transform.position.y, 0f);
            go.transform.DOMove(movePos, 1f);
        }
        m_tileBoardPivotAnimator.SetTrigger(AnimatorHash.Missile);
    }

    protected virtual void PlaySpecialVerticalEffect(Tile tile)
    {
        // Same guard as the horizontal case, keyed on special_vertical.
        if(tile.destroyedBy == TileKind.special_vertical)
            return;
        
        // The missile starts at y = -600 in the tile's column and is rotated -90 degrees. It rises
        // to y = 1200 over 1.125 seconds, covering a longer path than the horizontal missile.
        Vector3 pos = new Vector3(tile.m_linkedGameObject.transform.position.x, -600f, 0f);

        GameObject go = EffectManager.Instance.ShowEffect(EffectType.Missile, pos);
        if(go != null)
        {
            go.transform.localScale = Vector3.one;
            go.transform.Rotate(0f, 0f, -90f);

            Vector3 movePos = new Vector3(tile.m_linkedGameObject.transform.position.x, 1200f, 0f);
            go.transform.DOMove(movePos, 1.125f);
        }
        m_tileBoardPivotAnimator.SetTrigger(AnimatorHash.Missile);
    }

    /// <summary>
    /// Sends a trail particle from the selected tile to every matched tile except the selected tile
    /// itself.
    /// </summary>
    protected virtual void PlayColorCubeEffect(Tile selectedTile, List<Tile> matchedTiles)
    {
        List<Tile>.Enumerator enumerator = matchedTiles.GetEnumerator();
        SoundManager.Instance.PlayFX(SoundType.SpecialStarUsed);
        while(enumerator.MoveNext())
        {
            Tile targetTile = enumerator.Current;
            if(selectedTile == targetTile)
                continue;
            
            GameObject trailParticle = EffectManager.Instance.ShowEffect(EffectType.TrailParticle, selectedTile.m_linkedGameObject.transform);
            if(trailParticle != null)
            {
                // Each trail has a random 0–0.3 s delay and a 0.3 s flight, so every trail lands
                // within 0.6 s. On arrival the particle receives a "Disable" message instead of
                // being destroyed.
                trailParticle.transform.DOMove(targetTile.m_linkedGameObject.transform.position, 0.3f).SetEase(Ease.OutQuart).SetDelay(UnityEngine.Random.Range(0f, 0.3f)).OnComplete
                (
                    () =>
                    {
                        trailParticle.SendMessage("Disable");
                    }
                );
            }
        }
    }

    /// <summary>
    /// Unlike the color cube, this does not skip the selected tile. The particle is also shown
    /// without a parent transform, so it starts from wherever ShowEffect places it.
    /// </summary>
    protected virtual void PlayCupidEffect(Tile selectedTile, List<Tile> matchedTiles)
    {
        List<Tile>.Enumerator enumerator = matchedTiles.GetEnumerator();
        SoundManager.Instance.PlayFX(SoundType.BoosterBowUsed);
        while(enumerator.MoveNext())
        {
            Tile targetTile = enumerator.Current;
            
            GameObject trailParticle = EffectManager.Instance.ShowEffect(EffectType.CupidTrailParticle);
            if(trailParticle != null)
            {
               trailParticle.transform.DOMove(targetTile.m_linkedGameObject.transform.position, 0.3f).SetEase(Ease.OutQuart).SetDelay(UnityEngine.Random.Range(0f, 0.3f)).OnComplete
                (
                    () =>
                    {
                        trailParticle.SendMessage("Disable");
                    }
                ); 
            }
        }
    }

    /// <summary>
    /// The same explosion as the normal bomb at double scale, with its own sound and the SuperBomb
    /// pivot trigger.
    /// </summary>
    protected virtual void PlaySpecialSuperBombEffect(Tile tile)
    {
        Vector3 pos = tile.m_linkedGameObject.transform.position;
        
        GameObject go = EffectManager.Instance.ShowEffect(EffectType.BombExplosion);
        if(go != null)
        {
            go.transform.position = pos;
            go.transform.localScale = new Vector3(4.5f, 4.5f, 1f);
        }
        
        SoundManager.Instance.PlayFX(SoundType.ComboBombBomb);
        m_tileBoardPivotAnimator.SetTrigger(AnimatorHash.SuperBomb);
    }

    /// <summary>
    /// Uses the same path and timing as PlaySpecialHorizontalEffect but with the BombMissile
    /// effect, and it has no destroyedBy guard, so it always plays.
    /// </summary>
    protected virtual void PlaySpecialBombMissileHorizontalEffect(Tile tile)
    {
        Vector3 pos = new Vector3(-700f, tile.m_linkedGameObject.transform.position.y, 0f);
        
        GameObject go = EffectManager.Instance.ShowEffect(EffectType.BombMissile, pos);
        if(go != null)
        {
            go.transform.localScale = new Vector3(-1f, 1f, 1f);

            Vector3 movePos = new Vector3(900f, tile.m_linkedGameObject.transform.position.y, 0f);
            go.transform.DOMove(movePos, 1f);
        }

        SoundManager.Instance.PlayFX(SoundType.ComboMissileBomb);

        m_tileBoardPivotAnimator.SetTrigger(AnimatorHash.BombMissile);
    }

    /// <summary>
    /// The vertical BombMissile counterpart: from y = -600 to y = 1200 over 1.125 s, with no
    /// destroyedBy guard.
    /// </summary>
    protected virtual void PlaySpecialBombMissileVerticalEffect(Tile tile)
    {
        Vector3 pos = new Vector3(tile.m_linkedGameObject.transform.position.x, -600f, 0f);

        GameObject go = EffectManager.Instance.ShowEffect(EffectType.BombMissile, pos);
        if(go != null)
        {
            go.transform.localScale = Vector3.one;
            go.transform.Rotate(0f, 0f, -90f);

            Vector3 movePos = new Vector3(tile.m_linkedGameObject.transform.position.x, 1200f, 0f);
            go.transform.DOMove(movePos, 1.125f);
        }

        SoundManager.Instance.PlayFX(SoundType.ComboMissileBomb);

        m_tileBoardPivotAnimator.SetTrigger(AnimatorHash.BombMissile);
    }
    
    /// <summary>
    /// Handles a generator tile being hit in a match. It returns false only for an ObjectMaker that
    /// the clear condition no longer needs, and true in every other case.
    /// </summary>
    protected bool GeneratorTileMatchProcess(Tile tile)
    {
        if(tile.m_kind == TileKind.ObjectMaker)
        {
            // 토스터의 경우 해당 오브젝트를 실시간으로 만들어야 하는지 체크
            if(m_clearConditionChecker.NeedThisTile(tile) == false)
                return false;
            
            // add manual transform by goal
            UIGame uiGame = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
            // When no game UI is open, the toast flies toward the world origin.
            Vector3 targetPosition = uiGame == null ? Vector3.zero : uiGame.GetGoalImagePosition(tile);
            
            EffectManager.Instance.ShowEffect(EffectType.ToasterOverlayAnimation, tile.m_linkedGameObject.transform);

            SoundManager.Instance.PlayFX(SoundType.BlockPiggyBankCoin);

            GameObject flyToast = EffectManager.Instance.ShowEffect(EffectType.FlyingToast, tile.m_linkedGameObject.transform);
            // The goal count goes up immediately, while the UI goal display only refreshes when
            // the toast arrives in the OnComplete callback below.
            m_clearConditionChecker.AddGeneratedCount(tile, 1);
            
            Vector3 waypoint = TileUtility.GetRandomWaypoint(tile.m_linkedGameObject.transform.position, targetPosition);
            if (flyToast != null)
            {
                // Kills any tween still targeting this transform, so an effect object reused from
                // the pool does not run an old path alongside the new one.
                DOTween.Kill(flyToast.transform);
                flyToast.transform.DOPath(new[] {
                        waypoint,
                        targetPosition
                    }, 0.7f, PathType.CatmullRom, PathMode.Full3D)
                    .SetEase(Ease.InOutQuart)
                    .OnComplete (() => {
                        flyToast.SendMessage("Disable");
                        if(uiGame != null)
                            uiGame.UpdateGameGoal(TileKind.none, TileColorInfo.none);
                        EffectManager.Instance.ShowEffect(EffectType.GoalEffect, targetPosition);
                    });
            }
        }
        else if(tile.m_kind == TileKind.ItemMaker)
        {
            // Item makers do nothing on a match. They are driven by the switch or hat process
            // instead.
            ; // nothing
        }
        else
        {
            // Every other generator, such as balloon, wrap or ice makers, counts hits.
            // GeneratorTileProcess reacts once a count reaches 3; for example, three matches take
            // it from 0 to 1, 2, 3.
            EffectManager.Instance.ShowEffect(EffectType.NormalExplosion, tile.m_linkedGameObject.transform);

            tile.m_count += 1;
            tile.m_linkedGameObject.GetComponent<TileView>().SetCount(tile.m_count);
        }

        return true;
    }

    /// <summary>
    /// Coroutine that fires every generator whose hit count has reached 3, then waits long enough
    /// for the longest effect it started.
    /// </summary>
    private IEnumerator GeneratorTileProcess()
    {
        List<Tile> generatorTiles = m_tileBoard.GetGeneratorTiles();
        if(generatorTiles == null || generatorTiles.Count == 0)
            yield break;
        
        List<Tile> selectedTiles = new List<Tile>();

        // Only the first generator that fires pauses for 0.3 s, giving falling tiles time to
        // settle. Generators that fire after it in the same pass do not pause again.
        bool waitForTileFill = true;
        // Holds the longest effect duration among the generators that fired, and is waited on once
        // at the end. If a balloon maker and a wrap maker both fire, the total wait is 0.3 + 2 =
        // 2.3 s.
        float maximumWaitTimeForEffect = 0f;
        List<Tile>.Enumerator generatorTIleEnumerator = generatorTiles.GetEnumerator();
        while(generatorTIleEnumerator.MoveNext())
        {
            Tile generatorTile = generatorTIleEnumerator.Current;
            TileView generatorTileView = generatorTile.m_linkedGameObject.GetComponent<TileView>();
            
            if(generatorTile.m_kind == TileKind.IceMaker)
            {
                // nothing to do
            }
            else if(generatorTile.m_kind == TileKind.BalloonMaker)
            {
                // 3회성
                if(generatorTile.m_count >= 3)
                {
                    if(waitForTileFill)
                    {
                        waitForTileFill = false;
                        yield return Yielders.WaitForSeconds(0.3f);
                    }
                    
                    // Resets the counter so the generator needs three more hits before firing
                    // again.
                    generatorTile.m_count = 0;
                    generatorTileView.SetCount(generatorTile.m_count);

                    List<Tile> transformableTiles = m_tileBoard.GetTransformableTiles();
                    
                    // Converts up to three distinct random tiles. Each pick is removed from the
                    // candidate list, and the loop stops early when fewer than three candidates
                    // exist.
                    for(int i = 0; i < 3; i++)
                    {                        
                        if(transformableTiles.Count == 0)
                            break;

                        Tile bubbledTile = transformableTiles[UnityEngine.Random.Range(0, transformableTiles.Count)];
                        transformableTiles.Remove(bubbledTile);
                        selectedTiles.Add(bubbledTile);

                        // 해당 타일을 불투명색 버블로 변경
                        bubbledTile.m_kind = TileKind.NormalLightObject;
                        // Overwrites the kind and clears the color in the model now. The sprite
                        // swap is delayed 1 s to match the bubble's 1 s flight.
                        bubbledTile.m_colorInfo = TileColorInfo.none;
                        bubbledTile.m_linkedGameObject.GetComponent<TileView>().SetSpriteAfter(1f, bubbledTile);

                        // 이펙트 표시
                        GameObject go = EffectManager.Instance.ShowEffect(EffectType.FlyingBubble, generatorTile.m_linkedGameObject.transform);
                        if(go != null)
                        {
                            // The waypoint row is drawn with integer Random.Range, whose upper
                            // bound is excluded, and then moved up one row. For generator row 2,
                            // target row 6 and columns 3 and 7, the row is 1–4 and the column is
                            // (3+7)/2 = 5.
                            Vector3 waypoint = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, UnityEngine.Random.Range(generatorTile.m_row, bubbledTile.m_row) - 1, (generatorTile.m_column + bubbledTile.m_column) / 2);
                            go.transform.DOPath(new[] { waypoint, bubbledTile.m_linkedGameObject.transform.position }, 1f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.OutQuad);
                        }
                    }

                    // Balloon effects take 1 s.
                    if(maximumWaitTimeForEffect < 1f)
                        maximumWaitTimeForEffect = 1f;
                }
            }
            else if(generatorTile.m_kind == TileKind.WrapMaker)
            {
                // 3회성
                if(generatorTile.m_count >= 3)
                {
                    if(waitForTileFill)
                    {
                        waitForTileFill = false;
                        yield return Yielders.WaitForSeconds(0.3f);
                    }

                    generatorTile.m_count = 0;
                    generatorTile.m_linkedGameObject.GetComponent<TileView>().SetCount(generatorTile.m_count);

                    SoundManager.Instance.PlayFX(SoundType.BlockBubbleFire);
                    // Candidates are tiles without a wrapper. As with balloons, at most three
                    // distinct tiles get one.
                    List<Tile> bubblableTiles = m_tileBoard.GetWrapperlessTiles();
                    
                    for(int i = 0; i < 3; i++)
                    {
                        if(bubblableTiles.Count == 0)
                            break;
                        
                        Tile bubbledTile = bubblableTiles[UnityEngine.Random.Range(0, bubblableTiles.Count)];
                        bubblableTiles.Remove(bubbledTile);
                        
                        // 해당 타일에 불투명색 버블 추가
                        TileWrapper wrapper = m_tileBoard.AddWrapperAt(TileKind.UpperlayerWrap, bubbledTile.m_row, bubbledTile.m_column, 0);
                        // The wrapper view comes from the wrapper pool and is positioned on the
                        // target cell.
                        wrapper.m_linkedGameObject = m_tileWrapperBoardView.Pop();
                        wrapper.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, bubbledTile.m_row, bubbledTile.m_column);
                        
                        TileWrapperView tileWrapperView = wrapper.m_linkedGameObject.GetComponent<TileWrapperView>();
                        tileWrapperView.SetSprite(wrapper);
                        // The 2 f passed here matches the 2-second wait recorded below for wrap
                        // makers.
                        tileWrapperView.HideSprite(2f);

                        // 이펙트 표시
                        GameObject go = EffectManager.Instance.ShowEffect(EffectType.FlyingBubble, generatorTile.m_linkedGameObject.transform);
                        if(go != null)
                        {
                            // Unlike the balloon path, the waypoint row is not shifted up by one.
                            Vector3 waypoint = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, UnityEngine.Random.Range(generatorTile.m_row, bubbledTile.m_row), (generatorTile.m_column + bubbledTile.m_column) / 2);
                            go.transform.DOPath(new[] { waypoint, bubbledTile.m_linkedGameObject.transform.position}, 1f, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutCubic);
                        }
                    }
                    
                    if(maximumWaitTimeForEffect < 2f)
                        maximumWaitTimeForEffect = 2f;
                }
            }
            else if(generatorTile.m_kind == TileKind.ItemMaker)
            {
                ;
            }
            else if(generatorTile.m_kind == TileKind.ObjectMaker)
            {
                ;
            }
        }
        
        // Skipped when no generator fired, so the coroutine can end without waiting.
        if(maximumWaitTimeForEffect > 0f)
            yield return Yielders.WaitForSeconds(maximumWaitTimeForEffect);
    }

    /// <summary>
    /// A lever toggles its count between 0 and 1, and m_switchOn mirrors it. A Switch only turns on
    /// here; it is turned off again only by SwitchAllOff.
    /// </summary>
    protected void SwitchTileMatchProcess(Tile tile)
    {
        if(tile.m_kind == TileKind.Lever)
        {
            if(tile.m_count == 0)
            {
                tile.m_count = 1;
                m_switchOn = true;
            }
            else
            {
                tile.m_count = 0;
                m_switchOn = false;
            }
            
            // The sprite refresh is skipped when the tile has no view attached.
            if(tile.m_linkedGameObject != null)
                tile.m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(tile);
        }
        else if(tile.m_kind == TileKind.Switch)
        {
            if(tile.m_count == 0)
            {
                tile.m_count = 1;
                
                if(tile.m_linkedGameObject != null)
                    tile.m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(tile);
            }
        }
        else
        {
            // 대상 타일이 레버나 On Off 스위치가 아닌 경우, nothing to do
        }
    }

    /// <summary>
    /// Returns true when no Switch in the list is still off. That includes an empty list, or one
    /// holding only nulls or non-Switch entries.
    /// </summary>
    protected bool IsSwitchAllOn()
    {
        List<Tile>.Enumerator enumerator = m_tileBoard.m_onOffSwitchList.GetEnumerator();
        while(enumerator.MoveNext())
        {
            Tile onOffSwitchTile = enumerator.Current;
            if(onOffSwitchTile == null) 
                continue;
            
            if(onOffSwitchTile.m_kind != TileKind.Switch) 
                continue;
            
            if(onOffSwitchTile.m_count == 0) // 발견 즉시 false 리턴
                return false;
        }
        
        return true;
    }

    /// <summary>
    /// Resets every Switch to 0 so the next round of activations starts from all off.
    /// </summary>
    protected void SwitchAllOff()
    {
        List<Tile>.Enumerator enumerator = m_tileBoard.m_onOffSwitchList.GetEnumerator();
        while(enumerator.MoveNext())
        {
            Tile onOffSwitchTile = enumerator.Current;
            if(onOffSwitchTile == null)
                continue;
            
            if(onOffSwitchTile.m_kind != TileKind.Switch)
                continue;
            
            // 다 불켜져 있으므로 다시 모두 다 끈다.
            onOffSwitchTile.m_count = 0;
            if(onOffSwitchTile.m_linkedGameObject != null)
                onOffSwitchTile.m_linkedGameObject.GetComponent<TileView>().SetSpriteFor(onOffSwitchTile);
        }
    }

    /// <summary>
    /// Runs after switch updates. When every switch is on, it turns them all off first and then
    /// runs the silo generation followed by the hat generation, each waiting for the previous one
    /// to finish.
    /// </summary>
    private IEnumerator SwitchTileProcess()
    {
        // With no silos and no hat-like generators, there is nothing to trigger, so the switch
        // state is left untouched.
        if(m_tileBoard.m_siloList.Count == 0 && m_tileBoard.m_generatorLikeMagicHatList.Count == 0)
            yield break;

        if(IsSwitchAllOn())
        {
            SwitchAllOff();
            if(m_tileBoard.m_siloList.Count > 0)
            {
                yield return StartCoroutine(SiloGenerateProcess());
            }
            if(m_tileBoard.m_generatorLikeMagicHatList.Count > 0)
            {
                yield return StartCoroutine(GeneratorLikeMagicHatGenerateProcess());
            }
        }
    }

    /// <summary>
    /// Plays smoke on every UnderlayerItemMaker silo, waits 1 s, then fills each silo cell with a
    /// random magic-hat tile.
    /// </summary>
    private IEnumerator SiloGenerateProcess()
    {
        List<TileUnderlay>.Enumerator siloEnumerator = m_tileBoard.m_siloList.GetEnumerator();
        while(siloEnumerator.MoveNext())
        {
            TileUnderlay silo = siloEnumerator.Current;
            if(silo == null)
                continue;
            
            if(silo.m_kind != TileKind.UnderlayerItemMaker)
                continue;
            
            EffectManager.Instance.ShowEffect(EffectType.SiloSmoke, silo.m_linkedGameObject.transform);
        }

        yield return Yielders.WaitForSeconds(1f);
        
        // The second pass walks every entry of m_siloList again, without the null or kind filter
        // used for the smoke.
        siloEnumerator = m_tileBoard.m_siloList.GetEnumerator();
        while(siloEnumerator.MoveNext())
        {
            TileUnderlay silo = siloEnumerator.Current;
            Tile tile = m_tileBoard.GetTileAt(silo.m_row, silo.m_column);
            if(tile != null)
            {
                // An existing tile is converted in place: only its kind and color change, and its
                // count stays as it was.
                TileInfo tileInfo = CurrentStage.GetRandomTileInfoCreatedByMagicHat();
                tile.m_kind = (TileKind)tileInfo.kind;
                tile.m_colorInfo = (TileColorInfo)tileInfo.color;

                // 모습 변경, 업데이트
                TileView tileView = tile.m_linkedGameObject.GetComponent<TileView>();
                tileView.SetSpriteFor(tile);
                tileView.m_animator.Play(AnimatorHash.OutFromPortal);
            }
            else
            {
                TileInfo tileInfo = CurrentStage.GetRandomTileInfoCreatedByMagicHat();
                // An empty cell gets a new tile using the random info's count, with a view taken
                // from the tile pool, reset, initialized and placed on the silo cell.
                Tile newTile = m_tileBoard.CreateTile((TileKind)tileInfo.kind, (TileColorInfo)tileInfo.color, tileInfo.count, silo.m_row, silo.m_column);
                newTile.m_linkedGameObject = m_tileBoardView.Pop();
                newTile.m_linkedGameObject.SetActive(true);
                TileView tileView = newTile.m_linkedGameObject.GetComponent<TileView>();
                tileView.Reset();
                tileView.Initialize(newTile.m_kind, newTile.m_colorInfo, newTile.m_row, newTile.m_column);
                newTile.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, newTile.m_row, newTile.m_column);

                tileView.SetSpriteFor(newTile);
                tileView.m_animator.Play(AnimatorHash.OutFromPortal);
            }
        }
    }

    /// <summary>
    /// Plays smoke on each ItemMaker hat, waits 1 s, then spawns a random tile in the neighbouring
    /// cell chosen by each hat's count.
    /// </summary>
    private IEnumerator GeneratorLikeMagicHatGenerateProcess()
    {
        List<Tile>.Enumerator generatoryongEnumerator = m_tileBoard.m_generatorLikeMagicHatList.GetEnumerator();
        while(generatoryongEnumerator.MoveNext())
        {
            Tile generatorLikeMagicHat = generatoryongEnumerator.Current;
            if(generatorLikeMagicHat == null || generatorLikeMagicHat.m_kind != TileKind.ItemMaker)
                continue;
            
            EffectManager.Instance.ShowEffect(EffectType.SiloSmoke, generatorLikeMagicHat.m_linkedGameObject.transform);
        }
        yield return Yielders.WaitForSeconds(1f);

        generatoryongEnumerator = m_tileBoard.m_generatorLikeMagicHatList.GetEnumerator();
        while(generatoryongEnumerator.MoveNext())
        {
            Tile generatorLikeMagicHat = generatoryongEnumerator.Current;
            if(generatorLikeMagicHat == null || generatorLikeMagicHat.m_kind != TileKind.ItemMaker)
                continue;
            
            Tile tileToBeReplaced = null;
            int row = -1;
            int column = -1;

            // Count 2 targets row - 1, count 3 targets row + 1, count 1 targets column - 1 and
            // count 0 targets column + 1. Any other count leaves row and column at -1 before the
            // validity check.
            if(generatorLikeMagicHat.m_count == 2) // 상
            {
                row = generatorLikeMagicHat.m_row - 1;
                column = generatorLikeMagicHat.m_column;
            }
            else if(generatorLikeMagicHat.m_count == 3) // 하
            {
                row = generatorLikeMagicHat.m_row + 1;
                column = generatorLikeMagicHat.m_column;
            }
            else if(generatorLikeMagicHat.m_count == 1) // 좌
            {
                row = generatorLikeMagicHat.m_row;
                column = generatorLikeMagicHat.m_column - 1;
            }
            else if(generatorLikeMagicHat.m_count == 0) // 우
            {
                row = generatorLikeMagicHat.m_row;
                column = generatorLikeMagicHat.m_column + 1;
            }
            
            // min max , index 계산
            if(m_tileBoard.IsValidTileLocation(row, column) == false)
                continue;
            
            tileToBeReplaced = m_tileBoard.GetTileAt(row, column);
            if(tileToBeReplaced != null)
            {
                // 기존 타일을 제거
            
                // 기존 타일의 spawn 여부를 체크하는 리스트에서 삭제
                TileSpawnChecker.RemoveOnBoard(tileToBeReplaced.m_kind, tileToBeReplaced.m_colorInfo);
                // The old tile is removed from the spawn checker before it is destroyed, so that
                // tile's kind and color stop counting as present on the board.
                tileToBeReplaced.DestroyImmediately();
                
                // 새로운 타일을 생성하여 원래 타일과 스왑
                TileInfo tileInfo = CurrentStage.GetRandomTileInfoCreatedByMagicHat();
                Tile newTile = m_tileBoard.CreateTile((TileKind)tileInfo.kind, (TileColorInfo)tileInfo.color, tileInfo.count, row, column);
                newTile.m_linkedGameObject = m_tileBoardView.Pop();
                newTile.m_linkedGameObject.SetActive(true);
                TileView tileView = newTile.m_linkedGameObject.GetComponent<TileView>();
                tileView.Reset();
                tileView.Initialize(newTile.m_kind, newTile.m_colorInfo, newTile.m_row, newTile.m_column);
                // The new view starts at the hat's own cell, and the DOLocalMove below slides it
                // into the target cell over 0.5 s, so the tile looks as if it came out of the hat.
                newTile.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, generatorLikeMagicHat.m_row, generatorLikeMagicHat.m_column);

                tileView.SetSpriteFor(newTile);
                tileView.m_animator.Play(AnimatorHash.OutFromPortal);

                //spawn 애니메이션을 이동으로 표현
                Vector3 newPos = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, newTile.m_row, newTile.m_column);
                newTile.m_linkedGameObject.transform.DOLocalMove(newPos, 0.5f);
            }
            else
            {
                // 새로운 타일을 생성
                TileInfo tileInfo = CurrentStage.GetRandomTileInfoCreatedByMagicHat();
                Tile newTile = m_tileBoard.CreateTile((TileKind)tileInfo.kind, (TileColorInfo)tileInfo.color, tileInfo.count, row, column);
                newTile.m_linkedGameObject = m_tileBoardView.Pop();
                newTile.m_linkedGameObject.SetActive(true);
                TileView tileView = newTile.m_linkedGameObject.GetComponent<TileView>();
                tileView.Reset();
                tileView.Initialize(newTile.m_kind, newTile.m_colorInfo, newTile.m_row, newTile.m_column);
                // Same spawn-and-slide as the replacement branch, but there is no old tile to
                // remove.
                newTile.m_linkedGameObject.transform.localPosition = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, generatorLikeMagicHat.m_row, generatorLikeMagicHat.m_column);

                tileView.SetSpriteFor(newTile);
                tileView.m_animator.Play(AnimatorHash.OutFromPortal);

                //spawn 애니메이션을 이동으로 표현
                Vector3 newPos = TileUtility.RowColumnToPosition(CurrentStageRow, CurrentStageColumn, CurrentStageWidth, CurrentStageHeight, newTile.m_row, newTile.m_column);
                newTile.m_linkedGameObject.transform.DOLocalMove(newPos, 0.5f);
            }
        }
    }

    #region Property
    public GameState GameState
    {
        get { return m_gameState; }
    }

    public StageSpec CurrentStage
    {
        get { return m_currentStageSpec; }
    }

    public int CurrentStageRow
    {
        get { return m_currentStageSpec.Row; }
    }

    public int CurrentStageColumn
    {
        get { return m_currentStageSpec.Column; }
    }
    
    public int CurrentStageWidth
    {
        // Returns the constant 81 for every stage, no matter what the stage spec holds. It is used
        // as the cell size in every RowColumnToPosition call.
        get { return 75 + 6; }
    }

    public int CurrentStageHeight
    {
        get { return 75 + 6; }
    }

    /// <summary>
    /// Delegates to the clear-condition checker, which keeps the move count.
    /// </summary>
    public int RemainMoves
    {
        get { return m_clearConditionChecker.RemainMoves; }
    }

    public bool Inputable
    {
        get { return m_inputable; }
    }

    /// <summary>
    /// The setter writes three fields: the raw value, the value XORed with 444444, and the value
    /// the getter returns. Assign through this setter so the three stay consistent.
    /// </summary>
    public int CurrentScore
    {
        get { return m_currentScore; }
        protected set
        {
            m_realCurrentScore = value;
            
            m_originalCurrentScore = value ^ 444444;
            m_currentScore = value;
        }
    }

    public int CurrentStarRate
    {
        get { return m_currentStarRate; }
    }

    public List<GameObject> PortalList
    {
        get { return m_portalList; }
    }

    public TileSpawnChecker TileSpawnChecker
    {
        get { return m_tileSpawnChecker; }
    }
    #endregion

    /// <summary>
    /// The only shown way to turn input back on after ResetWork clears it.
    /// </summary>
    public void SetInputAvailable()
    {
        m_inputable = true;
    }

    /// <summary>
    /// Loads the game constants and resets the board-initialize retry probability. The current
    /// probability starts at 0, and no reset is pending.
    /// </summary>
    public override void Initialize()
    {
        m_gameConstData = LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData;

        m_tileBoardInitializeRetryProbabMax = m_gameConstData.TileBoardInitializeRetryProbMax;
        m_tileBoardInitializeRetryProbCurrent = 0;
        m_needTileBoardInitializeRetryProbReset = false;
    }

    /// <summary>
    /// Returns per-game state to its starting values. Input stays disabled until SetInputAvailable
    /// runs, and the state is set to Ready.
    /// </summary>
    protected void ResetWork()
    {
        m_inputable = false;
        // Goes through the CurrentScore setter so all three score fields are reset together.
        CurrentScore = 0;
        m_currentStarRate = 0;
        m_addMoveCount = 0;
        m_switchOn = false;

        m_gameState = GameState.Ready;
        // Records the time the game started for later elapsed-time use.
        m_gameStartTime = Time.time;

        m_oneClearItemUseCount = 0;
        m_colorClearItemUseCount = 0;
        m_colorChangerItemUseCount = 0;
        m_shuffleItemUseCount = 0;
        m_itemCreateUseCount = 0;

        m_currentUsedMoveCountForServer = 0;
        m_currentSkillUseCountForServer = 0;

        // The board is reset only if it already exists, so this can also be called before the
        // first board is built.
        if(m_tileBoard != null)
            m_tileBoard.Reset();

        // reset mission
        if(MissionManager.Instance != null)
            MissionManager.Instance.ResetProgres();
    }
}
