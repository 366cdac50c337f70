//  MultiTileView.cs

using PelbeLor.Library;
using UnityEngine;

/// <summary>
/// Draws a multi tile: a backboard plus eight piece renderers, shown according to the remaining
/// count and centered between two corner cells.
/// </summary>
[System.Serializable]
public class MultiTileView : MonoBehaviour
{
    public SpriteRenderer m_spriteRenderer1;
    public SpriteRenderer m_spriteRenderer2;
    public SpriteRenderer m_spriteRenderer3;
    public SpriteRenderer m_spriteRenderer4;
    public SpriteRenderer m_spriteRenderer5;
    public SpriteRenderer m_spriteRenderer6;
    public SpriteRenderer m_spriteRenderer7;
    public SpriteRenderer m_spriteRenderer8;
    public SpriteRenderer m_backboard;
    
    public void SetBackboardSprite(Sprite newSprite)
    {
        m_backboard.sprite = newSprite;
    }

    /// <summary>
    /// Piece n is visible exactly when remainCount &gt;= n. For example, 3 shows pieces 1 to 3 and
    /// hides 4 to 8. Zero or negative counts hide all pieces, and counts above 8 show all of them.
    /// </summary>
    public void SetPiece(int remainCount)
    {
        if (remainCount >= 1)
        {
            m_spriteRenderer1.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer1.gameObject.SetActive(false);
        }

        if (remainCount >= 2)
        {
            m_spriteRenderer2.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer2.gameObject.SetActive(false);
        }

        if (remainCount >= 3)
        {
            m_spriteRenderer3.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer3.gameObject.SetActive(false);
        }

        if (remainCount >= 4)
        {
            m_spriteRenderer4.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer4.gameObject.SetActive(false);
        }

        if (remainCount >= 5)
        {
            m_spriteRenderer5.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer5.gameObject.SetActive(false);
        }

        if (remainCount >= 6)
        {
            m_spriteRenderer6.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer6.gameObject.SetActive(false);
        }

        if (remainCount >= 7)
        {
            m_spriteRenderer7.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer7.gameObject.SetActive(false);
        }

        if (remainCount >= 8)
        {
            m_spriteRenderer8.gameObject.SetActive(true);
        }
        else
        {
            m_spriteRenderer8.gameObject.SetActive(false);
        }
    }

    public void SetPositionBetween(int topLeftRow, int topLeftColumn, int bottomRightRow, int bottomRightColumn)
    {
        // Calculate position.
        var topLeftPosition = TileUtility.RowColumnToPosition(
            TMonoSingleton<GameManager>.Instance.CurrentStageRow, 
            TMonoSingleton<GameManager>.Instance.CurrentStageColumn, 
            TMonoSingleton<GameManager>.Instance.CurrentStageWidth, 
            TMonoSingleton<GameManager>.Instance.CurrentStageHeight,
            topLeftRow, topLeftColumn);
        var bottomRightPosition = TileUtility.RowColumnToPosition(
            TMonoSingleton<GameManager>.Instance.CurrentStageRow, 
            TMonoSingleton<GameManager>.Instance.CurrentStageColumn, 
            TMonoSingleton<GameManager>.Instance.CurrentStageWidth, 
            TMonoSingleton<GameManager>.Instance.CurrentStageHeight,
            bottomRightRow, bottomRightColumn);

        // Midpoint of the two corner cell positions. Corners at x 0 and x 200 give x 100.
        // Positions use the current stage size.
        var position = (topLeftPosition + bottomRightPosition) / 2;

        // To be placed behind all
        position.z = -1.0f;

        transform.position = position;
    }
}
