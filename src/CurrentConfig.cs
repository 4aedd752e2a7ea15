namespace BelneVel.KRCListMonitor
{
  using System;
  using System.Globalization;
  using System.Collections;


  /// <summary>
  /// Singleton für die zuletzt gewählten Tabs und Tabellenzellen.
  /// </summary>
  sealed class CurrentConfig
  {
    private static readonly CurrentConfig instance = new CurrentConfig();
    private Hashtable lastTabIndex, lastCell;


    /// <summary>
    /// Single instance.
    /// </summary>
    internal static CurrentConfig Instance { get { return instance; } }


    /// <summary>
    /// Constructor.
    /// </summary>
    private CurrentConfig()
    {
      // initialisiere Hashtabellen
      lastTabIndex = new Hashtable(11);
      lastCell = new Hashtable(11);
    }


    /// <summary>
    /// Gibt den zuletzt gesetzten TabIndex zurück bzw. setzt einen.
    /// </summary>
    internal int LastTabIndex
    {
      get
      {
        // The tab index is kept per configuration file, so switching files restores each file's
        // own tab; a file not seen before starts at tab 0.
        if (lastTabIndex.ContainsKey(XmlConfig.Instance.XmlFile))
          return (int)lastTabIndex[XmlConfig.Instance.XmlFile];
        else
          return 0;
      }
      set
      {
        if (lastTabIndex.ContainsKey(XmlConfig.Instance.XmlFile))
          lastTabIndex[XmlConfig.Instance.XmlFile] = value;
        else
          lastTabIndex.Add(XmlConfig.Instance.XmlFile, value);
      }
    }

    /// <summary>
    /// Gibt die zuletzt selektierte Tabellenzelle des aktuellen Tabs zurück bzw. setzt eine.
    /// </summary>
    internal CellPosition LastCell
    {
      get
      {
        // The key joins file and tab index, e.g. file name plus ":2" for tab 2, so every tab
        // remembers its own cell; an unknown key yields (1, 1), the first non-header cell.
        string identifier = XmlConfig.Instance.XmlFile + ":" + LastTabIndex.ToString(CultureInfo.InvariantCulture);

        if (lastCell.ContainsKey(identifier))
          return (CellPosition)lastCell[identifier];
        else
          return new CellPosition(1, 1);
      }

      set
      {
        string identifier = XmlConfig.Instance.XmlFile + ":" + LastTabIndex.ToString(CultureInfo.InvariantCulture);

        if (lastCell.ContainsKey(identifier))
          lastCell[identifier] = value;
        else
          lastCell.Add(identifier, value);
      }
    }
  } //class
} //namespace
