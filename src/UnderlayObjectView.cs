/*
 * View for an underlay sprite on the tile board: it swaps the sprite and sorting layer of its
 * SpriteRenderer and centers itself between two tile cells.
 */
using UnityEngine;

public class UnderlayObjectView : MonoBehaviour {
	public Animator m_animator;
	public SpriteRenderer m_spriteRenderer;
	
	/// <summary>
	/// Fills missing references lazily from this object and its children. SetSortingLayer does no
	/// such lookup, so it needs this called first or the field set beforehand.
	/// </summary>
	public void SetSprite(Sprite sprite)
	{
		if (m_animator == null)
		{
			m_animator = GetComponent<Animator>();
		}

		if (m_spriteRenderer == null)
		{
			m_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		}

		m_spriteRenderer.sprite = sprite;
	}

	public void SetPositionBetween(int topLeftRow, int topLeftColumn, int bottomRightRow, int bottomRightColumn)
	{
		Vector3 topLetPos = TileUtility.RowColumnToPosition(GameManager.Instance.CurrentStageRow, 
											GameManager.Instance.CurrentStageColumn, 
											GameManager.Instance.CurrentStageWidth, 
											GameManager.Instance.CurrentStageHeight, topLeftRow, topLeftColumn);

		Vector3 bottomRightPos = TileUtility.RowColumnToPosition(GameManager.Instance.CurrentStageRow, 
															GameManager.Instance.CurrentStageColumn, 
															GameManager.Instance.CurrentStageWidth, 
															GameManager.Instance.CurrentStageHeight, bottomRightRow, bottomRightColumn);

		// Midpoint of the two cell positions; for example, (0,0,0) and (2,-2,0) give (1,-1,0).
		transform.position = (topLetPos + bottomRightPos ) * 0.5f;;
	}

	public void SetSortingLayer(string sortingLayerName)
	{
		m_spriteRenderer.sortingLayerName = sortingLayerName;
		m_spriteRenderer.sortingLayerID = SortingLayer.NameToID(sortingLayerName);
	}

}
