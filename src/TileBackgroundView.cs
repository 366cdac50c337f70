/*
 * Draws a TileBackground as a pool of child sprite objects under this component, one per grid cell
 * plus a one-cell border on every side. Start pre-creates part of the pool, and each Refresh grows
 * it as needed. Refresh walks the children alongside the cells, asks the grid for each cell's
 * shape and passes it to SetBackgroundSprite. That method maps the shape to an inspector-assigned
 * sprite. When the child has a Flower object, it uses CanFlowerBlooming to decide whether to show
 * a randomly chosen grass sprite. Stage size and positioning data come from the GameManager
 * singleton on each Refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileBackgroundView : MonoBehaviour
{
    public GameObject m_backgroundPrefab;

    public Sprite[] m_sprites;

    /// <summary>
    /// Each named sprite is drawn for the BackgroundTileType of the same name.
    /// </summary>
    public Sprite TL;
    public Sprite TR;
    public Sprite BL;
    public Sprite BR;
    public Sprite L;
    public Sprite R;
    public Sprite T;
    public Sprite B;
    public Sprite T_L;
    public Sprite T_R;
    public Sprite L_B;
    public Sprite B_R;
    public Sprite T_B;
    public Sprite L_R;
    public Sprite T_L_B;
    public Sprite L_B_R;
    public Sprite T_R_B;
    public Sprite L_T_R;
    public Sprite L_T_R_B;
    public Sprite TL_TR;
    public Sprite TL_R;
    public Sprite TL_B;
    public Sprite TL_BR;
    public Sprite TL_BL;
    public Sprite TR_L;
    public Sprite TR_BL;
    public Sprite TR_B;
    public Sprite TR_BR;
    public Sprite BL_T;
    public Sprite BL_R;
    public Sprite BL_BR;
    public Sprite BR_T;
    public Sprite BR_L;
    public Sprite TL_BL_BR;
    public Sprite TL_TR_BL;
    public Sprite TL_TR_BR;
    public Sprite TR_BL_BR;
    public Sprite TL_TR_BL_BR;
    public Sprite TL_TR_B;
    public Sprite TL_BL_R;
    public Sprite BL_BR_T;
    public Sprite TR_BR_L;
    public Sprite TL_R_B;
    public Sprite TR_L_B;
    public Sprite BL_T_R;
    public Sprite BR_T_L;

    public Sprite Fill;
    /// <summary>
    /// Fill1 and Fill2 alternate over solid cells in a checkerboard, selected through fillType.
    /// </summary>
    public Sprite Fill1;
    public Sprite Fill2;

    /// <summary>
    /// Candidate sprites for the optional Flower child, picked at random in SetBackgroundSprite.
    /// </summary>
    public Sprite TempGrass1;
    public Sprite TempGrass2;
    public Sprite TempGrass3;
    public Sprite TempGrass4;
    public Sprite TempGrass5;
    public Sprite TempGrass6;


    /// <summary>
    /// Pre-creates 81 inactive children, enough for a 7 x 7 grid plus its border ((7 + 2) * (7 + 2)
    /// = 81). Refresh adds more when the grid is larger.
    /// </summary>
    void Start()
    {
        for(int i = 0; i < 9 * 9; i++)
        {
            GameObject go = GameObject.Instantiate(m_backgroundPrefab);
            go.transform.SetParent(transform);
            go.SetActive(false);
        }
    }
    
    void Update()
    {
    }

    /// <summary>
    /// Children are matched to cells purely by sibling order, so the cell loop below consumes
    /// exactly one child per cell in the order the children are enumerated.
    /// </summary>
    public void Refresh(TileBackground m_tileBackground)
    {

        // Includes the border ring; for example, a 9 x 9 grid needs 11 * 11 = 121 children.
        int totalBackground = (m_tileBackground.Columns + 2) * (m_tileBackground.Rows + 2);

        // The pool only grows here; surplus children are hidden after the cell loop instead of
        // destroyed.
        while (transform.childCount < totalBackground)
        {
            GameObject go = GameObject.Instantiate(m_backgroundPrefab);
            go.transform.SetParent(transform);
        }

        IEnumerator enumerator = transform.GetEnumerator();

        // Cells run from -1 to Rows and from -1 to Columns, so the outer ring can show edge shapes
        // next to solid cells on the grid boundary.
        for (int r = -1; r < m_tileBackground.Rows + 1; r++)
        {
            for (int c = -1; c < m_tileBackground.Columns + 1; c++)
            {
                enumerator.MoveNext();
                Transform t = ((Transform)enumerator.Current);

                BackgroundTileType type = m_tileBackground.GetTileTypeAt(r, c);

                // Both branches activate the object; for an EMPTY cell, SetBackgroundSprite then
                // disables only its renderer.
                if (type == BackgroundTileType.EMPTY)
                {
                    t.gameObject.SetActive(true);
                    SetBackgroundSprite(t.gameObject, type,0, r, c);
                }
                else
                {
                    t.gameObject.SetActive(true);

                    // Picks the checkerboard variant, for example (2, 4) gives 0 and (2, 3) gives
                    // 1. Only Fill uses fillType, and Fill occurs only inside the grid where r and
                    // c are non-negative. So the negative remainder C# gives for -1 on the border
                    // never affects it.
                    if (r % 2 == c % 2)
                    {
                        SetBackgroundSprite(t.gameObject, type, 0, r, c);
                    }
                    else
                    {
                        SetBackgroundSprite(t.gameObject, type, 1, r, c);
                    }
                }

                // Position is recomputed on every Refresh from the stage values held by
                // GameManager and the cell's row and column.
                t.transform.localPosition = TileUtility.RowColumnToPosition(PelbeLor.Library.TMonoSingleton<GameManager>.Instance.CurrentStageRow, PelbeLor.Library.TMonoSingleton<GameManager>.Instance.CurrentStageColumn, PelbeLor.Library.TMonoSingleton<GameManager>.Instance.CurrentStageWidth, PelbeLor.Library.TMonoSingleton<GameManager>.Instance.CurrentStageHeight, r, c);
            }
        }

        // Hides pool children left over from Start or from a larger earlier grid.
        while (enumerator.MoveNext())
        {
            Transform t = ((Transform)enumerator.Current);
            t.gameObject.SetActive(false);
        }

    }

    // fillType : 0('1'),1('2')
    private void SetBackgroundSprite(GameObject go,BackgroundTileType type,int fillType,int row,int column)
    {
        // The renderer is re-enabled first because this reused object may have been disabled as an
        // EMPTY cell on an earlier Refresh.
        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();

        sr.enabled = true;

        if (type == BackgroundTileType.Fill)
        {
            if (fillType == 0)
            {
                sr.sprite = Fill1;
            }
            else
            {
                sr.sprite = Fill2;
            }

            // Filled cells get sorting order -1, placing them below renderers with higher orders
            // in the same sorting layer; the other branches leave the order unchanged.
            sr.sortingOrder = -1;
        }
        else if (type == BackgroundTileType.TL) sr.sprite = TL;
        else if (type == BackgroundTileType.TR) sr.sprite = TR;
        else if (type == BackgroundTileType.BL) sr.sprite = BL;
        else if (type == BackgroundTileType.BR) sr.sprite = BR;
        else if (type == BackgroundTileType.L) sr.sprite = L;
        else if (type == BackgroundTileType.R) sr.sprite = R;
        else if (type == BackgroundTileType.T) sr.sprite = T;
        else if (type == BackgroundTileType.B) sr.sprite = B;
        else if (type == BackgroundTileType.T_L) sr.sprite = T_L;
        else if (type == BackgroundTileType.T_R) sr.sprite = T_R;
        else if (type == BackgroundTileType.L_B) sr.sprite = L_B;
        else if (type == BackgroundTileType.B_R) sr.sprite = B_R;
        else if (type == BackgroundTileType.T_B) sr.sprite = T_B;
        else if (type == BackgroundTileType.L_R) sr.sprite = L_R;
        else if (type == BackgroundTileType.T_L_B) sr.sprite = T_L_B;
        else if (type == BackgroundTileType.L_B_R) sr.sprite = L_B_R;
        else if (type == BackgroundTileType.T_R_B) sr.sprite = T_R_B;
        else if (type == BackgroundTileType.L_T_R) sr.sprite = L_T_R;
        else if (type == BackgroundTileType.L_T_R_B) sr.sprite = L_T_R_B;
        else if (type == BackgroundTileType.TL_TR) sr.sprite = TL_TR;
        else if (type == BackgroundTileType.TL_R) sr.sprite = TL_R;
        else if (type == BackgroundTileType.TL_B) sr.sprite = TL_B;
        else if (type == BackgroundTileType.TL_BR) sr.sprite = TL_BR;
        else if (type == BackgroundTileType.TL_BL) sr.sprite = TL_BL;
        else if (type == BackgroundTileType.TR_L) sr.sprite = TR_L;
        else if (type == BackgroundTileType.TR_BL) sr.sprite = TR_BL;
        else if (type == BackgroundTileType.TR_B) sr.sprite = TR_B;
        else if (type == BackgroundTileType.TR_BR) sr.sprite = TR_BR;
        else if (type == BackgroundTileType.BL_T) sr.sprite = BL_T;
        else if (type == BackgroundTileType.BL_R) sr.sprite = BL_R;
        else if (type == BackgroundTileType.BL_BR) sr.sprite = BL_BR;
        else if (type == BackgroundTileType.BR_T) sr.sprite = BR_T;
        else if (type == BackgroundTileType.BR_L) sr.sprite = BR_L;
        else if (type == BackgroundTileType.TL_BL_BR) sr.sprite = TL_BL_BR;
        else if (type == BackgroundTileType.TL_TR_BL) sr.sprite = TL_TR_BL;
        else if (type == BackgroundTileType.TL_TR_BR) sr.sprite = TL_TR_BR;
        else if (type == BackgroundTileType.TR_BL_BR) sr.sprite = TR_BL_BR;
        else if (type == BackgroundTileType.TL_TR_BL_BR) sr.sprite = TL_TR_BL_BR;
        else if (type == BackgroundTileType.TL_TR_B) sr.sprite = TL_TR_B;
        else if (type == BackgroundTileType.TL_BL_R) sr.sprite = TL_BL_R;
        else if (type == BackgroundTileType.BL_BR_T) sr.sprite = BL_BR_T;
        else if (type == BackgroundTileType.TR_BR_L) sr.sprite = TR_BR_L;
        else if (type == BackgroundTileType.TL_R_B) sr.sprite = TL_R_B;
        else if (type == BackgroundTileType.TR_L_B) sr.sprite = TR_L_B;
        else if (type == BackgroundTileType.BL_T_R) sr.sprite = BL_T_R;
        else if (type == BackgroundTileType.BR_T_L) sr.sprite = BR_T_L;
        else
        {
            // EMPTY and any unlisted type end here with nothing drawn for the cell itself, but the
            // Flower child is still considered below.
            sr.sprite = null;
            sr.enabled = false;
        }

        // Looked up by name on every call; objects without a child named Flower skip flower
        // handling entirely.
        Transform flower = go.transform.Find("Flower");

        if (flower != null)
        {
            // 불감 존재하는 곳인지, 다른 타일에 가려져서 보여선 안되는지 체크
            if(CanFlowerBlooming(row,column,type) == false)
            {
                flower.gameObject.SetActive(false);
                return;
            }

            SpriteRenderer fsr = flower.GetComponent<SpriteRenderer>();

            flower.gameObject.SetActive(true);

            // Random.Range with int arguments excludes the upper bound, giving 0 to 13. TempGrass1
            // to TempGrass4 each come up 1 time in 14, and TempGrass5 and TempGrass6 each 5 in 14.
            int r = Random.Range(0, 14);

            if (r == 0)
            {
                fsr.sprite = TempGrass1;
            }
            else if (r == 1)
            {
                fsr.sprite = TempGrass2;
            }
            else if (r == 2)
            {
                fsr.sprite = TempGrass3;
            }
            else if (r == 3)
            {
                fsr.sprite = TempGrass4;
            }
            else if (4 <= r && r <= 8)
            {
                fsr.sprite = TempGrass5;
            }
            else if (9 <= r && r <= 13)
            {
                fsr.sprite = TempGrass6;
            }
            else
            {
                flower.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Decides whether a cell may show a flower. Any non-Fill type can pass, including EMPTY, so
    /// flowers can appear on open cells and in the border ring.
    /// </summary>
    private bool CanFlowerBlooming(int row, int column, BackgroundTileType type)
    {
        // 맨 윗줄, 맨 아래줄은 100% 다른 타일에 가려짐      
        if (PelbeLor.Library.TMonoSingleton<GameManager>.Instance.CurrentStageRow == 9)
        {
            // When the stage row count is 9, border rows -1 and 9 are rejected; other stage sizes
            // leave their border rows eligible.
            if (row == -1 || row == 9)
            {
                return false;
            }
        }

        if(PelbeLor.Library.TMonoSingleton<GameManager>.Instance.CurrentStageColumn == 9)
        {
            if (column == -1 || column == 9)
            {
                return false;
            }
        }

        //체스판 처럼 번갈아 나오게 -> 짝,홀 동시에 0이 아니라면 다른 타일에 가려지는 것
        if (Mathf.Abs(row) % 2 == Mathf.Abs(column) % 2)
        {
            return false;
        }

        // Solid cells never bloom; only edge, corner or empty cells can show flowers.
        if (type == BackgroundTileType.Fill)
        {
            return false;
        }

        return true;
    }
}
