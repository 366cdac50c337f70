/// <summary>
/// Pairs a grid row and column with the tile held there.
/// </summary>
public struct TileRowColumn {
	public int row;
	
	public int column;
	
	public Tile tile;
	
	public TileRowColumn(int row, int column, Tile tile) {
		this.row = row;
		this.column = column;
		this.tile = tile;
	}
}
