//  DefaultTileView.cs

using System;
using System.Collections.Generic;
using DG.Tweening;
using ProtoBufClientData;
using PelbeLor.Library;
using UnityEngine;

/// <summary>
/// A tile's on-board view. It sets its sprites, overlay and idle effects from Tile data. While its
/// Rigidbody2D is not kinematic, FixedUpdate steers the fall through portals and LateUpdate snaps
/// the tile into place. Update runs two timers: one restores hidden sprites, the other applies a
/// delayed sprite change.
/// </summary>
public class DefaultTileView : TileView
{
    public SpriteRenderer m_baseSpriteRenderer;
    public SpriteRenderer m_overlaySpriteRenderer;
    public GameObject m_trailParticle;
    public GameObject m_colorChangerEffect;
    public TMPro.TextMeshPro m_countdownText;
    public GameObject m_ringIdleEffect;
    public GameObject m_bombmissileParticleEffect;
    public GameObject m_composeEffect;

    /// <summary>
    /// Fetched once in Start. FixedUpdate reads it on every physics step, so Start must have run
    /// before the tile falls.
    /// </summary>
    Rigidbody2D m_rigidbody2D;

    /// <summary>
    /// Set by FindNextPortal when an IN portal lies on the drop line before the destination cell.
    /// With nextPortalPos and nextPortal, it decides whether FixedUpdate looks for the landing cell
    /// or for the portal entry.
    /// </summary>
    bool m_isNextPortalIncoming;

    Vector3 nextPortalPos;
    Portal nextPortal;

    /// <summary>
    /// World position of this view's row and column, set by SetDestinationPosition. FixedUpdate
    /// stops the fall once the tile drops below its y while in the right column.
    /// </summary>
    Vector3 m_destinationPostion;

    /// <summary>
    /// Negative because falling moves toward negative y. FixedUpdate clamps vertical velocity to
    /// this floor, so -2500 becomes -2000 while -1500 is left as it is.
    /// </summary>
    public const float MaximumSpeed = -2000.0f;
    public const float InitSpeed = 1000.0f;

    /// <summary>
    /// Makes the IntoPortal animation and sound play once per portal. It is cleared when the tile
    /// is moved out at the linked portal, so the next portal can play them again.
    /// </summary>
    bool m_isPortalAnimationPlayed;

    /// <summary>
    /// FixedUpdate does not write the position directly. It sets this flag and
    /// m_lateUpdatePosition, and LateUpdate applies the position once and clears the flag.
    /// </summary>
    bool m_setPositionAtLateUpdate;

    Vector3 m_lateUpdatePosition;

    /// <summary>
    /// Set by SetStartPosition. FixedUpdate returns the sorting layer to "Tile" once the tile's
    /// local y falls to or below startYPos, then clears the flag so this happens only once.
    /// </summary>
    bool needSortingLayerChange;
    float startYPos;

    /// <summary>
    /// Timer state for HideSprite. Update counts remainHideTime down and restores the renderers
    /// when it reaches zero or below.
    /// </summary>
    bool isHidingSprite;
    float remainHideTime;

    /// <summary>
    /// Active states that HideSprite saves for each effect, so Update can restore every effect as
    /// it was rather than switching all of them on.
    /// </summary>
    bool m_ringIdleEffectEnabled;
    bool m_bombmissileParticleEffectEnabled;
    bool m_composeEffectEnabled;

    /// <summary>
    /// A pending SetSpriteFor call, stored by SetSpriteAfter and run by Update once the delay has
    /// passed.
    /// </summary>
    bool isDelayedSetSprite;
    float remainDelayedSetSpriteTime;
    Tile tileInfoForDelayedSetSprite;

    void Start()
    {
        m_rigidbody2D = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Returns the animator to Idle. Unlike SetSprite, it does not fetch the Animator when
    /// m_animator is still unset.
    /// </summary>
    public override void Reset()
    {
        m_animator.Play(AnimatorHash.Idle);
    }

    /// <summary>
    /// Resets the view to a plain tile. It fetches the Animator if needed, and clears Pressed and
    /// replays IdleColor on layer 1 only while the object is active in the hierarchy. It then moves
    /// the tile to the "Tile" layer and hides the trail, the countdown text and the color-changer
    /// effect. A null sprite leaves the base renderer empty, which is how multi tiles are shown.
    /// </summary>
    public override void SetSprite(Sprite baseSprite)
    {
        if (m_animator == null)
        {
            m_animator = GetComponent<Animator>();
        }

        if (gameObject.activeInHierarchy)
        {
            m_animator.SetBool(AnimatorHash.Pressed, false);
            m_animator.Play(AnimatorHash.IdleColor, 1);
        }
        
        SetSortingLayer("Tile");

        m_trailParticle.SetActive(false);
        m_baseSpriteRenderer.sprite = baseSprite;

		if(m_countdownText != null)
		{
			m_countdownText.gameObject.SetActive(false);
		}

        if (m_colorChangerEffect != null)
        {
            m_colorChangerEffect.SetActive(false);
        }
    }

    public override void SetOverlay(Sprite overlaySprite)
    {
        m_overlaySpriteRenderer.sprite = overlaySprite;

        // A null overlay hides the overlay object and also turns off the compose highlight. Any
        // other sprite shows the overlay object.
        if (overlaySprite == null)
        {
            m_overlaySpriteRenderer.gameObject.SetActive(false);
            SetHighlight(false);
        }
        else
        {
            m_overlaySpriteRenderer.gameObject.SetActive(true);
        }
    }

    public override void SetHighlight(bool set)
    {
        if (m_composeEffect != null)
        {
            m_composeEffect.gameObject.SetActive(set);
        }
    }

    /// <summary>
    /// Rebuilds the whole look of the view from a Tile. The overlay is cleared, then the animator
    /// controller is chosen from kind, color and count. Timebombs get the count-0 sprite and a
    /// countdown showing m_count. For multi tiles, m_count is the key into the GameManager's
    /// multi-tile dictionary: the shared object is initialised and this tile's own sprite is
    /// blanked. Every other kind gets the sprite for its kind, color and count.
    /// </summary>
    public override void SetSpriteFor(Tile tile)
    {
        SetOverlay(null);

        m_animator.runtimeAnimatorController = TMonoSingleton<TileAnimatorManager>.Instance.GetAnimator(tile.m_kind, tile.m_colorInfo, tile.m_count);        
        m_animator.SetBool(AnimatorHash.Clear, false);

        if (tile.m_kind == TileKind.normal_timebomb)
        {
            var sprite = TMonoSingleton<TileSpriteManager>.Instance.GetBaseSprite(tile.m_kind, tile.m_colorInfo, 0);
            SetSprite(sprite);

            // Must come after SetSprite, which hides the countdown text. Called in the other
            // order, the count would be hidden again.
            SetCountdownText(tile.m_count, TileColorInfo.none);
        }
        else if (tile.IsMultiTile())
        {
            MultiTile multiTile;
            if (TMonoSingleton<GameManager>.Instance.m_multiTileDict.TryGetValue(tile.m_count, out multiTile))
            {
                multiTile.Initialize(tile.m_kind);
                SetSprite(null);
            }
            else
            {
                // When no multi tile has this key, the method returns here. Sprite, animator and
                // idle effects keep whatever state they had before, apart from the controller and
                // Clear flag set above.
                return;
            }
        }
        else
        {
            var sprite = TMonoSingleton<TileSpriteManager>.Instance.GetBaseSprite(tile.m_kind, tile.m_colorInfo, tile.m_count);
            SetSprite(sprite);
        }

        AdditionalChildGameObjectSetting(tile);
    }

    /// <summary>
    /// Only the default branch turns off both idle effects. A listed kind turns on its own effect
    /// and turns off the other one.
    /// </summary>
    void AdditionalChildGameObjectSetting(Tile tile)
    {
        switch (tile.m_kind)
        {
            case TileKind.DropObject:
                if (m_ringIdleEffect != null)
                {
                    m_ringIdleEffect.SetActive(true);
                    // Starts the ring animation at a random normalized time, so ring tiles do not
                    // all play in the same phase.
                    m_ringIdleEffect.GetComponent<Animator>().Play(0, -1, UnityEngine.Random.value);
                }
                if (m_bombmissileParticleEffect != null)
                {
                    m_bombmissileParticleEffect.SetActive(false);
                }
                break;

            case TileKind.special_horizontal:
                if (m_bombmissileParticleEffect != null)
                {
                    m_bombmissileParticleEffect.SetActive(true);
                    // Each special kind places the shared particle at its own fixed local offset.
                    // The vertical and bomb branches below do the same with their own offsets.
                    m_bombmissileParticleEffect.transform.localPosition = new Vector3(-40f, 0f);
                }
                if (m_ringIdleEffect != null)
                {
                    m_ringIdleEffect.SetActive(false);
                }
                break;

            case TileKind.special_vertical:
                if (m_bombmissileParticleEffect != null)
                {
                    m_bombmissileParticleEffect.SetActive(true);
                    m_bombmissileParticleEffect.transform.localPosition = new Vector3(0f, -38f);
                }
                if (m_ringIdleEffect != null)
                {
                    m_ringIdleEffect.SetActive(false);
                }
                break;

            case TileKind.special_bomb:
                if (m_bombmissileParticleEffect != null)
                {
                    m_bombmissileParticleEffect.SetActive(true);
                    m_bombmissileParticleEffect.transform.localPosition = new Vector3(31f, 31f);
                }
                if (m_ringIdleEffect != null)
                {
                    m_ringIdleEffect.SetActive(false);
                }
                break;

            default:
                if (m_ringIdleEffect != null)
                {
                    m_ringIdleEffect.SetActive(false);
                }

                if (m_bombmissileParticleEffect != null)
                {
                    m_bombmissileParticleEffect.SetActive(false);
                }
                break;
        }
    }

    public override void SetSortingLayer(string sortingLayerName)
    {
        m_baseSpriteRenderer.sortingLayerName = sortingLayerName;
        // Both the name and the ID are set for the same layer. The overlay renderer gets the same
        // layer, so base and overlay always sort together.
        m_baseSpriteRenderer.sortingLayerID = SortingLayer.NameToID(sortingLayerName);

        m_overlaySpriteRenderer.sortingLayerName = sortingLayerName;
        m_overlaySpriteRenderer.sortingLayerID = SortingLayer.NameToID(sortingLayerName);
    }

    public override void TurnOnEffect()
    {
        m_trailParticle.SetActive(true);
    }

    /// <summary>
    /// Converts the view's row and column into a world position, using the current stage size. It
    /// must run before the fall starts, because FixedUpdate compares the tile's y against this
    /// value.
    /// </summary>
    public override void SetDestinationPosition() // 해당 타일이 어디로 떨어져야 하는지
    {
        m_destinationPostion = TileUtility.RowColumnToPosition
            (
                TMonoSingleton<GameManager>.Instance.CurrentStageRow,
                TMonoSingleton<GameManager>.Instance.CurrentStageColumn,
                TMonoSingleton<GameManager>.Instance.CurrentStageWidth,
                TMonoSingleton<GameManager>.Instance.CurrentStageHeight,
                row, column);
    }

    /// <summary>
    /// Scans a drop line from the current cell toward (destRow, destColumn) and records the first
    /// IN portal met before the destination. The PortalManager's drop line through the current cell
    /// is preferred. Otherwise foundDropline is scanned from index 0. If the destination comes
    /// first, or no IN portal is found, m_isNextPortalIncoming ends up false.
    /// </summary>
    public override void FindNextPortal(int currentRow, int currentColumn, int destRow, int destColumn, List<RowColumn> foundDropline)
    {
        var dropline = TMonoSingleton<GameManager>.Instance.PortalManager.FindDropLine(currentRow, currentColumn);
        var indexOfEndPoint = 0;

        if (dropline == null)
        {
            dropline = foundDropline;
        }
        else
        {
            // Starts the scan at the current cell's place in the line, so portals above the tile
            // are ignored.
            indexOfEndPoint = dropline.FindIndex(rc => rc.row == currentRow && rc.column == currentColumn);
        }

        // Cleared before the scan, so a portal found on an earlier call is not used again.
        // nextPortalPos and nextPortal keep old values but are read only while the flag is true.
        m_isNextPortalIncoming = false;

        for (var index = indexOfEndPoint; index < dropline.Count; ++index)
        {
            if (dropline[index].row == destRow && dropline[index].column == destColumn)
            {
                break;
            }

            if (dropline[index].hasPortalType == Portal.Type.IN)
            {
                m_isNextPortalIncoming = true;

                nextPortalPos = TileUtility.RowColumnToPosition
                    (
                        TMonoSingleton<GameManager>.Instance.CurrentStageRow,
                        TMonoSingleton<GameManager>.Instance.CurrentStageColumn,
                        TMonoSingleton<GameManager>.Instance.CurrentStageWidth,
                        TMonoSingleton<GameManager>.Instance.CurrentStageHeight,
                        dropline[index].row, dropline[index].column);

                nextPortal = TMonoSingleton<GameManager>.Instance.PortalManager.FindPortal(dropline[index].row, dropline[index].column, Portal.Type.IN);

                break;
            }
        }
    }

    /// <summary>
    /// Runs after the frame's Update and animation, so the snapped position is the one rendered.
    /// </summary>
    void LateUpdate() {
        if (m_setPositionAtLateUpdate)
        {
            transform.localPosition = m_lateUpdatePosition;
            m_setPositionAtLateUpdate = false;
        }
    }

    /// <summary>
    /// Does nothing once the body is kinematic, and runs only on stages with portals. Each step it
    /// first restores the sorting layer and clamps the speed, then reads column c from x. It then
    /// checks four cases in order: landing in its own column when no portal is pending, falling
    /// past -700 as a fallback, the portal entry animation, and the portal teleport.
    /// </summary>
    void FixedUpdate()
    {
        if (m_rigidbody2D.isKinematic)
            return;

        if (TMonoSingleton<GameManager>.Instance.CurrentStage.HasPortal())
        {
            if (needSortingLayerChange)
            {
                if (transform.localPosition.y <= startYPos)
                {
                    SetSortingLayer("Tile");
                    needSortingLayerChange = false;
                }
            }

            if (m_rigidbody2D.velocity.y < MaximumSpeed)
            {
                m_rigidbody2D.velocity = new Vector3(m_rigidbody2D.velocity.x, MaximumSpeed);
            }

            int c = 0;
            // c is the column under the tile's current x. It is compared with this.column for
            // landing and with nextPortal.Column for portals.
            TileUtility.PositionXToColumn(this.transform.localPosition.x, 
                TMonoSingleton<GameManager>.Instance.CurrentStageColumn, 
                TMonoSingleton<GameManager>.Instance.CurrentStageWidth, out c);

            // 최초 위치 찾기
            if (m_isNextPortalIncoming == false && c == this.column)
            {
                // Once below its destination y, the tile stops and becomes kinematic, so later
                // steps return at the top. LateUpdate then moves it to the exact destination,
                // removing any overshoot.
                if (transform.localPosition.y < m_destinationPostion.y)
                {
                    m_rigidbody2D.velocity = Vector3.zero;
                    m_rigidbody2D.isKinematic = true;

                    m_setPositionAtLateUpdate = true;
                    m_lateUpdatePosition = m_destinationPostion;
                    
                    Animator animator = GetComponent<Animator>();
                    animator.Play(AnimatorHash.tiyong);

                    return;
                }
            }

            // 포탈을 만나지 않고 끝, 아래로 낙하
            if (transform.position.y < -700.0f)
            {
                m_rigidbody2D.velocity = Vector3.zero;
                m_rigidbody2D.isKinematic = true;

                m_setPositionAtLateUpdate = true;
                m_lateUpdatePosition = m_destinationPostion;

                Animator animator = GetComponent<Animator>();
                animator.Play(AnimatorHash.tiyong);
                return;
            }

 
            if (m_isPortalAnimationPlayed == false &&
                m_isNextPortalIncoming == true &&
                c == nextPortal.Column)
            {
                // Example: with a portal cell at y = 100, the entry animation and sound start once
                // the tile's y drops below 175.
                if (transform.localPosition.y < nextPortalPos.y + 75)
                {
                    m_isPortalAnimationPlayed = true;
                    
                    Animator animator = GetComponent<Animator>();
                    animator.Play(AnimatorHash.IntoPortal);
                    TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.BlockPortal, false);
                }
            }

            if (m_isNextPortalIncoming == true && 
                c == nextPortal.Column)
            {
                // Continuing the example, the teleport happens below y = 75. The tile rescans for
                // portals from the linked portal toward its own cell, passing no drop line, and is
                // moved 50 above the linked cell. Velocity is left unchanged, so the fall
                // continues from there.
                if (transform.localPosition.y < nextPortalPos.y - 25)
                {
                    var linkedPortal = TMonoSingleton<GameManager>.Instance.PortalManager.FindLinkinPortal(nextPortal);
                    var linkedPosition = TileUtility.RowColumnToPosition
                        (
                            TMonoSingleton<GameManager>.Instance.CurrentStageRow,
                            TMonoSingleton<GameManager>.Instance.CurrentStageColumn,
                            TMonoSingleton<GameManager>.Instance.CurrentStageWidth,
                            TMonoSingleton<GameManager>.Instance.CurrentStageHeight,
                            linkedPortal.Row, linkedPortal.Column);

                    FindNextPortal(linkedPortal.Row, linkedPortal.Column, row, column, null);

                    m_setPositionAtLateUpdate = true;
                    m_lateUpdatePosition = new Vector3(linkedPosition.x, linkedPosition.y + 50);
                    
                    Animator animator = GetComponent<Animator>();
                    animator.Play(AnimatorHash.OutFromPortal);
                    
                    // Cleared so that a further portal on the new drop line can play its entry
                    // animation.
                    m_isPortalAnimationPlayed = false;
                }
            }
        }
    }

    public override void ShowPinkBoom()
	{ 
		// Shows the color-changer effect. SetSprite hides it again on the next sprite change.
		m_colorChangerEffect.SetActive(true);
	}

    /// <summary>
    /// A missing text object makes this a no-op. Otherwise the count is shown as plain digits, for
    /// example 5 becomes "5".
    /// </summary>
    public override void SetCountdownText(int count, TileColorInfo color = TileColorInfo.none)
    {
		if(m_countdownText == null) { return; }

		m_countdownText.gameObject.SetActive (true);

        m_countdownText.text = count.ToString();
    }

    /// <summary>
    /// Records a y threshold. FixedUpdate moves the tile back to the "Tile" sorting layer once the
    /// tile falls to or below it.
    /// </summary>
    public override void SetStartPosition(float y)
    {
        needSortingLayerChange = true;
        startYPos = y;
    }

    /// <summary>
    /// Disables both renderers and records each effect's active state before switching it off. A
    /// new call restarts the timer with this duration.
    /// </summary>
    public override void HideSprite(float duration)
    {
        isHidingSprite = true;
        remainHideTime = duration;

        m_baseSpriteRenderer.enabled = false;
        m_overlaySpriteRenderer.enabled = false;

        if (m_ringIdleEffect != null)
        {
            m_ringIdleEffectEnabled = m_ringIdleEffect.activeSelf;
            m_ringIdleEffect.SetActive(false);
        }

        if (m_bombmissileParticleEffect != null)
        {
            m_bombmissileParticleEffectEnabled = m_bombmissileParticleEffect.activeSelf;
            m_bombmissileParticleEffect.SetActive(false);
        }

        if (m_composeEffect != null)
        {
            m_composeEffectEnabled = m_composeEffect.activeSelf;
            m_composeEffect.SetActive(false);
        }
    }

    /// <summary>
    /// The two timers run independently. Both count down by Time.deltaTime and fire on the first
    /// frame their remaining time reaches zero or below.
    /// </summary>
    void Update()
    {
        if (isHidingSprite)
        {
            remainHideTime -= Time.deltaTime;

            if (remainHideTime <= 0.0f)
            {
                isHidingSprite = false;

                m_baseSpriteRenderer.enabled = true;
                m_overlaySpriteRenderer.enabled = true;

                if (m_ringIdleEffect != null)
                {
                    m_ringIdleEffect.SetActive(m_ringIdleEffectEnabled);
                }
                if (m_bombmissileParticleEffect != null)
                {
                    m_bombmissileParticleEffect.SetActive(m_bombmissileParticleEffectEnabled);
                }
                if (m_composeEffect != null)
                {
                    m_composeEffect.SetActive(m_composeEffectEnabled);
                }
            }
        }

        if (isDelayedSetSprite)
        {
            remainDelayedSetSpriteTime -= Time.deltaTime;

            if (remainDelayedSetSpriteTime <= 0.0f)
            {
                isDelayedSetSprite = false;
                // The stored tile reference is dropped after use, so the view holds no tile once
                // the change has run.
                SetSpriteFor(tileInfoForDelayedSetSprite);
                tileInfoForDelayedSetSprite = null;
            }
        }
    }

    /// <summary>
    /// A second call before the delay ends replaces both the delay and the tile, so only the last
    /// request runs.
    /// </summary>
    public override void SetSpriteAfter(float delay, Tile targetTile)
    {
        isDelayedSetSprite = true;
        remainDelayedSetSpriteTime = delay;
        tileInfoForDelayedSetSprite = targetTile;
    }

    public void SetColor(Color color)
    {
        // Tints only the base renderer. The overlay keeps its own color.
        m_baseSpriteRenderer.color = color;
    }
    
    public override void ShowBaseRenderer()
    {
        // Touches only the base renderer. The restore at the end of a HideSprite timer re-enables
        // it anyway.
        m_baseSpriteRenderer.enabled = true;
    }

    public override void HideBaseRenderer()
    {
        m_baseSpriteRenderer.enabled = false;
    }
}
