/*
 * Applies room decorations to the scene. Wallpaper and flooring swap the sprite on fixed
 * renderers. Wall decorations, rugs and furniture become prefab instances laid out on a
 * row-and-column grid. Initialize must run before any placement. A placement with index -1 records
 * the current wallpaper or flooring sprite, so that CancelPalceDecoitem can restore it. Placed
 * instances are found again by their sprite ID name: placing the same ID moves the existing
 * instance, and ReleaseDecorationItem only deactivates it.
 */
using BPProtocol;
using ElneFen.Logic;
using System;
using PelbeLor.Library;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DecorationManager : MonoBehaviour
{
    /// <summary>
    /// kCellSize is the local horizontal spacing between grid columns, and kMaxCellNum is the
    /// number of columns per row used to split a cell index into column and row.
    /// </summary>
    public const float kCellSize = 35f;
    public const int kMaxCellNum = 20;
    private const string m_kDecorationItemPath = "Prefabs/DecorationItem";

    [SerializeField]
    private SpriteRenderer[] m_wallPaperRenderers;
    [SerializeField]
    private SpriteRenderer[] m_flooringRenderer;
    [SerializeField]
    private SpriteRenderer m_underFloorRenderer; 

    [SerializeField]
    private Transform[] m_WallDecorationTransforms;
    [SerializeField]
    private Transform[] m_RugTransforms;
    [SerializeField]
    private Transform[] m_FurnitureTransforms;

    // 임시로 room scene에 추가된 스프라이트 렌더러
    [SerializeField]
    private SpriteRenderer m_tempHouseBG;
    public int CurrentTempHouseBGNum = 0;

    [SerializeField]
    private DecorationBox m_decorationBox;

    public DecorationBox DecorationBox
    {
        get { return m_decorationBox; }
    }

    public Transform CharacterTransform
    {
        get { return m_characterTransform; }
    }

    [SerializeField]
    private Transform m_characterTransform; 

    /// <summary>
    /// Instances are named by sprite ID and are never removed from this list, only deactivated and
    /// later reused.
    /// </summary>
    private List<GameObject> m_placedItemList;

    /// <summary>
    /// Holds a single sprite shared by wallpaper and flooring, so a cancel restores whichever
    /// sprite the most recent index -1 placement recorded.
    /// </summary>
    private Sprite m_preDecoSprite;

    public void Initialize()
    {
        m_decorationBox.Initialize();

        m_placedItemList = new List<GameObject>();
    }

    public void InitDecorationRoom(List<DecoInfo> dInfos)
    {
        DecorationData dData;
        foreach (DecoInfo info in dInfos)
        {
            // Negative indexes are skipped, and IDs missing from the decoration table are ignored
            // without error.
            if(info.Index >= 0 && LogicDataManager.Instance.DecorationDataStorage.DecorationDataDict.TryGetValue(info.DecoID, out dData))
            {
                PlaceDecorationItems((DecorationType)dData.Type, dData.SpriteID, info.Index);

            }
        }
    }

    /// <summary>
    /// 구입 취소이벤트로 호출
    /// </summary>
    public void CancelPalceDecoitem(DecorationType dType)
    {
        if(dType == DecorationType.kWallpaper)
        {
            for (int i = 0; i < m_wallPaperRenderers.Length; ++i)
            {
                m_wallPaperRenderers[i].sprite = m_preDecoSprite;
            }
        }
        else if(dType == DecorationType.kFlooring)
        {
            for(int i = 0; i < m_flooringRenderer.Length; ++i)
            {
                m_flooringRenderer[i].sprite = m_preDecoSprite;
            }

            // Restoring flooring also re-derives the under-floor tint from the restored sprite's
            // name.
            setUnderFloorColor(m_preDecoSprite.name);
        }
    }

    /// <summary>
    /// 서버로 부터 받은 인포데이터, 구입, 구입취소, 인벤토리 에서 사용의 경우 사용
    /// 구입 같은경우 item Index 가 -1
    /// </summary>
    /// <param name="dType"></param>
    /// <param name="spriteID"></param>
    /// <param name="index"></param>
    public void PlaceDecorationItems(DecorationType dType, string spriteID, int index = 0)
    {
        Transform decorationParentTransform = null;

        int orderLayer = 0;

        // For example, index 43 gives x = 3 and y = 2, so the item goes under the third row parent
        // at local x = 105 (3 * 35).
        int x = index % kMaxCellNum;
        int y = index / kMaxCellNum;

        switch (dType)
        {
            case DecorationType.kWallpaper:
                Sprite wallpaperSprite = (spriteID == null) ? m_decorationBox.DefalutDecoItems[0] : m_decorationBox.GetDecorationSprite(spriteID, dType);
                
                // All renderers carry the same sprite, so saving the first renderer's sprite is
                // enough to undo the change.
                if (index == -1)
                {
                    m_preDecoSprite = m_wallPaperRenderers[0].sprite;
                }

                for (int i = 0; i < m_wallPaperRenderers.Length; ++i)
                {
                    m_wallPaperRenderers[i].sprite = wallpaperSprite;
                }
                return;

            case DecorationType.kFlooring:
                // 만약 spriteID가 받아지지 않는 경우 디폴트 스프라이트 아이디를 가져온다.
                Sprite flooringSprite = (spriteID == null) ? m_decorationBox.DefalutDecoItems[1] : m_decorationBox.GetDecorationSprite(spriteID, dType);
                
                if (index == -1)
                {
                    m_preDecoSprite = m_flooringRenderer[0].sprite;
                }
                for (int i = 0; i < m_flooringRenderer.Length; ++i)
                {
                    m_flooringRenderer[i].sprite = flooringSprite;
                }
                // The under-floor tint follows the new flooring sprite's name, as parsed by
                // setUnderFloorColor.
                setUnderFloorColor(flooringSprite.name);
                return;

            case DecorationType.kWallDecoration:
                // The row y selects the parent transform, so an index whose row is past the end of
                // the array throws.
                decorationParentTransform = m_WallDecorationTransforms[y];
                break;

            case DecorationType.kRug:
                decorationParentTransform = m_RugTransforms[y];
                break;

            case DecorationType.kFurniture:
                decorationParentTransform = m_FurnitureTransforms[y];
                break;
        }

        // 레이어 오더 값입니다. 겹치면 안됩니다
        orderLayer = (int)dType * 10 - y;

        // 리스트의 GameObject중에 spriteID와 같은 이름을 반환
        GameObject decoItem = m_placedItemList.Find(placedItem => placedItem.name == spriteID);

        // Each sprite ID owns at most one instance; placing an ID again reparents and repositions
        // the existing object instead of creating a second one.
        if (decoItem == null)
        {
            decoItem = Instantiate(ResourceManager.Instance.Load<GameObject>(m_kDecorationItemPath));
            decoItem.name = spriteID;
            decoItem.transform.localScale = Vector3.one;

            // 리스트에 추가
            m_placedItemList.Add(decoItem);
        }

        // Passing false keeps the local transform, so the localPosition set below is measured from
        // the row parent.
        decoItem.transform.SetParent(decorationParentTransform, false);
        decoItem.SetActive(true);
        SpriteRenderer spriteRenderer = decoItem.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = m_decorationBox.GetDecorationSprite(spriteID,dType);
        // Sorting order is the type value times ten minus the row. For example, type value 4 at
        // row 2 gives 38, so higher rows draw behind lower rows of the same type.
        spriteRenderer.sortingOrder = orderLayer;
        decoItem.transform.localPosition = new Vector3(kCellSize * (x % kMaxCellNum), 0f, 0f);
    }


    public void ReleaseDecorationItem(string spriteID)
    {
        // The object stays in the list, so a later PlaceDecorationItems with the same ID
        // reactivates it.
        GameObject decoItem = m_placedItemList.Find(x => x.name == spriteID);
        decoItem.SetActive(false);
    }

    private void setUnderFloorColor(string fileName)
    {
        // A name with exactly one '#' passes the part after it to hexToColor. A name with no '#',
        // or with more than one, leaves the current tint unchanged.
        string[] splitResult = fileName.Split('#');
        if(splitResult.Length != 2)
        {
            return;
        }

        Color underPlateColor = BPUtillity.hexToColor(splitResult[1]);
        m_underFloorRenderer.color = underPlateColor;
    }
}
