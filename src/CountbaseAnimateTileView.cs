/*
 * Shows the tile's state only through animator parameters: counts go into an integer parameter,
 * and sprite setting does nothing.
 */
using UnityEngine;

public class CountbaseAnimateTileView : TileView
{
    public override void Reset()
    {
        m_animator.Play(AnimatorHash.FirstState);
        SetCount(0);
        m_animator.SetBool(AnimatorHash.Clear, false);
    }

    public override void SetCount(int count)
    {
        m_animator.SetInteger(AnimatorHash.Count, count);
    }

    public override void SetSpriteFor(Tile tile)
    {
    }
}
