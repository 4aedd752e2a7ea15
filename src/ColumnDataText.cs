namespace BelneVel.KRCListMonitor
{
  using System;
  using System.Xml;
  using BelneVel.KRCModel.Robot;
  using BelneVel.KRCModel;
  using BelneVel.KLMInterfaces;
  using System.Globalization;


  /// <summary>
  /// Liest Textdatei-Variablen.
  /// </summary>
  class ColumnDataText : IKLMColumnData
  {
    private int col, lowerBound, upperBound;
    private IRobot robot;
    private IKRCModel krcModel;

    // eigene Variablen
    private string text;

    // fürs Event
    public event KLMDataChangedEventHandler KLMDataChanged;
    public event EventHandler KLMEditableChanged;

    private Object[] values;


    /// <summary>
    /// Liefert die Inhalt der Zeilen.
    /// </summary>
    public object[] Values { get { return values; } }

    public int Col { set { col = value; } }

    public int LowerBound { get { return lowerBound; } set { lowerBound = value; } }

    public int UpperBound { get { return upperBound; } set { upperBound = value; } }

    public bool IsEditable { get { return false; } }

    public bool IsEditableInAutomaticMode { get { return false; } }

    public IRobot Robot { set { robot = value; } }

    public IKRCModel KrcModel { set { krcModel = value; } }

    public XmlNode Node { set { this.ReadXml(value); } }

    /// <summary>
    /// Constructor.
    /// </summary>
    internal ColumnDataText() { }


    /// <summary>
    /// Setzt die Instanzvariablen anhand des Attribut.
    /// Wird nur einmalig beim Erzeugen der Instanz aufgerufen.
    /// Da die Instanz (noch) nicht mit dem eigentlichen Datensatz verknüpft ist, werden nur 
    /// die Wert aus dem entsprechenden XML-Knoten ausgelesen und zu den Variablen zwischengelegt.
    /// </summary>
    /// <param name="node">XML-Knoten.</param>
    private void ReadXml(XmlNode node)
    {
      if (node == null) return;

      // The whole inner text of the node is the template; each '#' in it is replaced later by the
      // record number.
      text = node.InnerText;
    }


    /// <summary>
    /// Setzt den aktuellen Wert im Datensatz.
    /// </summary>
    /// <param name="gridRow">Aktuelle Tabellenzeile.</param>
    /// <param name="val">Aktueller Wert.</param>
    /// <returns>true, wenn erfolgreich.</returns>
    public bool SetValue(int gridRow, object val)
    {
      return false;
    }


    /// <summary>
    /// Gibt den aktuellen Wert aus dem Datensatz zurück.
    /// </summary>
    /// <param name="gridRow">Aktuelle Tabellenzeile.</param>
    /// <returns>Aktueller Wert im Datensatz.</returns>
    public object GetValue(int gridRow)
    {
      // Before the first refresh every row reads as empty text; afterwards the text is rebuilt on
      // each call instead of being taken from the array.
      if (values == null) return string.Empty;

      // Grid row 1 is record lowerBound: with lowerBound 3 and the text "Label #", row 2 shows
      // "Label 4".
      return text.Replace("#", (gridRow + lowerBound - 1).ToString(CultureInfo.InvariantCulture));
    }


    /// <summary>
    /// EventHandler.
    /// </summary>
    public void StartDataRefresh()
    {
      if (values == null) values = new object[upperBound - lowerBound + 1];

      // All rows are filled on every refresh, so the event carries a complete set of values.
      for (int i = lowerBound; i <= upperBound; i++)
        values[i - lowerBound] = text.Replace("#", i.ToString(CultureInfo.InvariantCulture));

      KLMDataChangedEventArgs args = new KLMDataChangedEventArgs(col, values);
      if (KLMDataChanged != null) KLMDataChanged(this, args);
    }


    // hier mal ausnahmsweise nix..
    public void StopDataRefresh() { }
  } //class
} //namespace
