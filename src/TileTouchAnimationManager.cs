/*
 * Plays a "Pressed" animation on a whole matched tile group while a finger rests on one of its
 * tiles. Each frame, Update tests the first touch's screen point against 2D colliders and counts
 * how long the same collider stays under it. Once that time reaches m_actionTime, PressNewTiles
 * presses every tile of the matched group that holds the touched tile. ReleasePreviousTiles
 * un-presses them when the finger moves, lifts, goes over UI, or input is blocked. m_animators is
 * the shared record of what is currently pressed.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using PelbeLor.Library;
using BPProtocol;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// 타일 터치 했을 때 애니메이션 재생해주기 위한 스크립트 - 터치애니메이션만 다룸.
/// </summary>
public class TileTouchAnimationManager : MonoBehaviour
{
    // 이전 프레임에 터치했던 타일...
    private Collider2D prevCollider;

    // 터치가 지속되는 시간...
    public float m_totalMouseOverTime = 0;
    // 동작 시간
    public float m_actionTime = 0.5f;

    /// <summary>
    /// Animators currently set to Pressed, so that ReleasePreviousTiles can clear exactly those and
    /// the Contains check can avoid pressing the same group again on every frame.
    /// </summary>
    private List<Animator> m_animators = new List<Animator>();


    private void Update()
    {
        // While input is blocked or the game is not in the Playing state, nothing may stay
        // pressed, so any held group is released before bailing out.
        if (GameManager.Instance.Inputable == false || GameManager.Instance.GameState != GameState.Playing)
        {
            ReleasePreviousTiles();
            return;
        }

        // When there is no touch this stays zero, and the screen origin is what gets converted and
        // tested below.
        Vector3 input = Vector3.zero;
        // 탭 조작 또는 마우스 클릭으로 동작하도록 설정...
        if (Input.touchCount > 0)
        {
            // 일단 터치 조작은...
            Touch touch = Input.GetTouch(0);

            // A touch over a UI element must not press board tiles underneath it.
            if (BPUtillity.IsPointerOverUIObject())
            {
                ReleasePreviousTiles();
                return;
            }
            input = touch.position;

            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                ReleasePreviousTiles();
                return;
            }
        }

        Vector3 vector = Camera.main.ScreenToWorldPoint(input);
        Collider2D collider = Physics2D.OverlapPoint(vector);

        // Nothing was under the finger last frame or this frame, so there is no state to change.
        if (prevCollider == null && collider == null)
        {
            return;
        }

        if (collider != null)
        {
            // The timer stops growing at m_actionTime. With the default of 0.5 and 60 fps, it
            // takes about 30 frames of holding one tile to reach it.
            if(m_totalMouseOverTime < m_actionTime)
                m_totalMouseOverTime += Time.deltaTime;

            
            // When the finger slides onto a different collider, the hold restarts from zero.
            // prevCollider must still be updated before the early return, or the next frame would
            // see the change again.
            if (collider != null && prevCollider != null && collider != prevCollider)
            {
                m_totalMouseOverTime = 0;
                ReleasePreviousTiles();
                prevCollider = collider;
                return;
            }
            // 가장 최근것만...

            // 일반 타일 액션으로만 넘겨주면 됨
            if (m_totalMouseOverTime >= m_actionTime)
            {
                // 눌렀을 때 리소스 사용..
                Animator animator = collider.GetComponent<Animator>();
                // Colliders without an Animator are not tiles that can be pressed, so the hold is
                // reset.
                if (animator)
                {
                    // If the group holding this tile is already pressed, it stays as it is.
                    // Otherwise the old group is released first so only one group is shown pressed
                    // at a time.
                    if (!m_animators.Contains(animator))
                    {
                        ReleasePreviousTiles();
                        PressNewTiles(animator);
                    }
                }
                else
                {
                    m_totalMouseOverTime = 0;
                    ReleasePreviousTiles();
                }
            }
        }
        else
        {
            // The finger is over empty space, so the hold resets.
            m_totalMouseOverTime = 0;
            ReleasePreviousTiles();
        }


        prevCollider = collider;
    }

    /// <summary>
    /// Finds the first list in the board's MatchedList containing a tile at the touched view's
    /// column and row. It then presses every tile in that list except those for which
    /// HasFixingWrapper is true. If no list holds the tile, nothing is pressed.
    /// </summary>
    private void PressNewTiles(Animator newAnimator)
    {
        TileView tileView = newAnimator.GetComponent<TileView>();

        if(tileView == null)
            return;

        var TempList = TMonoSingleton<GameManager>.Instance.m_tileBoard.MatchedList;

        List<Tile> toGo = null;
        foreach (var list in TempList)
        {
            if (list.Find(t => t.m_column == tileView.column && t.m_row == tileView.row) != null)
            {
                toGo = list;
                break;
            }
        }

        int count = toGo != null ? toGo.Count : 0;
        if (count == 0)
            return;

        foreach (var tile in toGo)
        {
            // 예외처리
            if (GameManager.Instance.HasFixingWrapper(tile))   
                continue;

            Animator newAnim = tile.m_linkedGameObject.GetComponent<Animator>();
            newAnim.SetBool("Pressed", true);
            m_animators.Add(newAnim);
        }
    }

    /// <summary>
    /// Clears Pressed on every recorded animator and empties the record. It is called often as a
    /// guard, so it exits at once when nothing is pressed.
    /// </summary>
    private void ReleasePreviousTiles()
    {
        if (m_animators.Count == 0)
            return;

        foreach(var item in m_animators)
        {
            item.SetBool("Pressed", false);
        }
   
        m_animators.Clear();
    }
}
