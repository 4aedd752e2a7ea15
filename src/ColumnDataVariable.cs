namespace BelneVel.KRCListMonitor
{
  using System;
  using System.Xml;
  using System.Collections;
  using BelneVel.KRCModel.Robot;
  using BelneVel.KRCModel.Robot.Variables;
  using BelneVel.KRCModel;
  using BelneVel.KLMInterfaces;
  using BelneVel.KRLDom;
  using System.Globalization;


  /// <summary>
  /// Liest Werte von Industrierobotervariablen.
  /// </summary>
  class ColumnDataVariable : IKLMColumnData
  {
    private int col, lowerBound, upperBound;
    private IRobot robot = null;
    private IKRCModel krcModel;

    // eigene Variablen
    private double minVal, maxVal;
    private string format, variable, type;
    private VariableInfo varInfo = null;
    private bool dataRefreshStarted;

    // fürs Event
    public event KLMDataChangedEventHandler KLMDataChanged;
    public event EventHandler KLMEditableChanged;

    private Object[] values;


    public int Col { set { col = value; } }

    public int LowerBound { get { return lowerBound; } set { lowerBound = value; } }

    public int UpperBound { get { return upperBound; } set { upperBound = value; } }

    public bool IsEditable { get { return true; } }

    public bool IsEditableInAutomaticMode { get { return false; } }

    public IRobot Robot { set { robot = value; } }

    public IKRCModel KrcModel { set { krcModel = value; } }

    public XmlNode Node { set { this.ReadXml(value); } }


    /// <summary>
    /// Constructor.
    /// </summary>
    public ColumnDataVariable()
    {
      this.dataRefreshStarted = false;
    }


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

      format = ReadAttributeString(node, "Format", string.Empty);
      // A missing Type counts as STRING; SetValue also treats every type other than REAL or INT as
      // STRING.
      type = ReadAttributeString(node, "Type", "STRING");
      // Missing or unparsable limits fall back to the full double range, so that bound rejects
      // nothing. The parse uses the current thread culture.
      minVal = ReadAttributeDouble(node, "MinValue", Double.MinValue);
      maxVal = ReadAttributeDouble(node, "MaxValue", Double.MaxValue);
      variable = ReadAttributeString(node, "Name", string.Empty);
    }


    /// <summary>
    /// Gibt einen bestimmtes Attribut des aktuellen Knotens als double zurück.
    /// Bei nicht existierendem Attribut oder anderen Fehlern wird def zurückgegeben.
    /// </summary>
    /// <param name="node">XML-Knoten.</param>
    /// <param name="attribute">Name des gewünschten Attributs.</param>
    /// <param name="def">Default-Wert.</param>
    /// <returns>Wert des Attribut als double.</returns>
    private double ReadAttributeDouble(XmlNode node, string attribute, double def)
    {
      try
      {
        return double.Parse(node.Attributes[attribute].Value);
      }
      catch
      {
        return def;
      }
    }


    /// <summary>
    /// Gibt einen bestimmtes Attribut des aktuellen Knotens als String zurück.
    /// Bei nicht existierendem Attribut oder anderen Fehlern wird def zurückgegeben.
    /// </summary>
    /// <param name="node">XML-Knoten.</param>
    /// <param name="attribute">Name des gewünschten Attributs.</param>
    /// <param name="def">Default-Wert.</param>
    /// <returns>Wert des Attribut als string.</returns>
    private string ReadAttributeString(XmlNode node, string attribute, string def)
    {
      try
      {
        return node.Attributes[attribute].Value;
      }
      catch
      {
        return def;
      }
    }


    /// <summary>
    /// Gibt den aktuellen Wert aus dem Datensatz zurück.
    /// </summary>
    /// <param name="gridRow">Aktuelle Tabellenzeile.</param>
    /// <returns>Aktueller Wert im Datensatz.</returns>
    public object GetValue(int gridRow)
    {
      if (values == null) return string.Empty;

      // gridRow starts at 1; values[0] holds the element numbered lowerBound.
      return values[gridRow - 1];
    }


    /// <summary>
    /// Setzt den aktuellen Wert im Datensatz.
    /// </summary>
    /// <param name="gridRow">Aktuelle Tabellenzeile.</param>
    /// <param name="val">Aktueller Wert.</param>
    /// <returns>true, wenn erfolgreich.</returns>
    public bool SetValue(int gridRow, object val)
    {
      // Grid row 1 maps to element lowerBound: with lowerBound 10, row 3 writes element 12, so
      // "VAR[]" becomes "VAR[12]".
      int pos = gridRow + lowerBound - 1;
      string var = variable.Replace("[]", "[" + pos.ToString(CultureInfo.InvariantCulture) + "]");

      if (type.Trim().ToUpper().Equals("REAL")) // REAL
      {
        // Fehler: kein float
        double valDouble;
        try
        {
          // The parse uses the current thread culture, so the accepted decimal separator follows
          // that culture.
          valDouble = double.Parse(val.ToString());
        }
        catch
        {
          MessageHelper.AddMessage("WrongFormatDouble");
          return false;
        }

        // Fehler: außerhalb der erlaubten Grenzen
        if (minVal > valDouble || maxVal < valDouble)
        {
          MessageHelper.AddMessage("OutOfBoundary", minVal.ToString(), maxVal.ToString());
          return false;
        }

        // Variable setzen
        try
        {
          robot.KRLVariables[var].RawValue = valDouble;
          MessageHelper.AddLog("LogValueChanged", var, valDouble.ToString(CultureInfo.InvariantCulture));
        }
        catch (KRCException ke)
        {
          KRCListMonitor.thisKRCModel.Messages.Add(ke.MessageData);
          return false;
        }
        catch { return false; }

        return true;
      }
      else if (type.Trim().ToUpper() == "INT")
      {
        // Fehler: kein Integer
        int valInt;
        try
        {
          valInt = int.Parse(val.ToString());
        }
        catch
        {
          MessageHelper.AddMessage("WrongFormatInt");
          return false;
        }

        // Fehler: außerhalb der erlaubten Grenzen
        if (minVal > valInt || maxVal < valInt)
        {
          MessageHelper.AddMessage("OutOfBoundary", minVal.ToString(), maxVal.ToString());
          return false;
        }

        try
        {
          // Variable setzen
          robot.KRLVariables[var].RawValue = valInt;
          MessageHelper.AddLog("LogValueChanged", var, valInt.ToString(CultureInfo.InvariantCulture));
        }
        catch (KRCException ke)
        {
          KRCListMonitor.thisKRCModel.Messages.Add(ke.MessageData);
          return false;
        }
        catch { return false; }

        return true;
      }
      else // STRING
      {
        // STRING values get no format or limit check, and the text is written without trimming.
        try
        {
          // Variable setzen
          robot.KRLVariables[var].RawValue = val.ToString();
          MessageHelper.AddLog("LogValueChanged", var, val.ToString());
        }
        catch (KRCException ke)
        {
          KRCListMonitor.thisKRCModel.Messages.Add(ke.MessageData);
          return false;
        }
        catch (Exception e2)
        {
          MessageHelper.AddMessage(e2.Message);
          return false;
        }
      }

      return true;
    }


    /// <summary>
    /// EventHandler.
    /// </summary>
    public void StartDataRefresh()
    {
      // das Datenarray
      if (values == null) values = new object[upperBound - lowerBound + 1];

      // sonst wird der Event-Handler mehrfach hinzugefügt!
      if (!dataRefreshStarted)
      {
        // The subscription covers the whole variable by its configured name, so each Changed event
        // rebuilds every row of the column.
        varInfo = robot.KRLVariables[variable];
        varInfo.Changed += new EventHandler(OnChanged);
        dataRefreshStarted = true;
      }
    }


    /// <summary>
    /// Event Handler.
    /// </summary>
    public void StopDataRefresh()
    {
      if (dataRefreshStarted && varInfo != null)
      {
        // A new delegate for the same method and target counts as equal, so this removes the
        // handler added in StartDataRefresh.
        varInfo.Changed -= new EventHandler(OnChanged);
        varInfo = null;
        dataRefreshStarted = false;
      }
    }


    /// <summary>
    /// Eintrittspunkt für OnChanged-Events.
    /// </summary>
    /// <param name="sender">VariableInfo-Object.</param>
    /// <param name="ea">Unbenutzt.</param>
    private void OnChanged(object sender, EventArgs ea)
    {
      VariableInfo vi = (VariableInfo)sender;
      ADSValue adsval = vi.ADSValue;


      // Array contents arrive either as a BitArray or as an ArrayList of element values; anything
      // else shows a formatted 0 in every row.
      if (adsval.Value is BitArray) FormatBitArray((BitArray)(adsval.Value));
      else if (adsval.Value is ArrayList) FormatArrayList((ArrayList)(adsval.Value));
      else
      {
        // Standard: 0 als Integer
        for (int i = lowerBound; i <= upperBound; i++)
          values[i - lowerBound] = 0.ToString(format);
      }

      // und Event feuern
      KLMDataChangedEventArgs args = new KLMDataChangedEventArgs(col, values);
      if (KLMDataChanged != null) KLMDataChanged(this, args);
    }


    /// <summary>
    /// Formatierung für BitArray-Inhalt.
    /// </summary>
    /// <param name="ba">BitArray-Variablenobject.</param>
    private void FormatBitArray(BitArray ba)
    {
      // Element numbers start at 1 and ba starts at 0, so element i is read from ba[i - 1].
      for (int i = lowerBound; i <= upperBound; i++)
        values[i - lowerBound] = ba[i - 1];
    }


    /// <summary>
    /// Formatierung für ArrayList-Inhalt.
    /// </summary>
    /// <param name="al">ArrayList-Variablenobject.</param>
    private void FormatArrayList(ArrayList al)
    {
      // The type of the first element decides how the whole list is formatted. Rows take list
      // entries lowerBound - 1 through upperBound - 1.
      if (al[0] is RealValue) // string Object is of REAL type
      {
        for (int i = lowerBound; i <= upperBound; i++)
        {
          RealValue rv = (RealValue)(al[i - 1]);
          values[i - lowerBound] = ((double)rv.Value).ToString(format);
        }
      }
      else if (al[0] is BoolValue) // BOOL type
      {
        for (int i = lowerBound; i <= upperBound; i++)
        {
          BoolValue bv = (BoolValue)(al[i - 1]);
          // Booleans are shown in upper case as TRUE or FALSE.
          values[i - lowerBound] = bv.Value.ToString().ToUpper();
        }
      }
      else if (al[0] is IntegerValue) // INT type
      {
        for (int i = lowerBound; i <= upperBound; i++)
        {
          IntegerValue iv = (IntegerValue)(al[i - 1]);
          values[i - lowerBound] = ((int)iv.Value).ToString(format);
        }
      }
      else
      {
        for (int i = lowerBound; i <= upperBound; i++)
          values[i - lowerBound] = 0.ToString(format);
      }
    }
  } //class
} //namespace
