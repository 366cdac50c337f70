/// <summary>
/// Holds a rows-by-columns grid of byte tile values in one flat row-major array. It classifies any
/// cell into a BackgroundTileType by which of its eight neighbours are solid, including cells just
/// outside the grid. Callers construct it with the grid size, then copy tile data in with
/// Initialize before querying. GetTileAt gives bounds-checked reads that treat anything outside the
/// grid as 0. GetTileTypeAt builds on it to pick an edge or corner shape for each position.
/// </summary>
public class TileBackground
{
    private int m_rows;
    private int m_columns;
    /// <summary>
    /// Cached rows * columns, equal to the length of m_backgroundDatas.
    /// </summary>
    private int m_totalCount;

    /// <summary>
    /// Row-major tile values: cell (row, column) lives at row * columns + column. It is public and
    /// writable, so it can change without going through Initialize.
    /// </summary>
    public byte[] m_backgroundDatas;

    public TileBackground(int rows, int columns)
    {
        m_rows = rows;
        m_columns = columns;

        m_totalCount = m_rows * m_columns;
        m_backgroundDatas = new byte[m_rows * m_columns];
    }

    public int Rows
    {
        get { return m_rows; }
    }

    public int Columns
    {
        get { return m_columns; }
    }

    public int TotalCount
    {
        get { return m_totalCount; }
    }

    /// <summary>
    /// Copies the first rows * columns bytes of backgroundData in the same row-major layout. A
    /// shorter array throws IndexOutOfRangeException, and extra bytes are ignored.
    /// </summary>
    public void Initialize(byte[] backgroundData)
    {
        for(int i = 0; i < m_rows; i++)
        {
            for(int j = 0; j < m_columns; j++)
            {
                // For a 3 x 4 grid, cell (1, 2) maps to index 1 * 4 + 2 = 6 in both arrays.
                m_backgroundDatas[i * m_columns +j] = backgroundData[i * m_columns + j];    
            }
        }
    }
    
    public byte GetTileAt(int row, int column)
    {
        // Out-of-range cells read as 0, so edge cells and the one-cell border at -1 or
        // Rows/Columns need no special cases in the neighbour checks.
        if ((row < 0) || (column < 0) || (row >= Rows) || (column >= Columns))
        {
            return 0;
        }

        return m_backgroundDatas[row * m_columns + column];
    }
    /// <summary>
    /// The rules below are checked in order and the first match wins, so a broader pattern applies
    /// only when every earlier rule failed; reordering them changes the results.
    /// </summary>
    public BackgroundTileType GetTileTypeAt(int row, int column)
    {
        // Each flag is true when that neighbour holds a value other than 0 and 44. T means row -
        // 1, B row + 1, L column - 1 and R column + 1, so TL is the upper-left diagonal.
        bool TL = GetTileAt(row - 1, column - 1) != 0 && GetTileAt(row - 1, column - 1) != 44;
        bool T = GetTileAt(row - 1, column) != 0 && GetTileAt(row - 1, column) != 44;
        bool TR = GetTileAt(row - 1, column + 1) != 0 && GetTileAt(row - 1, column + 1) != 44;
        bool L = GetTileAt(row, column - 1) != 0 && GetTileAt(row, column - 1) != 44;
        bool R = GetTileAt(row, column + 1) != 0 && GetTileAt(row, column + 1) != 44;
        bool BL = GetTileAt(row + 1, column - 1) != 0 && GetTileAt(row + 1, column - 1) != 44;
        bool B = GetTileAt(row + 1, column) != 0 && GetTileAt(row + 1, column) != 44;
        bool BR = GetTileAt(row + 1, column + 1) != 0 && GetTileAt(row + 1, column + 1) != 44;
        bool fill = GetTileAt(row, column) != 0 && GetTileAt(row, column) != 44;


        // A cell that is itself solid is always Fill, whatever its neighbours; only empty cells
        // get edge or corner shapes.
        if (fill == true) return BackgroundTileType.Fill;
        if (!TL && !T && !TR && !L && !R && !BL && !B && BR) return BackgroundTileType.BR;
        // BL and BR are not checked here, so an empty cell with B, BL and BR solid and everything
        // above and beside it empty still returns B.
        if (!TL && !T && !TR && !L && !R && B) return BackgroundTileType.B;       
        if (!TL && !T && !TR && !L && !R && BL && !B && !BR) return BackgroundTileType.BL;
        if (!TL && !T && !L && R && !BL && !B) return BackgroundTileType.R;
        if (!T && !TR && L && !R && !B && !BR) return BackgroundTileType.L;       
        if (!TL && !T && TR && !L && !R && !BL && !B && !BR) return BackgroundTileType.TR;
        if (T && !L && !R && !BL && !B && !BR) return BackgroundTileType.T;
        if (TL && !T && !TR && !L && !R && !BL && !B && !BR) return BackgroundTileType.TL;
        if (T && !L && !R && B) return BackgroundTileType.T_B;
        if (!T && L && R && !B) return BackgroundTileType.L_R;
        if (T && !L && R && !BL && !B) return BackgroundTileType.T_R;
        if (T && L && !R && !B && !BR) return BackgroundTileType.T_L;
        if (!T && !TR && L && !R && B) return BackgroundTileType.L_B;
        if (!T && !TL && !L && B && R) return BackgroundTileType.B_R;
        if (TL && !T && !L && !BL && !B && R) return BackgroundTileType.TL_R;
        if (TL && !T && !L && !TR && !R && B) return BackgroundTileType.TL_B;
        if (!TL && !T && TR && !L && !R && B) return BackgroundTileType.TR_B;
        if (!T && TR && !R && !BR && !B && L) return BackgroundTileType.TR_L;
        if (T && !L && !BL && !B && !R && BR) return BackgroundTileType.BR_T;
        if (!T && !TR && !R && L && !B && BR) return BackgroundTileType.BR_L;
        if (T && !L && !R && !BR && !B && BL) return BackgroundTileType.BL_T;
        if (!T && !TL && !L && BL && !B && R) return BackgroundTileType.BL_R;
        if (TL && !T && TR && !L && !R && B) return BackgroundTileType.TL_TR_B;
        if (TL && !T && R && !L && BL && !B) return BackgroundTileType.TL_BL_R;
        if (T && !L && !R && BL && !B && BR) return BackgroundTileType.BL_BR_T;
        if (!T && TR && !R && BR && !B && L) return BackgroundTileType.TR_BR_L;
        if (!TL && !T && !TR && !L && !R && BL && !B && BR) return BackgroundTileType.BL_BR;
        if (TL && !T && !TR && !L && !R && BL && !B && !BR) return BackgroundTileType.TL_BL;
        if (TL && !T && TR && !L && !R && !BL && !B && !BR) return BackgroundTileType.TL_TR;
        if (!TL && !T && TR && !L && !R && !BL && !B && BR) return BackgroundTileType.TR_BR;
        if (TL && !T && !TR && !L && !R && !BL && !B && BR) return BackgroundTileType.TL_BR;
        if (!TL && !T && TR && !L && !R && BL && !B && !BR) return BackgroundTileType.TR_BL;
        if (TL && !T && !TR && !L && !R && BL && !B && BR) return BackgroundTileType.TL_BL_BR;
        if (TL && !T && TR && !L && !R && BL && !B && !BR) return BackgroundTileType.TL_TR_BL;
        if (TL && !T && TR && !L && !R && !BL && !B && BR) return BackgroundTileType.TL_TR_BR;
        if (!TL && !T && TR && !L && !R && BL && !B && BR) return BackgroundTileType.TR_BL_BR;
        if (TL && !T && TR && !L && !R && BL && !B && BR) return BackgroundTileType.TL_TR_BL_BR;
        // From here the rules cover three or four solid sides, followed by one diagonal combined
        // with two sides.
        if (T && R && !L && B) return BackgroundTileType.T_R_B;
        if (!T && L && R && B) return BackgroundTileType.L_B_R;
        if (T && L && !R && B) return BackgroundTileType.T_L_B;
        if (T && L && R && !B) return BackgroundTileType.L_T_R;
        if (T && L && R && B) return BackgroundTileType.L_T_R_B;
        if (TL && !T && R && B && !L) return BackgroundTileType.TL_R_B;
        if (!T && TR && !R && L && B) return BackgroundTileType.TR_L_B;
        if (T && !L && R && BL && !B) return BackgroundTileType.BL_T_R;
        if (T && L && !R && !B && BR) return BackgroundTileType.BR_T_L;

        // Reached when no rule matches, which includes the case where all eight neighbours are
        // empty.
        return BackgroundTileType.EMPTY;
    }
}
