//  MultiTile.cs

using System;
using DG.Tweening;
using UnityEngine;
using PelbeLor.Library;

/// <summary>
/// Game-side state for a tile that spans several cells. It wraps the protobuf data for ID,
/// remaining count and corner cells, keeps a color, and owns one shared view object created on the
/// first Initialize. DecreaseCount runs once per hit and reports whether pieces remain. Destroy
/// hides the view.
/// </summary>
[Serializable]
public class MultiTile
{
    ProtoBufClientData.MultiTile m_protoBufData;

    /// <summary>
    /// Not stored in the protobuf data. Set through SetColor, it picks the backboard sprite and the
    /// UI goal image.
    /// </summary>
    private TileColorInfo Color;
    /// <summary>
    /// Kept out of serialization because it refers to a scene object. Null means Initialize has not
    /// run yet.
    /// </summary>
    [NonSerialized] public GameObject m_linkedGameObject;
    private MultiTileView m_linkedMultiTileView;
    
    public MultiTile()
    {
        m_protoBufData = new ProtoBufClientData.MultiTile();        
    }

    public int ID {
        get { return m_protoBufData.ID; }
        set { m_protoBufData.ID = value; }
    }

    public int Count {
        get { return m_protoBufData.Count; }
        set { m_protoBufData.Count = value; }
    }

    public int TopLeftRow {
        get { return m_protoBufData.TopLeftRow; }
        set { m_protoBufData.TopLeftRow = value; }
    }

    public int TopLeftColumn {
        get { return m_protoBufData.TopLeftColumn; }
        set { m_protoBufData.TopLeftColumn = value; }
    }

    public int BottomRightRow {
        get { return m_protoBufData.BottomRightRow; }
        set { m_protoBufData.BottomRightRow = value; }
    }

    public int BottomRightColumn {
        get { return m_protoBufData.BottomRightColumn; }
        set { m_protoBufData.BottomRightColumn = value; }
    }

    public ProtoBufClientData.MultiTile ProtoBufData {
        get { return m_protoBufData; }
    }

    public TileColorInfo GetColor()
    {
        return Color;
    }

    public void ResetColor()
    {
        Color = TileColorInfo.none;
    }

    public void SetColor(TileColorInfo color)
    {
        Color = color;
    }

    public Sprite GetSpriteForThisTile(Tile tile)
    {
        return TMonoSingleton<TileSpriteManager>.Instance.GetBaseSprite(tile.m_kind, tile.m_colorInfo, 0);
    }

    public bool IsInitialized()
    {
        return m_linkedGameObject != null;
    }

    /// <summary>
    /// The first call instantiates the prefab, parents it under the "TileBoardPivot" object if one
    /// exists, and caches the view. Later calls reactivate the same object. Both paths refresh the
    /// backboard, the pieces and the position, so changes to color, count or corners since the last
    /// call are shown.
    /// </summary>
    public void Initialize(TileKind kind)
    {
        if (m_linkedGameObject == null)
        {
            m_linkedGameObject = GameObject.Instantiate<GameObject>(TMonoSingleton<ResourceManager>.Instance.Load<GameObject>("Prefabs/MultiTileObject"));
            var root = GameObject.FindGameObjectWithTag("TileBoardPivot");
            if (root != null)
            {
                m_linkedGameObject.transform.SetParent(root.transform);
            }

            m_linkedMultiTileView = m_linkedGameObject.GetComponent<MultiTileView>(); // 한 빌드 전의 버그 : 널 레퍼런스
            m_linkedMultiTileView.SetBackboardSprite(TMonoSingleton<TileSpriteManager>.Instance.GetBaseSprite(kind, Color, 0));
            m_linkedMultiTileView.SetPiece(Count);
            m_linkedMultiTileView.SetPositionBetween(TopLeftRow, TopLeftColumn, BottomRightRow, BottomRightColumn);
        }
        else
        {
            m_linkedGameObject.gameObject.SetActive(true);
            m_linkedMultiTileView.SetBackboardSprite(TMonoSingleton<TileSpriteManager>.Instance.GetBaseSprite(kind, Color, 0));
            m_linkedMultiTileView.SetPiece(Count);
            m_linkedMultiTileView.SetPositionBetween(TopLeftRow, TopLeftColumn, BottomRightRow, BottomRightColumn);
        }
    }

    /// <summary>
    /// Decrements Count, updates the pieces and plays the hit effect on the damaged tile. If the
    /// game UI has a goal image, a toast flies to it. Returns true while Count is above zero: a
    /// count of 1 becomes 0 and returns false.
    /// </summary>
    public bool DecreaseCount(Tile damagedTile)
    {
        Count = Count - 1;

        // UI update.
        m_linkedMultiTileView.SetPiece(Count);

        // Effect + Blast animation at tile position.
        TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.BigMultilayeredObjectDecrease, damagedTile.m_linkedGameObject.transform);

        // Ask UI for position to fly toast to.
        UIGame uiGame = (UIGame)TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame);
        // Vector3.zero means no target was found. With no game UI the toast is skipped.
        var targetPosition = (uiGame == null ? Vector3.zero : uiGame.GetGoalImagePosition(TileKind.BigMultilayeredObject, this.Color));

        if (targetPosition != Vector3.zero)
        {
            // Toast which will fly to the UI position instead of current piece.
            GameObject flyToast = TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.BigMultilayeredObjectFlying, this.m_linkedGameObject.transform);
            var wayPoint = TileUtility.GetRandomWaypoint (this.m_linkedGameObject.transform.position, targetPosition);
            // Turns the toast 45 degrees for each of the eight pieces already removed. A count of
            // 7 gives -45 degrees and 0 gives -360.
            flyToast.transform.rotation = Quaternion.Euler(0, 0, (Count - 8) * 45);

            TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.BlockPizza, false);

            if (flyToast != null)
            {
                flyToast.transform.DOKill(false);
                // DOKill first stops any earlier tween on this transform. The toast then travels
                // through a random waypoint for 0.5 s after the delay. On completion it is
                // disabled, the game goal display is refreshed and the goal effect plays at the
                // target.
                flyToast.transform.DOPath(new Vector3[] { wayPoint, targetPosition }, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10, null).SetDelay(0.5833333f).SetEase(Ease.InOutQuart).OnComplete(() =>
                {
                    flyToast.SendMessage("Disable");
                    uiGame.UpdateGameGoal (TileKind.none, TileColorInfo.none);
                    TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.GoalEffect, targetPosition);
                });
            }
        }

        if (Count <= 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Does nothing if the view was never created. Otherwise the object is only deactivated, so a
    /// later Initialize reuses it.
    /// </summary>
    public void Destroy()
    {
        if (m_linkedGameObject == null)
        {
            return;
        }

        TMonoSingleton<SoundManager>.Instance.PlayFX(SoundType.BlockPizzaBase, false);
        TMonoSingleton<EffectManager>.Instance.ShowEffect(EffectType.BigMultilayeredObjectExplosion, m_linkedGameObject.transform);
        m_linkedGameObject.gameObject.SetActive(false);
    }
}
