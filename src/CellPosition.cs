namespace BelneVel.KRCListMonitor
{
  /// <summary>
  /// Holds the current position of a grid cell.
  /// </summary>
  sealed class CellPosition
  {
    private int row, column;


    internal int Row { get { return row; } }

    internal int Column { get { return column; } }


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="row">Row.</param>
    /// <param name="column">Column.</param>
    internal CellPosition(int row, int column)
    {
      this.row = row;
      this.column = column;
    }

    /// <summary>
    /// Is the selected grid cell a header cell?
    /// </summary>
    internal bool IsHeaderCell
    {
      get
      {
        // Row 0 and column 0 are the grid's header row and column, so any index below 1 counts as
        // a header cell.
        if (row < 1) return true;
        if (column < 1) return true;

        return false;
      }
    }
  } //class
} //namespace
