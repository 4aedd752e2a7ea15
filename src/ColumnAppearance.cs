/*
 * Reads one column's display settings from the attributes of an XML node and exposes them as
 * read-only properties. Each attribute is parsed in its own try block, so a missing or malformed
 * attribute falls back to its own default without affecting the others. Until ReadAttributes is
 * called, every field keeps its type default.
 */
namespace BelneVel.KRCListMonitor
{
  using System;
  using Syncfusion.Windows.Forms.Grid;
  using System.Xml;


  /// <summary>
  /// Darstellungseigenschaften einer Tabellenspalte.
  /// </summary>
  class ColumnAppearance
  {
    private string name;
    private int width;
    private GridHorizontalAlignment alignment;
    private short editableForUser;
    private bool isIconColumn, isToggleColumn;


    internal string Name { get { return name; } }

    internal int Width { get { return width; } }

    internal GridHorizontalAlignment Alignment { get { return alignment; } }

    internal short EditableForUser { get { return editableForUser; } }

    internal bool IsIconColumn { get { return isIconColumn; } }

    internal bool IsToggleColumn { get { return isToggleColumn; } }


    /// <summary>
    /// Constructor.
    /// </summary>
    internal ColumnAppearance() { }


    /// <summary>
    /// Setzt die Eigenschaften anhand des entsprechenden XML-Knotens.
    /// </summary>
    /// <param name="colNode">XMl-Knoten.</param>
    internal void ReadAttributes(XmlNode colNode)
    {
      try
      {
        this.name = colNode.Attributes["Name"].Value;
      }
      catch
      {
        name = string.Empty;
      }

      try
      {
        // A missing Width, or text that int.Parse rejects such as "12px", gives -1.
        this.width = int.Parse(colNode.Attributes["Width"].Value);
      }
      catch
      {
        width = -1;
      }

      try
      {
        string a = colNode.Attributes["Align"].Value;

        // Matching is case-sensitive, so "center" or "right" falls through to Left.
        if (a == "Left") this.alignment = GridHorizontalAlignment.Left;
        else if (a == "Center") this.alignment = GridHorizontalAlignment.Center;
        else if (a == "Right") this.alignment = GridHorizontalAlignment.Right;
        else alignment = GridHorizontalAlignment.Left;
      }
      catch
      {
        alignment = GridHorizontalAlignment.Left;
      }

      try
      {
        string e = colNode.Attributes["EditableForUser"].Value.ToUpper();
        // A missing attribute or text that short.Parse rejects, such as "yes", gives 0.
        editableForUser = short.Parse(e);
      }
      catch
      {
        editableForUser = 0;
      }

      try
      {
        string a = colNode.Attributes["ShowIcon"].Value.ToUpper();
        // Only "true" in any letter case turns the icon flag on; "1" or "yes" gives false.
        if (a == "TRUE") isIconColumn = true;
        else isIconColumn = false;
      }
      catch
      {
        isIconColumn = false;
      }

      try
      {
        string a = colNode.Attributes["Toggle"].Value.ToUpper();
        // Toggle follows the same rule: only "true" in any letter case sets it.
        if (a == "TRUE") isToggleColumn = true;
        else isToggleColumn = false;
      }
      catch
      {
        isToggleColumn = false;
      }
    }
  } //class
} //namespace
