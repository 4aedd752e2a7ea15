/*
 * Checks the rules behind the monitor's tasks: typed values parsed and bounded by variable type,
 * which columns can be edited in each mode and at each user level, DB texts keyed by record
 * number, and soft key assignment. Further tests cover per-file memory of the current cell, row
 * search by typed text, toggle order, configuration defaults and how configuration errors are
 * reported. Each test builds its own MonitorWindow and reuses the MonitorTests constants where two
 * tabs are needed.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelneVel.KRCRobotInterface;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the monitor's tasks rest on.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Each case gives the Variable attributes, the variable list, the typed text, the expected
    /// message key (null when accepted) and the value left stored. For example, "100.5" exceeds
    /// MaxValue 100 and leaves 5.0. "9" equals MaxValue and is accepted. "false" sets a BOOL
    /// regardless of case.
    /// </summary>
    [Theory]
    [InlineData("Type='REAL' MinValue='0' MaxValue='100'", "V[] REAL 5", "abc", "WrongFormatDouble", 5.0)]
    [InlineData("Type='REAL' MinValue='0' MaxValue='100'", "V[] REAL 5", "100.5", "OutOfBoundary", 5.0)]
    [InlineData("Type='INT' MinValue='0' MaxValue='9'", "V[] INT 5", "1.5", "WrongFormatInt", 5)]
    [InlineData("Type='INT' MinValue='0' MaxValue='9'", "V[] INT 5", "10", "OutOfBoundary", 5)]
    [InlineData("Type='INT' MinValue='0' MaxValue='9'", "V[] INT 5", "9", null, 9)]
    [InlineData("", "V[] BOOL TRUE", "false", null, false)]
    [InlineData("", "V[] BOOL TRUE", "maybe", "WrongValue", true)]
    public void VariableWritesAreParsedAndBoundedByType(string attributes, string variables, string typed, string message, object stored)
    {
        string tab = "<Tab UpperBound='1'><Column Width='60' Type='Variable'><Variable Name='V[]' " + attributes + "/></Column></Tab>";
        using (MonitorWindow w = new MonitorWindow(tab, variables).Open())
        {
            w.Edit(typed);

            Assert.Equal(stored, w.Variable("V[1]"));
            Assert.Equal(message, w.MessageKeys.LastOrDefault());
            // A log entry is expected only when the write is accepted.
            Assert.Equal(message == null ? 1 : 0, w.Model.LogBook.Entries.Count);
        }
    }

    /// <summary>
    /// Text columns are never editable. Variable columns are editable in Test2 but not in
    /// Automatic. DB columns are editable even in External. EditableForUser 30 blocks a user at
    /// level 20.
    /// </summary>
    [Theory]
    [InlineData("Type='Text'><Text>x</Text>", Robot.OperationModes.Test1, 20, false)]
    [InlineData("Type='Variable'><Variable Name='V[]'/>", Robot.OperationModes.Automatic, 20, false)]
    [InlineData("Type='Variable'><Variable Name='V[]'/>", Robot.OperationModes.Test2, 20, true)]
    [InlineData("Type='DB'><DB Module='M' Key='K#'/>", Robot.OperationModes.External, 20, true)]
    [InlineData("Type='DB' EditableForUser='30'><DB Module='M' Key='K#'/>", Robot.OperationModes.Test1, 20, false)]
    public void ColumnsAreEditableByOperatingModeAndUserLevel(string column, Robot.OperationModes mode, short userLevel, bool editable)
    {
        // Mode and user level are set before Open, so the first build of soft keys already sees
        // them.
        using (MonitorWindow w = new MonitorWindow("<Tab UpperBound='1'><Column Name='Col' Width='60' " + column + "</Column></Tab>", "V[] INT 1"))
        {
            w.Model.Robot.ModeOperation = mode;
            w.Model.UserMode = userLevel;
            w.Open();

            Assert.Equal(editable, w.SoftKeys[5] == "Col");
            w.Press(Keys.Return);
            // No editor may exist at all when the column is not editable, hence the null check.
            Assert.Equal(editable, w.Editor != null && w.Editor.Visible);
        }
    }

    [Fact]
    public void DbColumnWritesTheTrimmedTextUnderTheRecordNumber()
    {
        using (MonitorWindow w = new MonitorWindow("<Tab LowerBound='5' UpperBound='6'><Column Width='80' Type='DB'><DB Module='M' Key='Note#' Default='-'/></Column></Tab>").Open())
        {
            // Rows start at record 5, so row 2 is record 6, and the text lands under key Note6
            // with its outer spaces trimmed.
            w.MoveTo(2, 1);
            w.Edit("  oil  ");

            Assert.Equal("oil", w.Model.UserText.GetConfigString("M", "Note6"));
            Assert.Equal("oil", w.Cell(2, 1));
            Assert.Equal("-", w.Cell(1, 1));
        }
    }

    [Fact]
    public void EditableColumnsTakeKeysFiveDownToTwoAndNoMore()
    {
        // Six editable DB columns A to F. The last four take keys 2 to 5, A and B get no key, and
        // with a single tab key 0 stays blank instead of showing Tab +.
        string columns = string.Concat("ABCDEF".Select(c => "<Column Name='" + c + "' Width='30' Type='DB'><DB Module='M' Key='K#'/></Column>"));
        using (MonitorWindow w = new MonitorWindow("<Tab UpperBound='1'>" + columns + "</Tab>").Open())
        {
            Assert.Equal(new[] { "", "", "C", "D", "E", "F", "Close" }, w.SoftKeys);
        }
    }

    [Fact]
    public void EachFileKeepsTheLastCellOfEachTab()
    {
        // Each window has its own configuration file. b opens at (1, 1) although a left (3, 1),
        // and a still gets (3, 1) back after b has moved.
        using (MonitorWindow a = new MonitorWindow(MonitorTests.TwoTabs, MonitorTests.Variables))
        using (MonitorWindow b = new MonitorWindow(MonitorTests.TwoTabs, MonitorTests.Variables))
        {
            a.Open(a.ConfigFile, "Two");
            a.MoveTo(3, 1);
            a.Form.Close();
            b.Open(b.ConfigFile, "Two");
            Assert.True(b.Grid.CurrentCell.HasCurrentCellAt(1, 1));
            b.MoveTo(2, 1);
            b.Form.Close();

            a.Open(a.ConfigFile, "Two");
            Assert.True(a.Grid.CurrentCell.HasCurrentCellAt(3, 1));
        }
    }

    [Fact]
    public void TypedTextSelectsAnEqualRowBeforeAnEarlierRowStartingWithIt()
    {
        // The values are 12, 1 and 30. Typing 1 selects row 2, whose value equals the text
        // exactly, rather than row 1, which only starts with it. Typing 3 selects row 3 (30).
        using (MonitorWindow w = new MonitorWindow("<Tab UpperBound='3'><Column Width='60' Type='Variable'><Variable Name='N[]'/></Column></Tab>", "N[] INT 12 1 30").Open())
        {
            w.Press(Keys.D1);
            w.Pump(1000);
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(2, 1));

            w.Press(Keys.D3);
            w.Pump(1000);
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(3, 1));
        }
    }

    [Fact]
    public void ToggleCellsStepThroughTheirOwnColumnsValues()
    {
        // The second column toggles between 1 and 3. M[1] is 3, so stepping wraps to 1 using that
        // column's own values, not the TRUE/FALSE of the first column.
        string tab = "<Tab UpperBound='1'>" +
            "<Column Width='50' Type='Variable' Toggle='TRUE'><Variable Name='$OUT[]'/><Toggle Value='TRUE'>On</Toggle><Toggle Value='FALSE'>Off</Toggle></Column>" +
            "<Column Width='50' Type='Variable' Toggle='TRUE'><Variable Name='M[]'/><Toggle Value='1'>Low</Toggle><Toggle Value='3'>High</Toggle></Column></Tab>";
        using (MonitorWindow w = new MonitorWindow(tab, "$OUT[] BIT 0\nM[] INT 3").Open())
        {
            w.MoveTo(1, 2);
            w.Press(Keys.Return);

            Assert.Equal(1, w.Variable("M[1]"));
        }
    }

    [Fact]
    public void ConfigurationDefaultsToWidth200AndATitleOfThePlugInName()
    {
        // The third argument carries Width='wide', which does not parse, so the width falls back
        // to 200. With no Name the title is only the plug-in name. A tab without bounds has one
        // row, and # becomes 1.
        using (MonitorWindow w = new MonitorWindow("<Tab><Column Width='50'><Text>#</Text></Column></Tab>", "", "Width='wide'").Open())
        {
            Assert.Equal(200, w.Form.PlugIn.PreferedSize.Width);
            Assert.Equal("(KRCListMonitor)", w.Form.Text);
            Assert.Equal(1, w.Grid.RowCount);
            Assert.Equal("1", w.Cell(1, 1));
        }
    }

    [Fact]
    public void CommentsBetweenTabsMakeNoPages()
    {
        // XML comments before and between the tabs add no pages, so two Tab + presses return to
        // the first tab.
        string tabs = "<!-- axes -->" + MonitorTests.TwoTabs.Replace("<Tab Name='Two'", "<!-- outputs --><Tab Name='Two'");
        using (MonitorWindow w = new MonitorWindow(tabs, MonitorTests.Variables).Open())
        {
            Assert.Equal(2, w.Tabs.TabCount);
            w.SoftKey("Tab +");
            w.SoftKey("Tab +");
            Assert.Equal(0, w.Tabs.SelectedIndex);
        }
    }

    [Theory]
    [InlineData(null, "NoXmlFileInParameterList")]
    [InlineData("Broken.xml", "Unexpected end of file")]
    public void ConfigurationErrorsArePostedAndLeaveTheMonitorEmpty(string file, string message)
    {
        // Broken.xml has unclosed elements. The null case opens with an empty parameter list, so
        // no file is given at all.
        using (MonitorWindow w = new MonitorWindow(""))
        {
            w.Write("Broken.xml", "<ListMonitor><Tab>");
            if (file == null)
                w.Open(new object[0]);
            else
                w.Open(Path.Combine(w.Folder, file));

            // Exactly one message is posted, and the monitor is left with no columns and an empty
            // title.
            Assert.StartsWith(message, w.MessageKeys.Single());
            Assert.Equal(0, w.Grid.ColCount);
            Assert.Equal("", w.Form.Text);
        }
    }
}
