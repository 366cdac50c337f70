//  Types.cs

using ProtoBufClientData;

/// <summary>
/// A cell on a drop line plus the portal type at that cell. The constructor marks the cell as
/// Dropline, and FindNextPortal looks for IN.
/// </summary>
public struct RowColumn
{
    public int row;
    public int column;
    public Portal.Type hasPortalType;

    public RowColumn(int row, int column)
    {
        this.row = row;
        this.column = column;
        this.hasPortalType = Portal.Type.Dropline;
    }
}
