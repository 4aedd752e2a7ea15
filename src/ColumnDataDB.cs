namespace BelneVel.KRCListMonitor
{
  using System;
  using System.Xml;
  using BelneVel.KRCModel.Robot;
  using BelneVel.KRCModel;
  using BelneVel.KLMInterfaces;
  using System.Globalization;


  /// <summary>
  /// Liest Daten des UTO Konfigurations-Strings.
  /// </summary>
  class ColumnDataDB : IKLMColumnData
  {
    private int col, lowerBound, upperBound;
    private IRobot robot;
    private IKRCModel krcModel;

    // eigene Variablen
    private string module, key, defText;

    // fürs Event
    public event KLMDataChangedEventHandler KLMDataChanged;
    public event EventHandler KLMEditableChanged;

    private Object[] values;


    public int Col { set { col = value; } }

    public int LowerBound { get { return lowerBound; } set { lowerBound = value; } }

    public int UpperBound { get { return upperBound; } set { upperBound = value; } }

    public bool IsEditable { get { return true; } }

    public bool IsEditableInAutomaticMode { get { return true; } }

    public IRobot Robot { set { robot = value; } }

    public IKRCModel KrcModel { set { krcModel = value; } }

    public XmlNode Node { set { this.ReadXml(value); } }


    /// <summary>
    /// Constructor.
    /// </summary>
    internal ColumnDataDB() { }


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

      module = ReadAttribute(node, "Module");
      key = ReadAttribute(node, "Key");
      defText = ReadAttribute(node, "Default");
    }


    /// <summary>
    /// Gibt ein bestimmtes Attribut des aktuellen Knotens zurück.
    /// Bei nicht existierendem Attribut oder Fehlern wird ein Leerstring zurückgegeben.
    /// </summary>
    /// <param name="node">XML-Knoten.</param>
    /// <param name="attribute">Name des gewünschten Attributs.</param>
    /// <returns>Wert des Attribut als String.</returns>
    private string ReadAttribute(XmlNode node, string attribute)
    {
      try
      {
        return node.Attributes[attribute].Value;
      }
      catch
      {
        return string.Empty;
      }
    }


    /// <summary>
    /// Setzt den aktuellen Wert im Datensatz.
    /// </summary>
    /// <param name="gridRow">Aktuelle Tabellenzeile.</param>
    /// <param name="val">Aktueller Wert.</param>
    /// <returns>true, wenn erfolgreich.</returns>
    public bool SetValue(int gridRow, object val)
    {
      // Every '#' in the key becomes the record number. With lowerBound 5, grid row 1 is record 5,
      // so the key "Text#" gives "Text5".
      string name = key.Replace("#", (gridRow + lowerBound - 1).ToString(CultureInfo.InvariantCulture));
      bool erg = krcModel.UserText.SetConfigString(val.ToString().Trim(), module, name);
      // The cache is updated only after the store accepted the trimmed text, so a failed write
      // leaves the old value on display.
      if (erg) values[gridRow - 1] = val.ToString().Trim();
      return erg;
    }


    /// <summary>
    /// Gibt den aktuellen Wert aus dem Datensatz zurück.
    /// </summary>
    /// <param name="gridRow">Aktuelle Tabellenzeile.</param>
    /// <returns>Aktueller Wert im Datensatz.</returns>
    public object GetValue(int gridRow)
    {
      // Until StartDataRefresh has allocated the cache, every row reads as empty text.
      if (values == null) return string.Empty;

      if (values[gridRow - 1] == null)
      {
        string name = key.Replace("#", (gridRow + lowerBound - 1).ToString(CultureInfo.InvariantCulture));
        string txtInhalt = krcModel.UserText.GetConfigString(module, name);
        // An empty stored text is replaced by the Default attribute, and the result is cached, so
        // later reads of this row do not ask the store again.
        if (txtInhalt.Equals(string.Empty)) txtInhalt = defText;
        values[gridRow - 1] = txtInhalt;
      }

      return values[gridRow - 1];
    }


    /// <summary>
    /// EventHandler
    /// </summary>
    public void StartDataRefresh()
    {
      // One slot per record from lowerBound to upperBound inclusive, e.g. 5..14 gives 10 slots.
      // The cache is kept across refreshes.
      if (values == null) values = new object[upperBound - lowerBound + 1];

      KLMDataChangedEventArgs args = new KLMDataChangedEventArgs(col, values);
      // The event carries the cache as it stands; slots still null are loaded one by one by
      // GetValue.
      if (KLMDataChanged != null) KLMDataChanged(this, args);
    }


    // hier ausnahmsweise mal nix..
    public void StopDataRefresh() { }
  } //class
} //namespace
