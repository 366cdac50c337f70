/*
 * Lays out the stage editor's board as four stacked grids of tile buttons (main, over/wrapper,
 * underlay and underlay object) plus a grid of portal items, loads a StageSpec into them and
 * writes them back. Initialize finds the child grids and sibling controls and pre-builds a fixed 9
 * by 9 pool of buttons per layer. InitTiles then activates the first row*col buttons of each pool,
 * fills them from the spec and creates one portal item per cell. Every layer list shares the
 * row-major index row * m_col + col, which SaveMainStage, the Check queries and the multi-tile and
 * underlay-object editors all rely on. Multi-tiles and underlay objects live as rectangles in the
 * current spec held by StageEditorManager, and their cells mirror those rectangles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ProtoBufClientData;

/// <summary>
/// Works with the StageEditorManager singleton, which holds the current spec, the brush tile and
/// the portal lists that this panel reads and updates.
/// </summary>
public class EditorStageMainPanel : MonoBehaviour
{
    /// <summary>
    /// Pooled main-layer buttons, created once in createTiles and reused; only the first row*col
    /// entries are active, and they are indexed row * m_col + col.
    /// </summary>
    List<TileButton> m_tileButtonList;
    GridLayoutGroup m_tileGrid;

    /// <summary>
    /// The over, underlay and underlay-object pools follow the same layout and index as the main
    /// list, so entry i refers to the same cell in every layer.
    /// </summary>
    List<TileButton> m_overTileButtonList;
    List<TileButton> m_underTileButtonList;
    List<TileButton> m_underObjectButtonList;

    GridLayoutGroup m_overTileGrid;
    GridLayoutGroup m_portalTileGrid;
    GridLayoutGroup m_underTileGrid;
    GridLayoutGroup m_underObjectGrid;

    TMP_InputField m_rowField;
    TMP_InputField m_colField;

    Toggle m_wrapperToggle;
    Toggle m_underToggle;
    Toggle m_underlayObjectToggle;

    /// <summary>
    /// Size of the board last laid out by InitTiles or OnClickCreateButton. The input fields can
    /// differ from it until one of those runs, and SaveMainStage refuses to save while they do.
    /// </summary>
    int m_row;
    int m_col;

    public List<TileButton> MainTileButtonList
    {
        get { return m_tileButtonList; } 
    }
    public List<TileButton> OverTileButtonList
    {
        get { return m_overTileButtonList; }
    }
    public List<TileButton> UnderTileBUttonList
    {
        get { return m_underTileButtonList; }
    }

    /// <summary>
    /// These read the live toggle state; the toggles are fetched in Initialize, so calling them
    /// before it throws.
    /// </summary>
    public bool IsWrapperOn
    {
        get { return m_wrapperToggle.isOn; }
    }

    public bool IsUnderOn
    {
        get { return m_underToggle.isOn; }
    }

    public bool IsUnderObjectOn
    {
        get { return m_underlayObjectToggle.isOn; }
    }

    public int Row
    {
        get { return m_row; }
    }

    public int Col
    {
        get { return m_col; }
    }

    /// <summary>
    /// Must run once before any other member. It resolves named children of this panel and of its
    /// parent, so a renamed child makes Find return null and the following GetComponent throw. The
    /// pools are built last because createTiles needs the grids and lists set here.
    /// </summary>
    public void Initialize()
    {
        m_tileGrid = transform.Find("MainPanel").GetComponent<GridLayoutGroup>();
        m_overTileGrid = transform.Find("OverPanel").GetComponent<GridLayoutGroup>();
        m_underTileGrid = transform.Find("UnderPanel").GetComponent<GridLayoutGroup>();
        m_portalTileGrid = transform.Find("PortalPanel").GetComponent<GridLayoutGroup>();
        m_underObjectGrid = transform.Find("UnderObjectPanel").GetComponent<GridLayoutGroup>();

        m_tileButtonList = new List<TileButton>();
        m_overTileButtonList = new List<TileButton>();
        m_underTileButtonList = new List<TileButton>();
        m_underObjectButtonList = new List<TileButton>();

        m_portalItemList = new List<EditorPortalItem>();
        m_LineToggleList = new List<Toggle>();
        m_lineToggleGroup = transform.Find("LineToggles").GetComponent<ToggleGroup>();

        m_rowField = transform.parent.Find("RowColPanel/MainPanel/InputField0").GetComponent<TMP_InputField>();
        m_colField = transform.parent.Find("RowColPanel/MainPanel/InputField1").GetComponent<TMP_InputField>();

        m_wrapperToggle = transform.parent.Find("RowColPanel/MainPanel/WrapperToggle").GetComponent<Toggle>();
        m_underToggle = transform.parent.Find("RowColPanel/MainPanel/UnderLayToggle").GetComponent<Toggle>();
        m_underlayObjectToggle = transform.parent.Find("RowColPanel/MainPanel/UObjectToggle").GetComponent<Toggle>();

        // One line toggle per possible column; all start hidden, and InitTiles shows the first
        // m_col of them.
        for(int i =0; i <m_kMaxColumn; ++i)
        {
            m_LineToggleList.Add(transform.Find("LineToggles/LineToggle ("+i+")").GetComponent<Toggle>());
            m_LineToggleList[i].gameObject.SetActive(false);
        }

        m_overPanelImage = m_overTileGrid.GetComponent<Image>();
        m_overPanelGroup = m_overTileGrid.GetComponent<CanvasGroup>();

        m_underPanelImage = m_underTileGrid.GetComponent<Image>();
        m_underPanelGroup = m_underTileGrid.GetComponent<CanvasGroup>();

        m_portalPanelImage = m_portalTileGrid.GetComponent<Image>();
        m_PortalPanelGroup = m_portalTileGrid.GetComponent<CanvasGroup>();

        createTiles();
    }

    /// <summary>
    /// Refreshes the size fields and destroys the current portal items. deleteList has to run
    /// before the next InitTiles because InitTiles appends new portal items and indexes them from
    /// zero.
    /// </summary>
    public void ReSetStageMain()
    {
        setInputField();
        deleteList();
    }

    void setInputField()
    {
        m_rowField.text = m_row.ToString();
        m_colField.text = m_col.ToString();
    }

    /// <summary>
    /// Builds 9 * 9 = 81 buttons for each of the four layers in the same nested order, so index k
    /// in one list matches index k in the others. The prefab is looked up from the scene's
    /// EditorPrefabBox for each instance.
    /// </summary>
    void createTiles()
    {
        for (int i = 0; i < m_kMaxColumn; ++i)
        {
            for (int j = 0; j < m_kMaxColumn; ++j)
            {
                GameObject temp = GameObject.Instantiate(GameObject.FindObjectOfType<EditorPrefabBox>().TileButton);
                temp.transform.SetParent(m_tileGrid.transform, false);
                temp.transform.localScale = new Vector3(0.385f, 0.385f, 1.0f);
                m_tileButtonList.Add(temp.GetComponent<TileButton>());

                GameObject tempOver = GameObject.Instantiate(GameObject.FindObjectOfType<EditorPrefabBox>().TileButton);
                tempOver.transform.SetParent(m_overTileGrid.transform, false);
                tempOver.transform.localScale = new Vector3(0.385f, 0.385f, 1.0f);
                m_overTileButtonList.Add(tempOver.GetComponent<TileButton>());

                GameObject tempUnder = GameObject.Instantiate(GameObject.FindObjectOfType<EditorPrefabBox>().TileButton);
                tempUnder.transform.SetParent(m_underTileGrid.transform, false);
                tempUnder.transform.localScale = new Vector3(0.385f, 0.385f, 1.0f);
                m_underTileButtonList.Add(tempUnder.GetComponent<TileButton>());

                GameObject tempObject = GameObject.Instantiate(GameObject.FindObjectOfType<EditorPrefabBox>().TileButton);
                tempObject.transform.SetParent(m_underObjectGrid.transform, false);
                tempObject.transform.localScale = new Vector3(0.385f, 0.385f, 1.0f);
                m_underObjectButtonList.Add(tempObject.GetComponent<TileButton>());
            }
        }
    }

    /// <summary>
    /// Lays out the board from a spec, or an empty board of the current m_row by m_col when sSpec
    /// is null. The highest index written is row * col - 1, so that product must stay at or under
    /// the 81 pooled buttons per layer. Wrapper and underlay toggles end up on only when some cell
    /// in the spec carries such a tile.
    /// </summary>
    public void InitTiles(StageSpec sSpec)
    {
#region INIT INPUT
        if (sSpec != null)
        {
            m_row = sSpec.Row;
            m_col = sSpec.Column;
            setInputField();
        }
        
        // Every pooled button is hidden first so that cells outside a smaller new board are not
        // left showing.
        foreach(var tb in m_tileButtonList)
            tb.gameObject.SetActive(false);

        foreach(var tb in m_overTileButtonList)
            tb.gameObject.SetActive(false);

        foreach(var tb in m_underTileButtonList)
            tb.gameObject.SetActive(false);

        foreach(var tb in m_underObjectButtonList)
            tb.gameObject.SetActive(false);

        // The grids use a column-count constraint, so m_col buttons per row lays out the active
        // buttons as the board.
        m_tileGrid.constraintCount = m_col;
        m_overTileGrid.constraintCount = m_col;
        m_underTileGrid.constraintCount = m_col;
        m_portalTileGrid.constraintCount = m_col;
        m_underObjectGrid.constraintCount = m_col;
        #endregion
        TileKind tKind;
        TileInfo info;

        bool isWrapperOn = false;
        bool isUnderOn = false;
        bool isUnderObjectOn = false;

        for (int i = 0; i < m_row; i++)
        {
            for(int j =0; j < m_col; ++j)
            {
                m_tileButtonList[i * m_col + j].gameObject.SetActive(true);
                m_overTileButtonList[i * m_col + j].gameObject.SetActive(true);
                m_underTileButtonList[i * m_col + j].gameObject.SetActive(true);
                m_underObjectButtonList[i * m_col + j].gameObject.SetActive(true);

                // One portal item is created per cell as an empty IN slot with ID -1. Portals from
                // the spec later overwrite the matching slot by the same row-major index.
                GameObject temp = GameObject.Instantiate(GameObject.FindObjectOfType<EditorPrefabBox>().EditorPortalItem);
                temp.transform.SetParent(m_portalTileGrid.transform, false);
                temp.transform.localScale = Vector3.one;
                m_portalItemList.Add(temp.GetComponent<EditorPortalItem>());
                m_portalItemList[m_portalItemList.Count - 1].Initialize();
                m_portalItemList[m_portalItemList.Count - 1].SetPortalInfo(i, j, -1, Portal.Type.IN);

                if (sSpec != null)
                {
                    // Main tiles come straight from the spec; the other three layers start blank
                    // and only get tile info below when the spec holds a matching kind.
                    m_tileButtonList[i * m_col + j].Initialzie(i, j, false, EditorPanelType.kStageMainPanel);
                    m_tileButtonList[i * m_col + j].InitTileInfo(sSpec.GetTileInfoForEditor(i, j), EditorPanelType.kStageMainPanel);
                    
                    m_overTileButtonList[i * m_col + j].Initialzie(i, j, false, EditorPanelType.kOverMainPanel);
                    m_underTileButtonList[i * m_col + j].Initialzie(i, j, false, EditorPanelType.kUnderLayMainPanel);
                    m_underObjectButtonList[i * m_col + j].Initialzie(i, j, false, EditorPanelType.kUnderlayObjectPanel);
                    // Reset per cell so the conveyor portal check below only sees a kind set for
                    // this cell. Wrapper kinds never equal ConveyorBeltPortal, so only the
                    // underlay branch can trigger that check.
                    info = new TileInfo(0, 0, 0, 0);
                    byte count = 0;
                    tKind = sSpec.GetTileWrapper(i, j, out count);
                    // Only UpperlayerWrap and Fence are shown on the over layer; any other
                    // returned kind leaves the button blank.
                    if (tKind == TileKind.UpperlayerWrap || tKind == TileKind.Fence)
                    {
                        info.kind = (int)tKind;
                        info.count = count;
                        isWrapperOn = true;
                        m_overTileButtonList[i * m_col + j].InitTileInfo(info, EditorPanelType.kOverMainPanel);
                    }

                    count = 0;
                    tKind = sSpec.GetTileUnderlay(i, j, out count);
                    if (tKind == TileKind.UnderlayerBoard || tKind == TileKind.ConveyorBelt || tKind == TileKind.UnderlayerItemMaker || tKind == TileKind.ConveyorBeltPortal || tKind == TileKind.UnderlayerHoney)
                    {
                        info.kind = (int)tKind;
                        info.count = count;
                        isUnderOn = true;
                        m_underTileButtonList[i * m_col + j].InitTileInfo(info, EditorPanelType.kUnderLayMainPanel);
                    }

                    // A conveyor belt portal packs its portal ID in the tens of count, so count 23
                    // gives portal 2. Each such cell registers that ID with the conveyor portal
                    // manager and the editor's list.
                    if (info.kind == (int)TileKind.ConveyorBeltPortal)
                    {
                        int portalID = info.count / 10;
                        StageEditorConveyorPortalManager.Instance.InitPortal(portalID);
                        StageEditorManager.Instance.AddConveyorPortalListItem(portalID);
                    }
                }
                else
                {
                    // A new empty board passes true for main tiles and false for the other layers.
                    m_tileButtonList[i * m_col + j].Initialzie(i, j, true,EditorPanelType.kStageMainPanel);
                    m_overTileButtonList[i * m_col + j].Initialzie(i, j, false,EditorPanelType.kOverMainPanel);
                    m_underTileButtonList[i * m_col + j].Initialzie(i, j, false, EditorPanelType.kUnderLayMainPanel);
                    m_underObjectButtonList[i * m_col + j].Initialzie(i, j, false, EditorPanelType.kUnderlayObjectPanel);
                }
            }
            
            bool isActive = false;
            int lineCount = 0;
            // Shows the first m_col line toggles and hides the rest; with m_col 6, toggles 0 to 5
            // show and 6 to 8 hide.
            foreach(var tt in m_LineToggleList)
            {
                isActive = lineCount < m_col ? true : false;
                tt.gameObject.SetActive(isActive);
                ++lineCount;
            }
        }

        if (sSpec != null)
        {
            if(sSpec.PortalList != null)
            {
                // The spec's portal list becomes the portal manager's current list. Each portal's
                // row, column, ID and type are then written onto the portal item at row * m_col +
                // column.
                StageEditorPortalManager.Instance.setCurrentStagePortalList(sSpec.PortalList);
                foreach (var item in sSpec.PortalList)
                {
                    int index = item.Row * m_col + item.Column;
                    m_portalItemList[index].SetPortalInfo(item.Row, item.Column, item.ID, item.PortalType);
                    StageEditorManager.Instance.AddPortalList(item.ID);
                }
                StageEditorManager.Instance.OnPortalItem();
            }
            else
            {
                StageEditorPortalManager.Instance.setCurrentStagePortalList(null);
            }

            if(sSpec.UnderlayObjectDatas != null)
            {
                // Underlay objects store size and sprite in the cell's color and count, the
                // reverse of the mapping in SetUnderlayObject. Every cell of each rectangle, both
                // bounds included, gets the same info.
                info = new TileInfo();
                foreach(var udata in sSpec.UnderlayObjectDatas)
                {
                    info.color  = udata.SizeID;
                    info.count  = (byte)udata.SpriteID;
                    info.kind   = (int)TileKind.UnderlayerObject;

                    isUnderObjectOn = true;
                    for(int row = udata.TopLeftRow; row <= udata.BottomRightRow; ++row)
                    {
                        for(int col = udata.TopLeftColumn; col <= udata.BottomRightColumn; ++col)
                        {
                              m_underObjectButtonList[row * m_col + col].InitTileInfo(info, EditorPanelType.kUnderlayObjectPanel);
                        }
                    }
                }
            }
        }
        else if(StageEditorManager.Instance.CurrentStageSpec != null)
        {
            // Laying out an empty board while a spec is loaded drops that spec's multi-tiles,
            // underlay objects and portal list, since no cell shows them any more.
            StageEditorManager.Instance.CurrentStageSpec.MultiTiles = null;
            StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas = null;
            StageEditorPortalManager.Instance.setCurrentStagePortalList(null);
        }

        #region TOOLS
        // The toggles and their panels are set a frame later through the coroutines below, while
        // the grid interactability call runs at once.
        StartCoroutine(ActiveWrapper(isWrapperOn));
        StartCoroutine(ActiveUnderLay(isUnderOn));
        SetPortalGridInteractable(false);
        #endregion
    }

    /// <summary>
    /// Runs each button's main click handler across a whole layer, filling it with whatever that
    /// handler applies. Panel types other than the three listed do nothing.
    /// </summary>
    public void FillTileList(EditorPanelType eType)
    {
        switch(eType)
        {
            case EditorPanelType.kStageMainPanel:
                {
                    foreach(var item in m_tileButtonList)
                        item.OnClickMainButton();
                }
                break;
            case EditorPanelType.kOverMainPanel:
                {
                    foreach(var temp in m_overTileButtonList)
                        temp.OnClickMainButton();
                }
                break;
            case EditorPanelType.kUnderLayMainPanel:
                {
                    foreach(var temp in m_underTileButtonList)
                        temp.OnClickMainButton();
                }
                break;
        }
    }

    /// <summary>
    /// Each Active coroutine waits one frame before changing state. The toggle variants then call
    /// their OnChange handler directly, so the panel is updated even when isOn already held the
    /// value and the toggle raises no change event.
    /// </summary>
    public IEnumerator ActivePortal(bool isActive)
    {
        yield return null;
        m_PortalPanelGroup.interactable = isActive;
        m_PortalPanelGroup.blocksRaycasts = isActive;
    }

    public IEnumerator ActiveWrapper(bool isActive)
    {
        yield return null;
        m_wrapperToggle.isOn = isActive;
        OnChangeWrapper(isActive);
    }

    public IEnumerator ActiveUnderLay(bool isActive)
    {
        yield return null;
        m_underToggle.isOn = isActive;
        OnChangeUnderLay(isActive);
    }

    public IEnumerator ActiveUnderlayObject(bool isActive)
    {
        yield return null;
        m_underlayObjectToggle.isOn = isActive;
        OnChangeUnderlayObject(isActive);
    }

    /// <summary>
    /// Destroys every portal item and empties the list, then resets the editor's portal and
    /// conveyor portal lists so none keep IDs of destroyed items.
    /// </summary>
    void deleteList()
    {
        foreach(EditorPortalItem item in m_portalItemList)
            Destroy(item.gameObject);

        StageEditorManager.Instance.ClearPortalList();
        m_portalItemList.Clear();
        StageEditorConveyorPortalManager.Instance.ResetPortal();
        StageEditorManager.Instance.ClearConveyorPortalItem();
    }

    /// <summary>
    /// Writes the board into the spec. It returns false, leaving the spec unchanged, when either
    /// size is below 3 or differs from the board last laid out. int.Parse throws if a field is not a whole number.
    /// </summary>
    public bool SaveMainStage(StageSpec sSpec)
    {
        int fieldRow = int.Parse(m_rowField.text);
        int fieldCol = int.Parse(m_colField.text);
        if (fieldRow != m_row || fieldCol != m_col)
            return false;

        if (m_row < 3 || m_col < 3)
            return false;

        // ROW/COL
        sSpec.Row = m_row;
        sSpec.Column = m_col;

        // MAIN TILE
        sSpec.TileKindPreset = new byte[m_row * m_col];
        sSpec.TileColorPreset = new byte[m_row * m_col];
        sSpec.TileCountPreset = new byte[m_row * m_col];

        #region WRAPPER
        // flag stays true while every over button is none. The wrapper arrays are then left null
        // rather than filled with zeros, and the underlay block below does the same.
        bool flag = true;
        sSpec.TileWrapperPreset = null;
        sSpec.TileWrapperCountPreset = null;
        foreach(var tb in m_overTileButtonList)
        {
            if(tb.m_tileInfo.kind != (int)TileKind.none)
            {
                flag = false;
                break;
            }
        }

        if(!flag)
        {
            sSpec.TileWrapperPreset = new byte[m_row * m_col];
            sSpec.TileWrapperCountPreset = new byte[m_row * m_col];
            // Arrays are row-major like the pools: on a 4 by 5 board, cell (2, 3) is entry 2 * 5 +
            // 3 = 13. Kinds are cast to byte.
            for(int i =0 ; i < m_row * m_col; ++i)
            {
                sSpec.TileWrapperPreset[i] = (byte)m_overTileButtonList[i].m_tileInfo.kind;
                sSpec.TileWrapperCountPreset[i] = m_overTileButtonList[i].m_tileInfo.count;
            }
        }
        #endregion

        #region UNDERLAY
        flag = true;
        sSpec.TileUnderlayPreset = null;
        sSpec.TileUnderlayCountPreset = null;
        foreach (var tb in m_underTileButtonList)
        {
            if (tb.m_tileInfo.kind != (int)TileKind.none)
            {
                flag = false;
                break;
            }
        }

        if (!flag)
        {
            sSpec.TileUnderlayPreset = new byte[m_row * m_col];
            sSpec.TileUnderlayCountPreset = new byte[m_row * m_col];
            for (int i = 0; i < m_row * m_col; ++i)
            {
                sSpec.TileUnderlayPreset[i] = (byte)m_underTileButtonList[i].m_tileInfo.kind;
                sSpec.TileUnderlayCountPreset[i] = m_underTileButtonList[i].m_tileInfo.count;
            }
        }
        #endregion

        #region MAIN TILE INFO
        // Main tile arrays are always written, one byte each for kind, color and count.
        for (int i = 0; i < m_row * m_col; ++i)
        {
            sSpec.TileKindPreset[i] = (byte)m_tileButtonList[i].m_tileInfo.kind;
            sSpec.TileColorPreset[i] = (byte)m_tileButtonList[i].m_tileInfo.color;
            sSpec.TileCountPreset[i] = (byte)m_tileButtonList[i].m_tileInfo.count;
        }
#endregion

        // Empty multi-tile and underlay-object lists are stored as null.
        if(sSpec.MultiTiles != null && sSpec.MultiTiles.Count == 0)
            sSpec.MultiTiles = null;

        if (sSpec.UnderlayObjectDatas != null && sSpec.UnderlayObjectDatas.Count == 0)
            sSpec.UnderlayObjectDatas = null;

        return true;
    }

    /// <summary>
    /// Takes the size from the input fields, where int.Parse throws on anything but a whole number.
    /// It then clears the portal items and the portal manager's list and lays out an empty board.
    /// </summary>
    public void OnClickCreateButton()
    {
        deleteList();

        m_row = int.Parse(m_rowField.text);
        m_col = int.Parse(m_colField.text);

        m_tileGrid.constraintCount = m_row;
        m_overTileGrid.constraintCount = m_row;
        m_underTileGrid.constraintCount = m_row;

        StageEditorPortalManager.Instance.ClearPortalList();

        InitTiles(null);
    }

    /// <summary>
    /// Enables input on the over grid only while wrapper editing is on, and shows its red backing
    /// fully opaque or fully transparent to match.
    /// </summary>
    public void OnChangeWrapper(bool isOn)
    {
        m_overPanelGroup.interactable = isOn;
        m_overPanelGroup.blocksRaycasts = isOn;
        StageEditorManager.Instance.UpdateCurrentTile();
        m_overPanelImage.color = isOn ? new Color(1, 0, 0, 1) : new Color(1, 0, 0, 0);
    }
    
    /// <summary>
    /// Does the same for the underlay grid, with a blue backing.
    /// </summary>
    public void OnChangeUnderLay(bool isOn)
    {
        m_underPanelGroup.interactable = isOn;
        m_underPanelGroup.blocksRaycasts = isOn;
        StageEditorManager.Instance.UpdateCurrentTile();
        m_underPanelImage.color = isOn ? new Color(0, 0, 1, 1) : new Color(0, 0, 1, 0);
    }

    /// <summary>
    /// Shows the underlay object grid and hides the main, over and portal grids; the underlay grid
    /// is left as it is.
    /// </summary>
    public void OnChangeUnderlayObject(bool isOn)
    {
        m_underObjectGrid.gameObject.SetActive(isOn);
        m_overTileGrid.gameObject.SetActive(!isOn);
        m_portalTileGrid.gameObject.SetActive(!isOn);
        m_tileGrid.gameObject.SetActive(!isOn);
        
        StageEditorManager.Instance.UpdateCurrentTile();
    }

    /// <summary>
    /// Image and CanvasGroup on each layer grid, taken in Initialize; the CanvasGroup gates clicks
    /// and the Image tints the layer.
    /// </summary>
    Image m_overPanelImage;
    CanvasGroup m_overPanelGroup;
    Image m_portalPanelImage;
    CanvasGroup m_PortalPanelGroup;
    Image m_underPanelImage;
    CanvasGroup m_underPanelGroup;

    List<EditorPortalItem> m_portalItemList;

    List<Toggle> m_LineToggleList;
    ToggleGroup m_lineToggleGroup;
    /// <summary>
    /// Side length of the pooled board: 9 by 9 buttons per layer and 9 line toggles.
    /// </summary>
    const int m_kMaxColumn = 9;

    public void SetPortalGridInteractable(bool isOn)
    {
        m_overPanelGroup.interactable = isOn;
        m_overPanelGroup.blocksRaycasts = isOn;
    }

    /// <summary>
    /// Disables the IN side on the item whose m_InId matches and the OUT side on the item whose
    /// m_OutId matches. If either is absent, Find returns null and the call throws.
    /// </summary>
    public void DisablePortalItem(int id)
    {
        m_portalItemList.Find(x => x.m_InId == id).DisableItem(Portal.Type.IN);
        m_portalItemList.Find(x => x.m_OutId == id).DisableItem(Portal.Type.OUT);
    }

    /// <summary>
    /// These queries read the active board with the same row-major index; row and col must lie
    /// inside the current board.
    /// </summary>
    public bool CheckOverlayNoneButton(int row, int col)
    {
        return m_overTileButtonList[(m_col * row) + col].m_tileInfo.kind == (int)TileKind.none;
    }

    public bool CheckUnderlayNoneButton(int row, int col)
    {
        return m_underTileButtonList[(m_col * row) + col].m_tileInfo.kind == (int)TileKind.none;
    }

    public bool IsMainTileNone(int row, int col)
    {
        return m_tileButtonList[(m_col * row) + col].m_tileInfo.kind == (int)TileKind.none;
    }

    public bool CheckUnderlayType(int row, int col, TileKind kind)
    {
        if(m_underTileButtonList[(m_col * row) + col].m_tileInfo.kind == (int)kind)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears every underlay conveyor portal cell whose count encodes portalID in its tens, and
    /// resets its sprite tint to white.
    /// </summary>
    public void RemoveConveyorPortal(int portalID)
    {
        foreach(TileButton tButton in m_underTileButtonList)
        {
            if(tButton.m_tileInfo.kind == (int)TileKind.ConveyorBeltPortal && (tButton.m_tileInfo.count / 10) == portalID)
            {
                tButton.InitTileInfo(new TileInfo(0,0,0,0), EditorPanelType.kInvalid);
                tButton.m_tileView.GetComponentInChildren<SpriteRenderer>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Registers the row and column fields with the editor's input-field navigation, row first.
    /// </summary>
    public void SetInputfieldNavi()
    {
        StageEditorManager.Instance.InputFieldNavi.AddSelectTablList(m_rowField.gameObject);
        StageEditorManager.Instance.InputFieldNavi.AddSelectTablList(m_colField.gameObject);
    }

    /// <summary>
    /// When a line toggle turns on, the first active toggle in the group is taken and its position
    /// in m_LineToggleList is passed as the line index. For example, the fourth toggle opens the
    /// line block panel for index 3 at that toggle's local position.
    /// </summary>
    public void OnChangeToggle(bool isOn)
    {
        if(isOn)
        {
            IEnumerator<Toggle> enumerator = m_lineToggleGroup.ActiveToggles().GetEnumerator();
            enumerator.MoveNext();
            Toggle temp = enumerator.Current;
            int count = m_LineToggleList.FindIndex(x => x == temp);
            StageEditorManager.Instance.LineBlockPanel.Open(count, temp.transform.localPosition);
        }
        else
        {
            StageEditorManager.Instance.LineBlockPanel.CloseByToggle();
        }
    }

    public void DisableToggles()
    {
        foreach(Toggle temp in m_LineToggleList)
        {
            temp.isOn = false;
        }
    }

    /// <summary>
    /// Removes the multi-tile rectangle covering the clicked button and resets its cells to the
    /// editor's current tile info. The remaining rectangles are renumbered in list order and each
    /// cell's count is rewritten to its rectangle's new ID, because SetMultiTiles stores the ID in
    /// count. With IDs 0, 1 and 2, removing 1 turns ID 2 into 1 and its cells' count into 1. If no
    /// rectangle covers the button, Find returns null and the loop throws.
    /// </summary>
    public void RemoveMultiTiles(TileButton tButton)
    {
        ProtoBufClientData.MultiTile mTile = StageEditorManager.Instance.CurrentStageSpec.MultiTiles.Find(x => x.TopLeftRow <= tButton.m_tileView.row && x.BottomRightRow >= tButton.m_tileView.row && x.BottomRightColumn >= tButton.m_tileView.column && x.TopLeftColumn <= tButton.m_tileView.column);
        TileInfo nTileInfo = StageEditorManager.Instance.CurrrentTileInfo;
        // The copy zeroes the fourth value; count is then set back from the current tile info for
        // each cell.
        TileInfo mTileInfo = new TileInfo(nTileInfo.kind, nTileInfo.color, nTileInfo.count, 0);
        for(int row = mTile.TopLeftRow; row <= mTile.BottomRightRow; ++row)
        {
            for(int col = mTile.TopLeftColumn; col <= mTile.BottomRightColumn; ++col)
            {
                m_tileButtonList[row * m_col + col].InitTileInfo(mTileInfo, EditorPanelType.kStageMainPanel);
                m_tileButtonList[row * m_col + col].m_tileInfo.count = nTileInfo.count;
            }
        }
        StageEditorManager.Instance.CurrentStageSpec.MultiTiles.Remove(mTile);
        for (int i = 0; i < StageEditorManager.Instance.CurrentStageSpec.MultiTiles.Count; ++i)
        {
            StageEditorManager.Instance.CurrentStageSpec.MultiTiles[i].ID = i;
            ProtoBufClientData.MultiTile temp = StageEditorManager.Instance.CurrentStageSpec.MultiTiles[i];
            for (int row = temp.TopLeftRow; row <= temp.BottomRightRow; ++row)
            {
                for (int col = temp.TopLeftColumn; col <= temp.BottomRightColumn; ++col)
                {
                    m_tileButtonList[row * m_col + col].m_tileInfo.count = (byte)i;
                }
            }
        }
    }

    /// <summary>
    /// Adds a multi-tile whose top-left is the given cell and whose size comes from
    /// Tile.GetMultiTileRowColumn for the tile kind, so a 2 by 2 kind at (2, 3) spans to (3, 4).
    /// The new ID is the list's current count, and that ID replaces the count in tInfo before every
    /// covered main cell is set, while the rectangle keeps the original count. A kind with no
    /// multi-tile size returns before anything is added, though a null list has already been
    /// replaced by an empty one. No bounds are tested here; CheckMultiTiles does that.
    /// </summary>
    public void SetMultiTiles(TileInfo tInfo, TileView tView)
    {
        if (StageEditorManager.Instance.CurrentStageSpec.MultiTiles == null)
        {
            StageEditorManager.Instance.CurrentStageSpec.MultiTiles = new List<ProtoBufClientData.MultiTile>();
        }
        MultiTile mTile = new MultiTile();
        mTile.Count = tInfo.count;
        mTile.ID = StageEditorManager.Instance.CurrentStageSpec.MultiTiles.Count;
        mTile.TopLeftRow = tView.row;
        mTile.TopLeftColumn = tView.column;
        int row = 0;
        int col = 0;
        if (!Tile.GetMultiTileRowColumn((TileKind)tInfo.kind, out row, out col))
            return;
        mTile.BottomRightRow = tView.row + row - 1;
        mTile.BottomRightColumn = tView.column + col - 1;
        StageEditorManager.Instance.CurrentStageSpec.MultiTiles.Add(mTile.ProtoBufData);
        tInfo.count = (byte)mTile.ID;
        for (int i = tView.row; i < tView.row + row; ++i)
        {
            for (int j = tView.column; j < tView.column + col; ++j)
            {
                StageEditorManager.Instance.StageMain.m_tileButtonList[i * m_col + j].SetMainTileInfo(tInfo, StageEditorManager.Instance.CurrentTileView);
            }
        }
    }

    /// <summary>
    /// Returns true only when the kind has a multi-tile size, the rectangle stays on the board and
    /// no covered cell already holds a multi-tile kind. On a 9-row board, a height-3 tile at row 7
    /// fails because 7 + 3 = 10 exceeds 9.
    /// </summary>
    public bool CheckMultiTiles(TileInfo tInfo, TileView tView)
    {
        int row = 0;
        int col = 0;
        if (!Tile.GetMultiTileRowColumn((TileKind)tInfo.kind, out row, out col))
            return false;
        if (tView.row + row > m_row || tView.column + col > m_col)
            return false;
        for (int i = tView.row; i < tView.row + row; ++i)
        {
            for (int j = tView.column; j < tView.column + col; ++j)
            {
                if (Tile.IsMultiTile((TileKind)m_tileButtonList[i * m_col + j].m_tileInfo.kind))
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Removes the underlay object covering the clicked button, blanks its cells and renumbers the
    /// remaining objects' IDs in list order. The cells need no ID rewrite because they hold the
    /// sprite in count, not the ID.
    /// </summary>
    public void RemoveUnderlayObject(TileButton tButton)
    {
        UnderlayObjectData mTile = StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas.Find(x => x.TopLeftRow <= tButton.m_tileView.row && x.BottomRightRow >= tButton.m_tileView.row && x.BottomRightColumn >= tButton.m_tileView.column && x.TopLeftColumn <= tButton.m_tileView.column);
        TileInfo mTileInfo = new TileInfo(0, 0, 0, 0);

        for (int row = mTile.TopLeftRow; row <= mTile.BottomRightRow; ++row)
        {
            for (int col = mTile.TopLeftColumn; col <= mTile.BottomRightColumn; ++col)
            {
                m_underObjectButtonList[row * m_col + col].InitTileInfo(mTileInfo, EditorPanelType.kStageMainPanel);
                m_underObjectButtonList[row * m_col + col].m_tileInfo.count = 0;
            }
        }

        StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas.Remove(mTile);

        for (int i = 0; i < StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas.Count; ++i)
        {
            StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas[i].ID = i;
        }
    }

    /// <summary>
    /// Records an underlay object with its sprite taken from count and its size from color. The
    /// size in cells comes from EditorUnderlayObjectHelper for that color, and an unknown size
    /// returns before anything is added. Its ID is the list count at insertion, and
    /// CheckUnderlayObject is the place where bounds are tested.
    /// </summary>
    public void SetUnderlayObject(TileInfo tInfo, TileView tView)
    {
        if (StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas == null)
        {
            StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas = new List<UnderlayObjectData>();
        }

        UnderlayObjectData mTile = new UnderlayObjectData();
        mTile.SpriteID = tInfo.count;
        mTile.SizeID = tInfo.color;
        mTile.ID = StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas.Count;
        mTile.TopLeftRow = tView.row;
        mTile.TopLeftColumn = tView.column;
        int row = 0;
        int col = 0;
        if (!EditorUnderlayObjectHelper.GetObjectTileSize((TileColorInfo)tInfo.color, out row, out col))
            return;
        mTile.BottomRightRow = tView.row + row - 1;
        mTile.BottomRightColumn = tView.column + col - 1;
        StageEditorManager.Instance.CurrentStageSpec.UnderlayObjectDatas.Add(mTile);
        for (int i = tView.row; i < tView.row + row; ++i)
        {
            for (int j = tView.column; j < tView.column + col; ++j)
            {
                m_underObjectButtonList[i * m_col + j].SetMainTileInfo(tInfo, StageEditorManager.Instance.CurrentTileView);
            }
        }
    }

    /// <summary>
    /// Allows a placement only inside the board and over cells whose main tile is not empty, that
    /// hold no underlay object yet and whose underlay is not UnderBWall.
    /// </summary>
    public bool CheckUnderlayObject(int rowSize, int columnSize, TileView tView)
    {
        if (tView.row + rowSize > m_row || tView.column + columnSize > m_col)
            return false;
        for(int i = tView.row; i < tView.row + rowSize; ++i)
        {
            for(int j = tView.column; j < tView.column + columnSize; ++j)
            {
                if (m_tileButtonList[i * m_col + j].m_tileInfo.kind == (int)TileKind.none || 
                    m_underObjectButtonList[i * m_col + j].m_tileInfo.kind == (int)TileKind.UnderlayerObject ||
                    m_underTileButtonList[i * m_col + j].m_tileInfo.kind == (int)TileKind.UnderBWall)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Resets the tint of every underlay cell view to white, including pooled cells outside the
    /// board.
    /// </summary>
    public void ResetUnderlayViewColor()
    {
        foreach (TileButton tButton in m_underTileButtonList)
        {
            tButton.m_tileView.SetColor(Color.white);
        }
    }
}
