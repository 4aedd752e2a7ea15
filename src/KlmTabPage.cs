/*
 * Builds one monitor page from a Tab node. ReadXml reads the tab's name, simulate flag and row
 * bounds, then creates one data provider and one appearance for each Column node, chosen by the
 * column's Type. AddColumns then sizes the grid to those bounds and columns. While the page
 * refreshes, the query and save handlers pass only visible data rows to the provider of the
 * matching column, and provider change events redraw that column's visible rows. Grid column n
 * maps to array index n - 1, because column 0 is the row header. The soft key bar switches between
 * a normal bar, rebuilt from the current mode and user level, and a fixed OK/Cancel bar while a
 * cell is edited.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using BelneVel.KRCModel;
using BelneVel.KLMInterfaces;
using BelneVel.KRCRobotInterface;
using System.ComponentModel; 
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Syncfusion.Windows.Forms.Grid;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Handles grid, creates and provides dataproviders for grid
    /// </summary>
    internal class KlmTabPage : TabPage
    {
        Grid grid;

        /// <summary>
        /// Read from the Name attribute; used as the language key of the tab text and as the name
        /// of the normal soft key bar.
        /// </summary>
        private string tabName = string.Empty;

        /// <summary>
        /// True when the tab's Simulate attribute reads TRUE in any case; only then can the normal
        /// bar offer the simulation key.
        /// </summary>
        private bool isDigitalIO;

        private int colCount;
        /// <summary>
        /// Row range read from the tab node: the grid gets upperBound - lowerBound + 1 data rows,
        /// so bounds 1 and 64 give 64 rows, and each column provider receives both bounds.
        /// </summary>
        private int lowerBound;
        private int upperBound;

        /// <summary>
        /// Parallel arrays with one entry per Column node; entry i serves grid column i + 1.
        /// </summary>
        private IKLMColumnData[] columns;
        private ColumnAppearance[] colAppearance;

        /// <summary>
        /// skbNormal is rebuilt on every SetStandardSKBar, while skbEdit is built once in the
        /// constructor.
        /// </summary>
        private BelneVel.KRCModel.Commands.SoftKeyBar skbNormal;
        private BelneVel.KRCModel.Commands.SoftKeyBar skbEdit;

        public ColumnAppearance[] ColAppearance
        {
            get
            {
                return colAppearance;
            }
        }

        /// <summary>
        /// Keeps the grid handlers from being attached twice.
        /// </summary>
        private bool areGridEventsRunning;

        #region Constructor
        public KlmTabPage()
            : base()
        {
            CreateSoftKeyBarEdit();

            grid = new Grid();
            grid.SetParentTabPage(this);
            Controls.Add(grid);
        }
        #endregion

        internal string TabName
        {
            get
            {
                return this.tabName;
            }
        }

        /// <summary>
        /// Needs ReadXml to have run first, since Columns, colAppearance and the bounds come from
        /// it.
        /// </summary>
        internal void AddColumns()
        {
            this.SuspendLayout();

            // important for scrolling in xml file, because it takes very low additional memory space
            // so requested line can be shown, and others line above or below remain in memory to be shown 
            // when user scrolls
            grid.BeginUpdate();

            Grid.ResetVolatileData();
            grid.ColCount = this.Columns.Length;            
            grid.RowCount = upperBound - lowerBound + 1;

            for (int i = 0; i < this.Columns.Length; i++)
            {
                // A width of -1 in the configuration hides the column by giving it zero width.
                if (colAppearance[i].Width != -1)
                    grid.ColWidths[i + 1] = colAppearance[i].Width;
                else
                    grid.ColWidths[i + 1] = 0; //hide column

                // An icon column takes precedence over a toggle column when both flags are set;
                // any other column is plain text.
                if (colAppearance[i].IsIconColumn)
                    grid.ColStyles[i + 1].CellType = "ImageCell";
                else if (colAppearance[i].IsToggleColumn)
                    grid.ColStyles[i + 1].CellType = "ToggleCell";
                else
                    grid.ColStyles[i + 1].CellType = "TextCell";
            }

            grid.EndUpdate();

            this.ResumeLayout();
        }

        /// <summary>
        /// Tab attributes are read first because the providers created next copy the row bounds.
        /// </summary>
        internal void ReadXml(XmlNode tabNode)
        {
            ReadTabNode(tabNode);
            CreateDataProvider(tabNode.SelectNodes("Column"));
            Text = Language.GetString(tabName);
        }

        private void ReadTabNode(XmlNode tabNode)
        {
            //name attribute
            try
            {
                // Each attribute is read in its own try, so a missing attribute, which makes the
                // lookup null, only sets that attribute to its default.
                tabName = tabNode.Attributes["Name"].Value;
            }
            catch { this.tabName = string.Empty; }

            //simulate attribute
            try
            {
                string isV = tabNode.Attributes["Simulate"].Value.ToUpper();
                if (isV == "TRUE")
                    this.isDigitalIO = true;
                else
                    this.isDigitalIO = false;
            }
            catch { isDigitalIO = false; }

            //lowerbound attribute
            try
            {
                string lb = tabNode.Attributes["LowerBound"].Value;
                // A value containing '$' is taken as a robot variable name whose raw value is
                // parsed; any failure, including a non-numeric value, gives 1.
                if (lb.IndexOf('$') >= 0) //stand for variable
                    lowerBound = Int32.Parse(KRCListMonitor.robot.KRLVariables[lb].RawValue.ToString());
                else
                    lowerBound = Int32.Parse(tabNode.Attributes["LowerBound"].Value);
            }
            catch { lowerBound = 1;}

            //upperbound attribute
            try
            {
                // Read after lowerBound, which serves as its default, so a tab without UpperBound
                // shows a single row.
                string ub = tabNode.Attributes["UpperBound"].Value;
                if (ub.IndexOf('$') >= 0) //stand for variable
                    upperBound = Int32.Parse(KRCListMonitor.robot.KRLVariables[ub].RawValue.ToString());
                else
                    upperBound = Int32.Parse(tabNode.Attributes["UpperBound"].Value);
            }
            catch { upperBound = lowerBound; }        
        }

        private void CreateDataProvider(XmlNodeList colNodes)
        {
            string col_type;

            colCount = colNodes.Count;
            columns = new IKLMColumnData[colCount];
            colAppearance = new ColumnAppearance[colCount];
            // Icon and toggle entries are registered per grid column, so the tables are emptied
            // before this page's columns add theirs.
            grid.imageTable.Clear();
            grid.valueTable.Clear();

            for (int i = 0; i < colCount; i++)
            {
                colAppearance[i] = new ColumnAppearance();
                colAppearance[i].ReadAttributes(colNodes[i]);

                ReadIcons(i, colNodes[i]);
                ReadToggleValues(i, colNodes[i]);    //initializes toggles

                // determine type of data provider
                try
                {
                    // A missing Type attribute means Text, and the type is compared without regard
                    // to case.
                    col_type = colNodes[i].Attributes["Type"].Value;
                }
                catch { col_type = "Text"; }

                if (col_type.ToUpper().Equals("DB"))
                {
                    // DB, Variable and Text providers each get the child node of the same name as
                    // their configuration.
                    Columns[i] = new ColumnDataDB();
                    Columns[i].Node = colNodes[i].SelectSingleNode("DB");
                }
                else if (col_type.ToUpper().Equals("VARIABLE"))
                {
                    Columns[i] = new ColumnDataVariable();
                    Columns[i].Node = colNodes[i].SelectSingleNode("Variable");
                }

                else if (col_type.ToUpper().Equals("TEXT"))
                {
                    Columns[i] = new ColumnDataText();
                    Columns[i].Node = colNodes[i].SelectSingleNode("Text");
                }

                else if (col_type.ToUpper().Equals("DLL"))
                {
                    // The provider class is loaded from the assembly at Path and created by the
                    // name in Class; a missing node or a failed load is not caught here and leaves
                    // this method.
                    string assemblyFile = colNodes[i].SelectSingleNode("Dll").SelectSingleNode("Path").InnerText;
                    string className = colNodes[i].SelectSingleNode("Dll").SelectSingleNode("Class").InnerText;

                    Assembly assembly = Assembly.LoadFrom(assemblyFile);
                    Object instance = assembly.CreateInstance(className);
                    Columns[i] = (IKLMColumnData)instance;
                    Columns[i].Node = colNodes[i].SelectSingleNode("Dll");
                }
                else
                {
                    // An unknown type falls back to a text provider without a configuration node.
                    Columns[i] = new ColumnDataText();
                    Columns[i].Node = null;
                }


                // Every provider gets the shared model and robot, its zero-based column index and
                // the tab's row bounds.
                Columns[i].KrcModel = KRCListMonitor.thisKRCModel;
                Columns[i].Robot = KRCListMonitor.robot;
                Columns[i].Col = i; // used in query celll info at datadb plugin
                Columns[i].LowerBound = lowerBound;
                Columns[i].UpperBound = upperBound;
            }
        }

        /// <summary>
        /// Registers each ShowIcon child, matched without regard to case, for grid column index +
        /// 1, with the Value attribute as image path (empty if missing) and the node's inner text.
        /// </summary>
        internal void ReadIcons(int index, XmlNode colNode)
        {
            for (int i = 0; i < colNode.ChildNodes.Count; i++)
            {
                if (colNode.ChildNodes[i].Name.ToUpper().Equals("SHOWICON"))
                {
                    string iconPath;
                    string iconText;

                    try
                    {
                        iconPath = colNode.ChildNodes[i].Attributes["Value"].Value;
                    }
                    catch { iconPath = string.Empty; }
                    try
                    {
                        iconText = colNode.ChildNodes[i].InnerText;
                    }
                    catch { iconText = string.Empty; }
                    
                    grid.AddNewImage(index + 1, iconPath, iconText);
                }
            }
        }

        /// <summary>
        /// Registers each Toggle child for grid column index + 1, passing the Value attribute
        /// (empty if missing) as the original value and the node's inner text as the new one.
        /// </summary>
        internal void ReadToggleValues(int index, XmlNode colNode)
        {
            for (int i = 0; i < colNode.ChildNodes.Count; i++)
            {
                if (colNode.ChildNodes[i].Name.ToUpper().Equals("TOGGLE"))
                {
                    string originalVal;
                    string newVal;

                    try
                    {
                        originalVal = colNode.ChildNodes[i].Attributes["Value"].Value;
                    }
                    catch { originalVal = string.Empty; }
                    try
                    {
                        newVal = colNode.ChildNodes[i].InnerText;
                    }
                    catch { newVal = string.Empty; }

                    grid.AddToggleValues(index + 1, originalVal, newVal);
                }
            }
        }

        #region Grid events
        /// <summary>
        /// The flag keeps repeated calls from attaching the handlers twice, while the header row is
        /// refreshed on every call.
        /// </summary>
        internal void AddGridEvents()
        {
            if (areGridEventsRunning == false)
            {
                areGridEventsRunning = true;

                grid.QueryCellInfo += new GridQueryCellInfoEventHandler(this.Grid_QueryCellInfo);
                grid.SaveCellInfo += new GridSaveCellInfoEventHandler(this.Grid_SaveCellInfo);
                grid.CurrentCellStartEditing += new CancelEventHandler(this.Grid_StartEditing);
                grid.CurrentCellEditingComplete += new EventHandler(this.Grid_EditingComplete);
            }
            Grid.RefreshRange(GridRangeInfo.Row(0));

        }

        /// <summary>
        /// Removing with new delegate instances works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        internal void RemoveGridEvents()  
        {
            if (areGridEventsRunning)
            {
                areGridEventsRunning = false;

                grid.QueryCellInfo -= new GridQueryCellInfoEventHandler(this.Grid_QueryCellInfo);
                grid.SaveCellInfo -= new GridSaveCellInfoEventHandler(this.Grid_SaveCellInfo);
                grid.CurrentCellStartEditing -= new CancelEventHandler(this.Grid_StartEditing);
                grid.CurrentCellEditingComplete -= new EventHandler(this.Grid_EditingComplete);
            }
        }

        /// <summary>
        /// overtaken from grid control because;
        /// default beeps when entering in a read-only mode column indepent of editable property
        /// so it can be checked wether column is editable or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void Grid_StartEditing(object sender, CancelEventArgs ea)
        {
            SetEditSKBar();
        }

        private void Grid_EditingComplete(object sender, EventArgs ea)
        {
            SetStandardSKBar();
        }

        /// <summary>
        /// Row 0 is the header, filled from the appearance data and translated. Data rows outside
        /// the visible range return unhandled, so providers are only asked for rows on screen.
        /// </summary>
        private void Grid_QueryCellInfo(object sender, GridQueryCellInfoEventArgs ea)
        {
            #region Ignore case

            if (ea.ColIndex <= 0)
                return; //Important the index column

            if (ea.ColIndex > this.colAppearance.Length)
                return; // it fits in while resizing columns

            #endregion

            if (ea.RowIndex == 0)
            {
                ea.Style.Enabled = false; //important for not editing, each column can be changed when header is selected

                ea.Style.HorizontalAlignment = colAppearance[ea.ColIndex - 1].Alignment;
                ea.Style.CellValue = Language.GetString(colAppearance[ea.ColIndex - 1].Name);

                ea.Handled = true;
                return;
            }
            
            if (ea.RowIndex < grid.TopRowIndex)
                return; //since whole table was set up (for saving memory) // first 10 lines of xml file would be visited repeatedly, if used`
          
            if (ea.RowIndex > this.grid.ViewLayout.LastVisibleRow)
                return;

            ea.Style.Enabled = true;

            ea.Style.HorizontalAlignment = this.colAppearance[ea.ColIndex - 1].Alignment;

            // The grid row index is passed unchanged; the provider holds the tab's bounds itself.
            ea.Style.CellValue = columns[ea.ColIndex - 1].GetValue(ea.RowIndex);


            // avoids that DefaultGridModel.GridQueryCellInfo fires
            ea.Handled = true;
        }

        /// <summary>
        /// Applies the same filters as the query handler, so only visible data cells are written
        /// back to the provider of their column.
        /// </summary>
        private void Grid_SaveCellInfo(object sender, GridSaveCellInfoEventArgs ea)
        {
            #region Ignore case
            // parent (grid) called this event
            if (ea.Handled)
                return;

            if (ea.ColIndex <= 0)
                return; //Important the index column

            if (ea.ColIndex > this.colAppearance.Length)
                return; // it fits in while resizing columns

            if (ea.RowIndex < grid.TopRowIndex)
                return; //since whole table was set up (for saving memory) // first 10 lines of xml file would be visited repeatedly, if used

            if (ea.RowIndex > this.grid.ViewLayout.LastVisibleRow)
                return;
            #endregion

            Columns[ea.ColIndex - 1].SetValue(ea.RowIndex, ea.Style.CellValue); 

            ea.Handled = true;
        }
        #endregion

        public Grid Grid
        {
            get
            {
                return this.grid;
            }
        }

        public IKLMColumnData[] Columns
        {
            get
            {
                return columns;
            }
        }

        /// <summary>
        /// influences the destinguish of editing global and inline variables and io
        /// is manual t1 or manual t2
        /// </summary>
        internal bool IsModeOpTest
        {
            get
            {
                // True in either test mode; in that case even columns not editable in automatic
                // mode may be edited.
                bool modeIsT1 = (KRCListMonitor.robot.ModeOperation == Robot.OperationModes.Test1);
                bool modeIsT2 = (KRCListMonitor.robot.ModeOperation == Robot.OperationModes.Test2);
                return (modeIsT1 || modeIsT2);
            }
        }

        /// <summary>
        /// Needs the normal bar to exist. The button's text is matched against the first word of
        /// each header, which is how CreateSoftKeyBarNormal labels the keys, so a header "Speed
        /// limit" matches a key "Speed". The leftmost matching column is used, and with no match
        /// nothing happens.
        /// </summary>
        public void StartEdit(int button)
        {
            string str = skbNormal.Buttons[button].ButtonText;

            for (int col = 1; col <= this.Grid.ColCount; col++)
            {
                string value = this.Grid[0, col].CellValue.ToString();

                if (value.Split(' ')[0] == str)
                {
                    int currentCol;
                    int row;

                    // MoveTo keeps the current row and changes only the column.
                    this.Grid.CurrentCell.GetCurrentCell(out row, out currentCol);
                    this.Grid.CurrentCell.MoveTo(row, col);

                    // Hands on to the grid's Enter handling with the new cell current.
                    this.Grid.OnKeyEnterPressed();

                    break;
                }
            }
        }

        #region Menu Selection
        /// <summary>
        /// Column handlers are not guarded by a flag, so each call should follow a StopDataRefresh;
        /// the control's StartDataRefresh does this for every page.
        /// </summary>
        public void StartDataRefresh()
        {           
            AddGridEvents();

            for (int i = 0; i < Columns.Length; i++)
            {
                Columns[i].KLMDataChanged += new KLMDataChangedEventHandler(this.OnDataChanged);
                Columns[i].KLMEditableChanged += new EventHandler(this.OnEditableChanged);
                Columns[i].StartDataRefresh();
            }
        }

        public void StopDataRefresh()
        {
            RemoveGridEvents();

            for (int i = 0; i < Columns.Length; i++)
            {
                Columns[i].KLMDataChanged -= new KLMDataChangedEventHandler(this.OnDataChanged);
                Columns[i].KLMEditableChanged -= new EventHandler(this.OnEditableChanged);
                Columns[i].StopDataRefresh();
            }
        }
        #endregion

        /// <summary>
        /// Columns is null until ReadXml has run, so a page without configuration only updates its
        /// tab text.
        /// </summary>
        public void OnNewLanguage()
        {
            Text = Language.GetString(tabName);

            if (Columns != null)
            {
                for (int i = 0; i < Columns.Length; i++)
                {                    
                    Grid[0, i + 1].CellValue = Language.GetString(colAppearance[i].Name);
                }
            }
        }

        /// <summary>
        /// soft button of edit mode (see preview of soft buttons in VKRC) 
        /// is always equal and independent from tab in xml file
        /// </summary>
        private void CreateSoftKeyBarEdit()
        {
            // Keys 5 and 6 carry OK and Cancel with command numbers 20 and 21, and are the same on
            // every tab.
            skbEdit = new BelneVel.KRCModel.Commands.SoftKeyBar(KRCListMonitor.thisName, "skMain");
            skbEdit.SetButton(5, "OK", 20, string.Empty, KRCListMonitor.thisName);
            skbEdit.SetButton(6, "Cancel", 21, string.Empty, KRCListMonitor.thisName);
        }

        /// <summary>
        /// soft buttons of normal mode (see preview of soft button in VKRC) 
        /// come up to variables in xml file
        /// </summary>
        internal void CreateSoftKeyBarNormal()
        {
            skbNormal = new BelneVel.KRCModel.Commands.SoftKeyBar(KRCListMonitor.thisName, tabName);  

            // Key 0 is labelled only when the configuration has more than one Tab node; otherwise
            // it is left blank with command 0.
            if (XmlConfig.Instance.TabCount > 1)
                skbNormal.SetButton(0, "Tab +", 10, string.Empty, KRCListMonitor.thisName);
            else
                skbNormal.SetButton(0, string.Empty, 0, string.Empty, KRCListMonitor.thisName);

            // The simulation key needs both IsOfficeLite and the tab's Simulate flag.
            if (IsOfficeLite && isDigitalIO)
                skbNormal.SetButton(1, Language.GetString("SimOnOff"), 11, string.Empty, KRCListMonitor.thisName);
            else
                skbNormal.SetButton(1, string.Empty, 0, string.Empty, KRCListMonitor.thisName);

            // Editable columns take keys 5 down to 2 from the last column backwards; editable
            // columns beyond the fourth get no key.
            short softButtonIndex = 5;
            // A column qualifies when its provider is editable, it is editable in automatic mode
            // or a test mode is active, and its required user level is at most the current one.
            // With three columns where 2 and 0 qualify, column 2 gets key 5 with command 15 and
            // column 0 gets key 4 with command 14; keys 3 and 2 are not set here.
            for (int i = colAppearance.Length - 1; i >= 0 && softButtonIndex >= 2; i--)
            {
                if (Columns[i].IsEditable)
                {
                    if (Columns[i].IsEditableInAutomaticMode || IsModeOpTest)
                    {
                        if (ColAppearance[i].EditableForUser <= KRCListMonitor.thisKRCModel.UserMode)
                        {
                            string colname = Language.GetString(colAppearance[i].Name);

                            // Only the first word of the translated name becomes the label, which
                            // StartEdit compares against the header text.
                            skbNormal.SetButton(softButtonIndex, colname.Split(' ')[0], (short)(10 + softButtonIndex), string.Empty, KRCListMonitor.thisName);
                            softButtonIndex--;
                        }
                    }
                }
            }
            skbNormal.SetButton(6, "Close", 5002, string.Empty, "HMI"); //duplicate too, but exceptional case --> for outside direction
        }

        /// <summary>
        /// Reads an integer from the local machine registry on every access and is true only when
        /// it equals 1. A missing key, a missing value or a non-integer value gives false.
        /// </summary>
        internal bool IsOfficeLite
        {
            get
            {
                try
                {
                    using (RegistryKey rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\LANDALIA Roboter GmbH\\Version"))
                    {
                        int value = (int)rKey.GetValue("OfficeLite");
                    
                        return (value == 1);                   
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Rebuilt on every call, so the keys follow the current operation mode, user level,
        /// language and column state.
        /// </summary>
        internal void SetStandardSKBar()
        {
            CreateSoftKeyBarNormal();
            KRCListMonitor.SetSoftKeyBarEx(skbNormal);
        }

        internal void SetEditSKBar()
        {
            KRCListMonitor.SetSoftKeyBarEx(skbEdit);
        }

        private void OnDataChanged(object sender, KLMDataChangedEventArgs ea)
        {
            // ea.col is the provider's zero-based column, so provider 2 redraws grid column 3, and
            // only the rows from the top row to the last visible row.
            GridRangeInfo rangeInfo = GridRangeInfo.Cells(this.Grid.TopRowIndex, ea.col + 1, this.Grid.ViewLayout.LastVisibleRow, ea.col + 1);
            this.Grid.RefreshRange(rangeInfo);
        }

        /// <summary>
        /// actually refreshes nothing
        /// edit mode can be always activated and monval object does
        /// nothing when not permitted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="ea"></param>
        private void OnEditableChanged(object sender, EventArgs ea)
        {
        }

        internal void SelectLastCurrentCell()
        {
            CellPosition currentCell = CurrentConfig.Instance.LastCell;

            // A stored header cell moves to the first data cell, row 1 column 1; otherwise the
            // stored row and column are used as they are.
            if (currentCell.IsHeaderCell)
                Grid.CurrentCell.MoveTo(1, 1);
            else
                Grid.CurrentCell.MoveTo(currentCell.Row, currentCell.Column);

            Grid.CurrentCell.ScrollInView();
        }

        /// <summary>
        /// it is important if leaving tabpage or register to undo the changed motion dialog box
        /// when not confirmed by OK
        /// </summary>
        public void UndoEdit()
        {
            #region Ignore cases
            // Cancels the current cell's edit when its column fails any of the tests
            // CreateSoftKeyBarNormal uses to give a key: provider editable, allowed in the current
            // mode, user level high enough. Cells in column 0 or past the last column, and pages
            // without columns, are left alone.
            if (this.Grid.CurrentCell.ColIndex < 1)
                return; 

            if (Columns == null)
                return;

            if (this.Grid.CurrentCell.ColIndex > Columns.Length)
                return;
            #endregion

            if (Columns[this.Grid.CurrentCell.ColIndex - 1].IsEditable == false)
            {
                this.Grid.UndoEdit(); // Delete changes and dialog box, cancel edit mode for current cell
                return;
            }

            if (this.Grid.CurrentCell.ColIndex > Columns.Length)
                return;

            if (Columns[this.Grid.CurrentCell.ColIndex - 1].IsEditableInAutomaticMode == false && !IsModeOpTest)
            {
                this.Grid.UndoEdit(); // Delete changes and dialog box, cancel edit mode for current cell
                return;
            }


            if (ColAppearance == null)
                return;
            
            if (ColAppearance[this.Grid.CurrentCell.ColIndex - 1].EditableForUser > KRCListMonitor.thisKRCModel.UserMode)
            {
                this.Grid.UndoEdit(); // Delete changes and dialog box, cancel edit mode for current cell
            }        
        }
    }
}
