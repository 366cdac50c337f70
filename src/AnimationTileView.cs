/*
 * Hides the animated tile sprite for a set number of seconds by deactivating the animator's
 * object. Update counts the time down and reactivates the object once it runs out.
 */
using UnityEngine;

public class AnimationTileView : TileView
{
    private bool isHidingSprite = false;
    private float remainHideTime = 0;

    public override void Reset()
    {
        base.Reset();

        m_animator.SetBool(AnimatorHash.Clear, false);
    }

    public override void HideSprite(float duration)
    {
        isHidingSprite = true;
        // A new call replaces any time still remaining rather than adding to it.
        remainHideTime = duration;

        m_animator.gameObject.SetActive(false);
    }

    void Update()
    {
        if (isHidingSprite)
        {
            remainHideTime -= Time.deltaTime;
            if (remainHideTime <= 0)
            {
                isHidingSprite = false;
                m_animator.gameObject.SetActive(true);
            }
        }
    }
}
