using System;

namespace BelneVel.KRCListMonitor
{
  /// <summary>
  /// Eventargument für geänderte Zellwerte.
  /// </summary>
  public class CellValueChangedEventArgs : EventArgs
  {
    /// <summary>
    /// The fields are readonly, so handlers can read the reported row, column and value but cannot
    /// change them.
    /// </summary>
    public readonly int row, column;
    public readonly object val;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="row">Tabellenzeile.</param>
    /// <param name="column">Tabellenspalte.</param>
    /// <param name="val">Neuer Wert.</param>
    public CellValueChangedEventArgs(int row, int column, object val)
    {
      this.row = row;
      this.column = column;
      this.val = val;
    }
  }
}
