/*
 * Drives the player character's animator and plays a skill-shot visual for the GameManager
 * singleton. The animation setters do nothing when no character animator is assigned.
 * ShootCharacterToTiles plays one sound. It then sends a trail effect from the character to every
 * target in whichever of its three lists are non-null. The tile helper sets one bool parameter on
 * each tile's own animator.
 */
using System.Collections.Generic;
using DG.Tweening;
using PelbeLor.Library;
using UnityEngine;

public partial class GameManager : TMonoSingleton<GameManager>
{
    public enum DestroyResult
    {
        None,
        Fail,
        Success,
        SuccessWithClearCondition
    }
    /// <summary>
    /// Fixed public count thresholds: missile covers 5 to 6, bomb covers 7 to 8 and color cube
    /// starts at 9, so the ranges sit next to each other without overlap.
    /// </summary>
    public static readonly int MinimumItemCount = 5;
    public static readonly int MissileMinCount = 5;
    public static readonly int MissileMaxCount = 6;
    public static readonly int BombMinCount = 7;
    public static readonly int BombMaxCount = 8;
    public static readonly int ColorCubeMinCount = 9;
    public static readonly int MissileSpeed = 1000;
    public void PlayCharacterAnimation(int animationHash)
    {
        // With no animator assigned, the call is a no-op instead of throwing.
        if (m_characterAnimator == null)
        {
            return;
        }

        m_characterAnimator.Play(animationHash);
    }

    public void SetCharacterAnimationBool(int animatorHash, bool value)
    {
        if (m_characterAnimator == null)
        {
            return;
        }
            
        m_characterAnimator.SetBool(animatorHash, value);
    }

    void SetAnimatorParamToTiles(List<Tile> tiles, int animatorHash, bool value)
    {
        foreach (var tile in tiles)
        {
            // Null entries and tiles with no linked object are skipped; every remaining linked
            // object is expected to carry an Animator.
            if (tile == null)
                continue;
            
            if (tile.m_linkedGameObject == null)
                continue;


            var tileAnimator = tile.m_linkedGameObject.GetComponent<Animator>();
            tileAnimator.SetBool(animatorHash, value);
        }
    }

    public void ShootCharacterToTiles(List<Tile> tiles, List<TileWrapper> wrapperTiles, List<TileUnderlay> underlayTiles)
    {
        // The sound plays once per call, not once per target.
        SoundManager.Instance.PlayFX(SoundType.UISkillApplied, false);
        if (tiles != null)
        {
            foreach (var tile in tiles)
            {
                // Each trail starts at the character's transform and tweens over half a second to
                // the target's world position. When the tween finishes, the effect receives a
                // "Disable" message.
                var decoManager = FindObjectOfType<DecorationManager>();
                var effect = EffectManager.Instance.ShowEffect(EffectType.SkillTrailEffect, decoManager.CharacterTransform);
                effect.transform.DOMove(tile.m_linkedGameObject.transform.position, 0.5f).OnComplete(()=> { effect.SendMessage("Disable"); });
            }
        }

        // Wrapper and underlay targets get the same trail as ordinary tiles. A null list is
        // skipped, but every entry inside a list must have a linked object.
        if (wrapperTiles != null)
        {
            foreach (var wrapperTile in wrapperTiles)
            {
                var decoManager = FindObjectOfType<DecorationManager>();
                var effect = EffectManager.Instance.ShowEffect(EffectType.SkillTrailEffect, decoManager.CharacterTransform);
                effect.transform.DOMove(wrapperTile.m_linkedGameObject.transform.position, 0.5f).OnComplete(() => { effect.SendMessage("Disable"); });
            }
        }

        if (underlayTiles != null)
        {
            foreach (var underlayTile in underlayTiles)
            {
                var decoManager = FindObjectOfType<DecorationManager>();
                var effect = EffectManager.Instance.ShowEffect(EffectType.SkillTrailEffect, decoManager.CharacterTransform);
                effect.transform.DOMove(underlayTile.m_linkedGameObject.transform.position, 0.5f).OnComplete(() => { effect.SendMessage("Disable"); });
            }
        }
    }
}
