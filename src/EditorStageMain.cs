/*
 * Builds, rebuilds and saves a grid of tile buttons for a stage editor. Initialize must run first,
 * because it finds the grid and the row and column input fields. InitTiles fills the grid either
 * from a loaded StageSpec or as fresh tiles at the current size. OnClickCreateButton rebuilds the
 * grid from the typed size, and SaveMainStage writes each tile's data back into a StageSpec.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class EditorStageMain : MonoBehaviour
{
    /// <summary>
    /// Tiles are stored in row-major order, so index = i * m_col + j. For example, row 1, column 2
    /// of a 4-column grid is index 6.
    /// </summary>
    private List<TileButton> m_tileButtonList;
    private GridLayoutGroup m_tileGrid;
    public List<TileButton> TileButtonList
    {
        get { return m_tileButtonList; }
    }

    private TMP_InputField m_rowField;
    private TMP_InputField m_colField;
    private int m_row;
    private int m_col;

    public void Initialize()
    {
        // These lookups use paths relative to this object and its parent, so the scene hierarchy
        // must match them.
        m_tileGrid = transform.Find("MainPanel").GetComponent<GridLayoutGroup>();
        m_tileButtonList = new List<TileButton>();
        m_rowField = transform.parent.Find("RowColPanel/MainPanel/InputField0").GetComponent<TMP_InputField>();
        m_colField = transform.parent.Find("RowColPanel/MainPanel/InputField1").GetComponent<TMP_InputField>();
    }

    public void ReSetStageMain()
    {
        // The fields are refilled with the last stored size before the tiles are removed.
        setInputField();
        deleteList();
    }

    void setInputField()
    {
        m_rowField.text = m_row.ToString();
        m_colField.text = m_col.ToString();
    }

    public void InitTiles(StageSpec sSpec)
    {
        // 파일에서 읽어온 데이터.
        if (sSpec != null)
        {
            m_row = sSpec.Row;
            m_col = sSpec.Column;
            setInputField();
        }

        // The layout wraps after m_col cells, which keeps each visual row in step with the i loop.
        m_tileGrid.constraintCount = m_col;

        for (int i = 0; i < m_row; i++)
        {
            for (int j = 0; j < m_col; j++)
            {
                // Each tile searches the scene again, so an EditorPrefabBox must exist there.
                GameObject newTile = Instantiate(FindObjectOfType<EditorPrefabBox>().TileButton);
                newTile.transform.SetParent(m_tileGrid.transform);

                m_tileButtonList.Add(newTile.GetComponent<TileButton>());
                if (sSpec != null)
                {
                    // Loaded tiles are passed false and then their stored tile info, while new
                    // tiles are passed true.
                    m_tileButtonList[m_tileButtonList.Count - 1].Initialzie(i, j, false, EditorPanelType.kStageMainPanel);
                    m_tileButtonList[m_tileButtonList.Count - 1].InitTileInfo(sSpec.GetTileInfoForEditor(i, j), EditorPanelType.kInvalid);
                }
                else
                {
                    m_tileButtonList[m_tileButtonList.Count - 1].Initialzie(i, j, true, EditorPanelType.kStageMainPanel);
                }
            }
        }
    }

    public void OnClickCreateButton()
    {
        // Empty or non-numeric field text leaves the current grid untouched.
        if (!int.TryParse(m_rowField.text, out int row) || !int.TryParse(m_colField.text, out int col))
        {
            return;
        }
        // Old tiles are destroyed only after both fields parse.
        deleteList();
        m_row = row;
        m_col = col;

        m_tileGrid.constraintCount = m_row;
        // Instantiate TileButton
        InitTiles(null);
    }

    private void deleteList()
    {
        foreach (TileButton item in m_tileButtonList)
        {
            // Destroy takes effect at the end of the frame, but the list is emptied at once.
            Destroy(item.gameObject);
        }
        m_tileButtonList.Clear();
    }

    public bool SaveMainStage(StageSpec sSpec)
    {
        // The fields are read again, so an edited but unbuilt size is what gets checked below.
        m_row = int.Parse(m_rowField.text);
        m_col = int.Parse(m_colField.text);

        // 행, 열이 3 미만이면 저장하지 않는다.
        if (m_row < 3 || m_col < 3)
        {
            return false;
        }

        // The built grid must match the entered size.
        if (m_tileButtonList.Count != m_row * m_col)
        {
            return false;
        }

        sSpec.Row = m_row;
        sSpec.Column = m_col;
        sSpec.TileKindPreset = new byte[m_row * m_col];
        sSpec.TileColorPreset = new byte[m_row * m_col];
        sSpec.TileCountPreset = new byte[m_row * m_col];

        // The flat index works only because the list order matches the row-major layout.
        for (int i = 0; i < m_row * m_col; i++)
        {
            sSpec.TileKindPreset[i] = (byte)m_tileButtonList[i].m_tileInfo.kind;
            sSpec.TileColorPreset[i] = (byte)m_tileButtonList[i].m_tileInfo.color;
            sSpec.TileCountPreset[i] = m_tileButtonList[i].m_tileInfo.count;
        }
        return true;
    }

}
