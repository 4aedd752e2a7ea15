/*
 * Drives the list monitor through MonitorWindow as a user would, one test per task. Each test
 * builds the window from a tab XML string and a variable list, often chains Open, then acts by
 * keys, soft keys or model changes. It asserts on cell text, soft key labels, stored variables,
 * the log book and the form's state. TenfoldColumn is a column class that one test loads back from
 * this assembly by path and class name.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using BelneVel.KLMInterfaces;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCRobotInterface;
using Xunit;

/// <summary>
/// One test for each task of the list monitor, driven as a user does in the start program.
/// </summary>
public class MonitorTests
{
    /// <summary>
    /// Shared with RuleTests. Tab One runs from row 1 to the value of $NUM_AX, which is 3 in
    /// Variables. Its columns are a numbered text column, a REAL Speed column formatted as 0.00 and
    /// bounded 0 to 100, and a DB note column with '-' as default. Tab Two has three rows, is
    /// marked Simulate, and holds a toggling Out column.
    /// </summary>
    internal const string TwoTabs =
        "<Tab Name='One' LowerBound='1' UpperBound='$NUM_AX'>" +
        "<Column Name='Axis' Width='50'><Text>A#</Text></Column>" +
        "<Column Name='Speed' Width='80' Type='Variable'><Variable Name='SPEED[]' Type='REAL' Format='0.00' MinValue='0' MaxValue='100'/></Column>" +
        "<Column Name='Note' Type='DB'><DB Module='M' Key='Note#' Default='-'/></Column></Tab>" +
        "<Tab Name='Two' UpperBound='3' Simulate='TRUE'>" +
        "<Column Name='Out' Width='60' Type='Variable' Toggle='TRUE'><Variable Name='$OUT[]'/>" +
        "<Toggle Value='TRUE'>On</Toggle><Toggle Value='FALSE'>Off</Toggle></Column></Tab>";

    /// <summary>
    /// Each line gives a name, a type and then one value per element. SPEED[1..3] is 1.5, 2, 3 and
    /// $OUT[1..3] is 0, 1, 0. $IOSIM_OPT starts FALSE for the Sim I/O test.
    /// </summary>
    internal const string Variables = "$NUM_AX INT 3\nSPEED[] REAL 1.5 2 3\n$OUT[] BIT 0 1 0\n$IOSIM_OPT BOOL FALSE\n";

    [Fact]
    public void OpenShowsTheNamedTabWithTitleWidthSoftKeysAndData()
    {
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables))
        {
            // The lowercase "two" still selects tab Two (index 1), so the tab name must match
            // regardless of case.
            w.Open(w.ConfigFile, "two");

            Assert.Equal("List (KRCListMonitor)", w.Form.Text);
            Assert.Equal(400, w.Form.PlugIn.PreferedSize.Width);
            Assert.Equal(new[] { "First", "Two" }, w.Tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Equal(1, w.Tabs.SelectedIndex);
            // Seven keys: Tab + on key 0, the tab's one editable column (Out) on key 5, and Close
            // on the last key.
            Assert.Equal(new[] { "Tab +", "", "", "", "", "Out", "Close" }, w.SoftKeys);
            // Row 2 of Out reads $OUT[2], which is 1, so the toggle column shows "True" rather
            // than its toggle label.
            Assert.Equal("True", w.Cell(2, 1));
            w.Press(Keys.Down);
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(2, 1));
        }
    }

    [Fact]
    public void TextColumnNumbersTheRowsFromBoundsReadFromAVariable()
    {
        // Rows run from LowerBound 3 to $NUM_AX = 5, giving 5 - 3 + 1 = 3 rows. The # in the text
        // is replaced by the record number, not the grid row.
        using (MonitorWindow w = new MonitorWindow("<Tab LowerBound='3' UpperBound='$NUM_AX'><Column Width='60'><Text>Axis #</Text></Column></Tab>", "$NUM_AX INT 5").Open())
        {
            Assert.Equal(3, w.Grid.RowCount);
            Assert.Equal(new[] { "Axis 3", "Axis 4", "Axis 5" }, new[] { w.Cell(1, 1), w.Cell(2, 1), w.Cell(3, 1) });
        }
    }

    [Fact]
    public void VariableColumnsShowFormattedElementsAndFollowChanges()
    {
        string tab = "<Tab UpperBound='2'>" +
            "<Column Width='50' Type='Variable'><Variable Name='SPEED[]' Type='REAL' Format='0.00'/></Column>" +
            "<Column Width='50' Type='Variable'><Variable Name='COUNT[]' Type='INT' Format='000'/></Column>" +
            "<Column Width='50' Type='Variable'><Variable Name='FLAG[]'/></Column>" +
            "<Column Width='50' Type='Variable'><Variable Name='$OUT[]'/></Column></Tab>";
        using (MonitorWindow w = new MonitorWindow(tab, "SPEED[] REAL 1.5 2.25\nCOUNT[] INT 7 8\nFLAG[] BOOL TRUE FALSE\n$OUT[] BIT 0 1").Open())
        {
            // The formats apply: 1.5 with 0.00 shows "1.50" and 7 with 000 shows "007". The
            // unformatted BOOL shows its stored "TRUE", while BIT 0 shows "False".
            Assert.Equal(new[] { "1.50", "007", "TRUE", "False" }, new[] { w.Cell(1, 1), w.Cell(1, 2), w.Cell(1, 3), w.Cell(1, 4) });

            // The values change after Open with no refresh call, so the cells are expected to
            // follow variable changes on their own.
            w.Model.Robot.KRLVariables["SPEED[2]"].RawValue = 9.5;
            w.Model.Robot.KRLVariables["$OUT[2]"].RawValue = false;

            Assert.Equal("9.50", w.Cell(2, 1));
            Assert.Equal("False", w.Cell(2, 4));
        }
    }

    [Fact]
    public void DbColumnShowsUserTextsOrTheDefault()
    {
        using (MonitorWindow w = new MonitorWindow("<Tab UpperBound='2'><Column Width='80' Type='DB'><DB Module='M' Key='Note#' Default='-'/></Column></Tab>"))
        {
            // The text is stored before Open under Note2, the key of record 2. Row 1 finds no text
            // and shows the default.
            w.Model.UserText.SetConfigString("oiled", "M", "Note2");
            w.Open();

            Assert.Equal("-", w.Cell(1, 1));
            Assert.Equal("oiled", w.Cell(2, 1));
        }
    }

    [Fact]
    public void DllColumnShowsTheValuesOfAClassFromAnOutsideAssembly()
    {
        // Path is this test assembly's own file, so TenfoldColumn below is loaded back from it.
        // With LowerBound 4, row 1 gives (1 + 4 - 1) * 10 = 40.
        string tab = "<Tab LowerBound='4' UpperBound='5'><Column Width='60' Type='Dll'><Dll><Path>" + typeof(TenfoldColumn).Assembly.Location +
            "</Path><Class>TenfoldColumn</Class></Dll></Column></Tab>";
        using (MonitorWindow w = new MonitorWindow(tab).Open())
        {
            Assert.Equal("40", w.Cell(1, 1));
            Assert.Equal("50", w.Cell(2, 1));
        }
    }

    [Fact]
    public void EnterOrOkWritesAnEditedValueAndEscapeDropsIt()
    {
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables).Open())
        {
            // Cell (1, 2) is the Speed column of record 1. Edit types the value and commits it.
            // The success is expected to add one log book entry.
            w.MoveTo(1, 2);
            w.Edit("42.5");
            Assert.Equal(42.5, w.Variable("SPEED[1]"));
            Assert.Equal("42.50", w.Cell(1, 2));
            Assert.Equal("SPEED[1] set to 42.5", w.Model.LogBook.Entries.Last().Text);

            // The column's soft key opens the editor, and the keys are relabeled to OK and Cancel
            // on keys 5 and 6.
            w.SoftKey("Speed");
            Assert.Equal(new[] { "", "", "", "", "", "OK", "Cancel" }, w.SoftKeys);
            w.Editor.Text = "7";
            w.SoftKey("OK");
            Assert.Equal(7.0, w.Variable("SPEED[1]"));

            w.Press(Keys.Return);
            w.Editor.Text = "8";
            // Escape during an edit drops the typed 8 and closes only the editor; the form stays
            // open.
            w.Press(Keys.Escape);
            Assert.Equal(7.0, w.Variable("SPEED[1]"));
            Assert.False(w.Editor.Visible);
            Assert.False(w.Form.IsDisposed);
        }
    }

    [Fact]
    public void IconAndToggleCellsStepToTheNextValueWhenEdited()
    {
        string tab = "<Tab UpperBound='2'>" +
            "<Column Width='50' Type='Variable' ShowIcon='TRUE'><Variable Name='FLAG[]'/><ShowIcon Value='TRUE'>{folder}/on.png</ShowIcon><ShowIcon Value='FALSE'>{folder}/off.png</ShowIcon></Column>" +
            "<Column Width='50' Type='Variable' Toggle='TRUE'><Variable Name='$OUT[]'/><Toggle Value='TRUE'>On</Toggle><Toggle Value='FALSE'>Off</Toggle></Column></Tab>";
        using (MonitorWindow w = new MonitorWindow(tab, "FLAG[] BOOL TRUE FALSE\n$OUT[] BIT 0 1"))
        {
            // The icon paths use {folder}, so the images are written into w.Folder before Open
            // reads them.
            new Bitmap(4, 4).Save(Path.Combine(w.Folder, "on.png"), ImageFormat.Png);
            new Bitmap(4, 4).Save(Path.Combine(w.Folder, "off.png"), ImageFormat.Png);
            w.Open();

            // Return on an icon or toggle cell steps to the next value without opening an editor.
            // FLAG[1] goes from TRUE to FALSE and $OUT[1] from 0 to 1.
            w.Press(Keys.Return);
            w.MoveTo(1, 2);
            w.Press(Keys.Return);

            Assert.Equal(false, w.Variable("FLAG[1]"));
            Assert.Equal(true, w.Variable("$OUT[1]"));
            Assert.Equal("True", w.Cell(1, 2));
        }
    }

    [Fact]
    public void TabPlusStepsToTheNextTabWrappingAndEachTabKeepsItsCell()
    {
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables).Open())
        {
            // Tab One keeps (3, 2). On tab Two, Down moves from its first cell to (2, 1). Each
            // later Tab + restores the cell that tab last had, wrapping from the last tab to the
            // first.
            w.MoveTo(3, 2);
            w.SoftKey("Tab +");
            Assert.Equal(1, w.Tabs.SelectedIndex);
            w.Press(Keys.Down);

            w.SoftKey("Tab +");
            Assert.Equal(0, w.Tabs.SelectedIndex);
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(3, 2));

            w.SoftKey("Tab +");
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(2, 1));

            // With no tab selected, Tab + is expected to start at the first tab.
            w.Tabs.SelectedIndex = -1;
            w.SoftKey("Tab +");
            Assert.Equal(0, w.Tabs.SelectedIndex);
        }
    }

    [Fact]
    public void SimOnOffFlipsTheIoSimulationOnAnOfficeLiteMachine()
    {
        // The Office Lite setting is static, so the finally block restores it and other tests are
        // unaffected even when this one fails.
        MonitorWindow.SetOfficeLite(true);
        try
        {
            using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables))
            {
                w.Open(w.ConfigFile, "Two");

                // Tab Two is marked Simulate, which gives it the Sim I/O key. Each press flips
                // $IOSIM_OPT.
                w.SoftKey("Sim I/O");
                Assert.Equal(true, w.Variable("$IOSIM_OPT"));
                w.SoftKey("Sim I/O");
                Assert.Equal(false, w.Variable("$IOSIM_OPT"));
            }
        }
        finally
        {
            MonitorWindow.SetOfficeLite(false);
        }
    }

    [Fact]
    public void TypedLettersAndDigitsSelectTheRowThatStartsWithThemAfterAPause()
    {
        using (MonitorWindow w = new MonitorWindow("<Tab LowerBound='8' UpperBound='12'><Column Width='60'><Text>A#</Text></Column></Tab>").Open())
        {
            // Shift+A, 1, a 300 ms pause and another 1 build "A11". The current cell does not move
            // while typing. After a 1000 ms pause, row 4 is selected, whose text is A11 because
            // rows run from record 8 to 12.
            w.Grid.OnCurrentCellKeyDown(new KeyEventArgs(Keys.A | Keys.Shift));
            w.Press(Keys.D1);
            w.Pump(300);
            w.Press(Keys.D1);
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(1, 1));

            w.Pump(1000);
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(4, 1));
        }
    }

    [Fact]
    public void ModeChangeDropsAnEditNoLongerAllowedAndRebuildsTheSoftKeys()
    {
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables).Open())
        {
            w.MoveTo(1, 2);
            w.Press(Keys.Return);
            Assert.True(w.Editor.Visible);

            // Automatic mode closes the open Speed edit. Only the DB column Note stays editable,
            // so it moves to key 5.
            w.Model.Robot.ModeOperation = Robot.OperationModes.Automatic;

            Assert.False(w.Editor.Visible);
            Assert.Equal(new[] { "Tab +", "", "", "", "", "Note", "Close" }, w.SoftKeys);
        }
    }

    [Fact]
    public void LanguageChangeTranslatesTitleTabsAndColumnSoftKeys()
    {
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables).Open())
        {
            // German labels follow at once. "Tempo" is the Speed key and opens the editor on
            // column 2. Switching back keeps the edit and relabels its key to OK.
            w.Model.Language.Current = "de";

            Assert.Equal("Liste (KRCListMonitor)", w.Form.Text);
            Assert.Equal("Erste", w.Tabs.TabPages[0].Text);

            w.SoftKey("Tempo");
            Assert.True(w.Editor.Visible);
            Assert.True(w.Grid.CurrentCell.HasCurrentCellAt(1, 2));

            w.Model.Language.Current = "en";
            Assert.True(w.Editor.Visible);
            Assert.Equal("OK", w.SoftKeys[5]);
        }
    }

    [Fact]
    public void EscapeOrCloseClosesTheMonitorAndEndsItsSubscriptions()
    {
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables).Open())
        {
            // Escape with no edit open closes the form. The short Pump lets the close finish
            // before the event fields are checked.
            w.Press(Keys.Escape);
            w.Pump(50);

            Assert.True(w.Form.IsDisposed);
            // Null event fields mean the monitor removed every handler it had added to the model,
            // the robot and the variable.
            Assert.Null(Subscribers(w.Model, "UserModeChanged"));
            Assert.Null(Subscribers(w.Model.Robot, "ModeOperationChanged"));
            Assert.Null(Subscribers(w.Model.Robot.KRLVariables["SPEED[]"], "changed"));
        }
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables).Open())
        {
            w.SoftKey("Close");
            Assert.True(w.Form.IsDisposed);
        }
    }

    [Fact]
    public void ShiftRightAndLeftScrollTheColumnsSideways()
    {
        using (MonitorWindow w = new MonitorWindow(TwoTabs, Variables).Open())
        {
            // Shift+Right scrolls the columns so the current cell leaves the view without moving
            // it; Shift+Left brings it back.
            w.Grid.OnCurrentCellKeyDown(new KeyEventArgs(Keys.Shift | Keys.Right));
            Assert.False(w.Grid.CurrentCell.IsVisible);

            w.Grid.OnCurrentCellKeyDown(new KeyEventArgs(Keys.Shift | Keys.Left));
            Assert.True(w.Grid.CurrentCell.IsVisible);
        }
    }

    /// <summary>
    /// Reads a private instance field, such as an event's backing delegate, by reflection. A name
    /// that matches no field makes GetField return null, so the GetValue call throws.
    /// </summary>
    private static object Subscribers(object owner, string field)
    {
        return owner.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(owner);
    }
}

/// <summary>
/// A column of an outside assembly: ten times the record number.
/// </summary>
public class TenfoldColumn : IKLMColumnData
{
    /// <summary>
    /// The events are never raised, and the setters below ignore their values, so the column is
    /// read-only and never refreshes.
    /// </summary>
    public event KLMDataChangedEventHandler KLMDataChanged;
    public event EventHandler KLMEditableChanged;

    public int Col { set { } }
    public int LowerBound { get; set; }
    public int UpperBound { get; set; }
    public bool IsEditable { get { return false; } }
    public bool IsEditableInAutomaticMode { get { return false; } }
    public IRobot Robot { set { } }
    public IKRCModel KrcModel { set { } }
    public XmlNode Node { set { } }

    /// <summary>
    /// gridRow counts from 1, so row 1 maps to record LowerBound.
    /// </summary>
    public object GetValue(int gridRow) { return (gridRow + LowerBound - 1) * 10; }
    public bool SetValue(int gridRow, object val) { return false; }
    public void StartDataRefresh() { }
    public void StopDataRefresh() { }
}
