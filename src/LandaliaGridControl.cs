/*
 * Extends the Syncfusion grid with header and cell styling, three custom cell types and a guarded
 * editing state. The isEditActive flag gates editing: start-edit, change and delete events are
 * cancelled unless it is set, leaving the current cell is refused while it is set, and it is
 * cleared when editing completes. imageTable maps a key built from the grid column index and the
 * upper-cased value to an image or an alias text. valueTable lists each column's values in the
 * order they were added, which the image and toggle renderers cycle through. Resizing stretches
 * the last column to the client width, and the current cell is kept in view after row heights
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Syncfusion.Windows.Forms.Grid;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Summary for GridControl.
    /// </summary>
    internal class LandaliaGridControl : Syncfusion.Windows.Forms.Grid.GridControl
    {
        /// <summary>
        /// Keys are the column index in invariant digits followed by the upper-cased value, e.g.
        /// column 3 and value "on" give "3ON". AddNewImage stores an Image and AddToggleValues
        /// stores a string, so the type of an entry depends on which method added it.
        /// </summary>
        internal Hashtable    imageTable  = new Hashtable();
        /// <summary>
        /// Holds per grid column the upper-cased values in insertion order. The image and toggle
        /// renderers cycle through the list of the cell's column.
        /// </summary>
        internal Hashtable   valueTable   = new Hashtable();
        /// <summary>
        /// True from a granted edit request until editing completes; the cell event overrides below
        /// branch on it.
        /// </summary>
        public  bool          isEditActive = false;
        /// <summary>
        /// Set when an edit is abandoned through escape or UndoEdit, and reset when editing starts
        /// or completes.
        /// </summary>
        public  bool          isEditCancel = false;
        /// <summary>
        /// Records whether the current cell was visible just before a row height change, so it can
        /// be read after the change.
        /// </summary>
        private bool          isCurrentCellVisible = false;

        public LandaliaGridControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
			// Runs after InitializeComponent, so the Font and TableStyle it sets replace the ones
			// set there.
			InitializeComponentEx();
			imageTable.Clear();
			valueTable.Clear();
            SetCellModels();
            isEditActive = false;
        }
		private void InitializeComponent()
		{
			Syncfusion.Windows.Forms.Grid.GridStyleInfo gridStyleInfo1 = new Syncfusion.Windows.Forms.Grid.GridStyleInfo();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			//
			// LandaliaGridControl
			//
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.ColCount = 0;
			this.ControllerOptions = (Syncfusion.Windows.Forms.Grid.GridControllerOptions)81;
			this.DefaultGridBorderStyle = (Syncfusion.Windows.Forms.Grid.GridBorderStyle)6;
			this.DragSelectedCellsMouseButtonsMask = System.Windows.Forms.MouseButtons.None;
			this.EnterKeyBehavior = (Syncfusion.Windows.Forms.Grid.GridDirectionType)0;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.RowCount = 0;
			this.SelectCellsMouseButtonsMask = System.Windows.Forms.MouseButtons.Left;
			this.ShowCurrentCellBorderBehavior = (Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder)1;
			gridStyleInfo1.Font.Bold = false;
			gridStyleInfo1.Font.Facename = "Microsoft Sans Serif";
			gridStyleInfo1.Font.Italic = false;
			gridStyleInfo1.Font.Size = 8.25F;
			gridStyleInfo1.Font.Strikeout = false;
			gridStyleInfo1.Font.Underline = false;
			gridStyleInfo1.Font.Unit = System.Drawing.GraphicsUnit.Point;
			this.TableStyle = gridStyleInfo1;
			this.ThemesEnabled = true;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		/// <summary>
		/// Registers the header, column header, row header and standard base styles, plus a table
		/// style that wraps and auto-sizes text, so cells based on Standard grow with their
		/// content.
		/// </summary>
		private void InitializeComponentEx()
		{
			//
			// LandaliaGridControl
			//
			this.TabStop = true;
			this.TabIndex = 0;
			this.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle1 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle2 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle5 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle4 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridStyleInfo gridStyleInfo1 = new Syncfusion.Windows.Forms.Grid.GridStyleInfo();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.Cell;
			//
			// 
			// 
			gridBaseStyle1.Name = "Header";
			gridBaseStyle1.StyleInfo.Borders.Bottom = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)1);
			gridBaseStyle1.StyleInfo.Borders.Left = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)1);
			gridBaseStyle1.StyleInfo.Borders.Right = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)1);
			gridBaseStyle1.StyleInfo.Borders.Top = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)1);
			gridBaseStyle1.StyleInfo.CellType = "Header";
			gridBaseStyle1.StyleInfo.Font.Bold = false;
			gridBaseStyle1.StyleInfo.Font.Facename = "Microsoft Sans Serif";
			gridBaseStyle1.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Control);
			gridBaseStyle1.StyleInfo.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
			//
			// 
			// 
			gridBaseStyle2.Name = "Column Header";
			// Inherits borders, font, interior and vertical alignment from the Header style, and
			// only overrides the alignment.
			gridBaseStyle2.StyleInfo.BaseStyle = "Header";
			gridBaseStyle2.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
			//
			// 
			// 
			gridBaseStyle5.Name = "Row Header";
			gridBaseStyle5.StyleInfo.BaseStyle = "Header";
			gridBaseStyle5.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Left;
			gridBaseStyle5.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, 
			new Syncfusion.Drawing.BrushInfoColorArrayList(new Color[] {System.Drawing.Color.FromArgb(((System.Byte)(238)), ((System.Byte)(234)), ((System.Byte)(216))), System.Drawing.Color.FromArgb(((System.Byte)(203)), ((System.Byte)(199)), ((System.Byte)(184)))}));

			//
			gridBaseStyle4.Name = "Standard";
			gridBaseStyle4.StyleInfo.AutoSize = true;
			gridBaseStyle4.StyleInfo.Borders.Bottom = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)6, System.Drawing.SystemColors.Control, Syncfusion.Windows.Forms.Grid.GridBorderWeight.Thin);
			gridBaseStyle4.StyleInfo.Borders.Left = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)1);
			gridBaseStyle4.StyleInfo.Borders.Right = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)6, System.Drawing.SystemColors.Control, Syncfusion.Windows.Forms.Grid.GridBorderWeight.Thin);
			gridBaseStyle4.StyleInfo.Borders.Top = new Syncfusion.Windows.Forms.Grid.GridBorder((Syncfusion.Windows.Forms.Grid.GridBorderStyle)1);
			gridBaseStyle4.StyleInfo.Font.Facename = "Microsoft Sans Serif";
			gridBaseStyle4.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Window);
			// All four styles are added together, and the BaseStyle names "Header" and "Standard"
			// refer to entries in this map.
			this.BaseStylesMap.AddRange(new Syncfusion.Windows.Forms.Grid.GridBaseStyle[] {gridBaseStyle1,gridBaseStyle2,gridBaseStyle5,gridBaseStyle4});

			//
			gridStyleInfo1.AutoSize = true;
			gridStyleInfo1.BaseStyle = "Standard";
			gridStyleInfo1.Font.Bold = false;
			gridStyleInfo1.Font.Facename = "Microsoft Sans Serif";
			gridStyleInfo1.Font.Italic = false;
			gridStyleInfo1.Font.Size = 8.25F;
			gridStyleInfo1.Font.Strikeout = false;
			gridStyleInfo1.Font.Underline = false;
			gridStyleInfo1.Font.Unit = System.Drawing.GraphicsUnit.Point;
			gridStyleInfo1.WrapText = true;
			this.TableStyle = gridStyleInfo1;
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		/// <summary>
		/// Clears the registered cell models first, then registers the three custom types under
		/// ImageCell, TextCell and ToggleCell.
		/// </summary>
		internal void SetCellModels()
		{	
			//Grid Image Cell Type
			CellModels.Clear();
			GridImageCellModel  imageModel  = new GridImageCellModel(Model);
			CellModels.Add("ImageCell", imageModel);

                        //Grid Text Cell Type
                        GridTextCellModel gridTextCellModel = new GridTextCellModel(Model);
                        CellModels.Add("TextCell", gridTextCellModel);

                        //Grid Toggle Cell Type
                        GridToggleCellModel gridToggleCellModel = new GridToggleCellModel(Model);
                        CellModels.Add("ToggleCell", gridToggleCellModel);
                }


                /// <summary>
                /// Looks up the models by name, so SetCellModels must have run first. The text and
                /// toggle models clear their renderers' row height caches, while the image model's
                /// reset does nothing.
                /// </summary>
                internal void ResetCellModels()
                {
			((GridImageCellModel)(CellModels["ImageCell"])).ResetCellModel();
                        ((GridTextCellModel)(CellModels["TextCell"])).ResetCellModel();
                        ((GridToggleCellModel)(CellModels["ToggleCell"])).ResetCellModel();
                }


                /// <summary>
                /// An edit still flagged as open when a cell is activated is cancelled, so a newly
                /// activated cell does not start in edit mode.
                /// </summary>
                protected override void OnCurrentCellActivated(EventArgs e)
                {
			base.OnCurrentCellActivated(e);

			if (isEditActive)
			{
				this.CurrentCell.CancelEdit();
			}
			
                }


                /// <summary>
                /// When no edit was granted, any edit the click may have started is cancelled, so a
                /// click only selects.
                /// </summary>
                protected override void OnMouseUp(MouseEventArgs e)
                {
			base.OnMouseUp(e);

			if (!isEditActive) 
			{
				this.CurrentCell.CancelEdit();
			}
			
                }


                /// <summary>
                /// While editing, the current cell cannot be left until the edit ends.
                /// </summary>
                protected override void OnCurrentCellDeactivating(CancelEventArgs e)
                {
			if (isEditActive)
			{
				e.Cancel = true;
			}
				base.OnCurrentCellDeactivating(e);
                }


                /// <summary>
                /// Only data cells are recoloured; row 0 and column 0 are headers. Without focus
                /// every data cell looks plain. With focus, the current cell is highlighted unless
                /// it is being edited, where normal colours suit the editor.
                /// </summary>
                protected override void OnPrepareViewStyleInfo(GridPrepareViewStyleInfoEventArgs e)
                {
                  base.OnPrepareViewStyleInfo(e);

			if ((e.ColIndex == 0) || (e.RowIndex == 0))
			{
				return;
			}
			if (!this.Focused)
			{
				e.Style.BackColor = SystemColors.Window;
				e.Style.TextColor = SystemColors.ControlText;
			}
			else
			{
				if (this.CurrentCell.HasCurrentCellAt(e.RowIndex, e.ColIndex))
				{
					if (this.isEditActive)
					{
						e.Style.BackColor = SystemColors.Window;
						e.Style.TextColor = SystemColors.ControlText;
					}
					else
					{
						e.Style.BackColor = SystemColors.Highlight;
						e.Style.TextColor = SystemColors.HighlightText;
					}
				}
				else
				{
					e.Style.BackColor = SystemColors.Window;
					e.Style.TextColor = SystemColors.ControlText;
				}
			}
					
	}


                /// <summary>
                /// Stores the new position in the shared configuration unless it is a header cell.
                /// </summary>
                protected override void OnCurrentCellMoved(GridCurrentCellMovedEventArgs e)
                {
			base.OnCurrentCellMoved(e);
			CellPosition cellPosition = new CellPosition(this.CurrentCell.RowIndex, this.CurrentCell.ColIndex);
			if (!cellPosition.IsHeaderCell)
				CurrentConfig.Instance.LastCell = cellPosition;
                }


                protected override void OnResize(System.EventArgs e)
                {
			base.OnResize (e);
			ResizeToFitLastColumn();
                }


                /// <summary>
                /// Gives the last column whatever width columns 1 to ColCount-1 leave free.
                /// Example: client width 500 with no row headers and columns at 150 and 200; the
                /// total of 350 differs from 500, so the last column becomes 500 - 150 = 350.
                /// </summary>
                internal void ResizeToFitLastColumn()
                {
			int width = this.ClientSize.Width - (Properties.RowHeaders ? ColWidths[0] : 0);
			int colWidth = ColWidths.GetTotal(1, ColCount);
			int lastColsWidths = ColWidths.GetTotal(1, ColCount-1);
			if (colWidth != width)
			{
				ColWidths[ColCount] = width - lastColsWidths; 
			}
                }



		/// <summary>
		/// A path containing ".ICO" anywhere, in any case, is read as an icon and converted to a
		/// bitmap; any other path is loaded as an image file. Hashtable.Add throws on a repeated
		/// column/value key before the value is appended to the column's list, so each pair can be
		/// added only once.
		/// </summary>
		internal void AddNewImage(int gridCol, string val, string imagePath)
                {
			Image image;
			if (imagePath.ToUpper().IndexOf(".ICO") >= 0)
			{
				// ToBitmap returns a separate bitmap, so the icon can be disposed right after.
				using (Icon icon = new Icon(imagePath))
					image = icon.ToBitmap();
			}
			else
			{
				image = Image.FromFile(imagePath);
			}

			string key = gridCol.ToString(System.Globalization.CultureInfo.InvariantCulture) + val.ToUpper();

			imageTable.Add(key, image);
			ColumnValues(gridCol).Add(val.ToUpper());
                }

		/// <summary>
		/// Uses the same key scheme as AddNewImage but stores the alias text that the toggle
		/// renderer shows in place of the value.
		/// </summary>
		internal void AddToggleValues(int gridCol, string val, string alias)
                {
			string key = gridCol.ToString(System.Globalization.CultureInfo.InvariantCulture) + val.ToUpper();

			imageTable.Add(key, alias);
			ColumnValues(gridCol).Add(val.ToUpper());
                }

		/// <summary>
		/// The values of one grid column; a column without any gets an empty list.
		/// </summary>
		internal ArrayList ColumnValues(int gridCol)
                {
			// The list is created on first use, so callers can read or append without checking.
			if (!valueTable.ContainsKey(gridCol))
				valueTable.Add(gridCol, new ArrayList());
			return (ArrayList)valueTable[gridCol];
                }



                /// <summary>
                /// Editing starts only after isEditActive has been set; any other attempt by the
                /// grid, such as from typing or clicking, is cancelled. A granted start clears a
                /// leftover cancel flag.
                /// </summary>
                protected override void OnCurrentCellStartEditing(CancelEventArgs e)
                {
			if (!isEditActive)
			{
				e.Cancel = true;
			}
			else
			{
				base.OnCurrentCellStartEditing(e);
				isEditCancel = false;
			}
                }


		protected override void OnCurrentCellEditingComplete(EventArgs e)
                {
			base.OnCurrentCellEditingComplete(e);
			// Every completion leaves edit mode, whether the edit was committed or cancelled.
			isEditActive = false;  
			if (isEditCancel)
			{
				isEditCancel = false;
			}
                }


		/// <summary>
		/// Outside edit mode, changes are refused and the editor is closed, which keeps cells
		/// read-only unless an edit was granted.
		/// </summary>
		protected override void OnCurrentCellChanging(CancelEventArgs e)
                {
			if (!isEditActive)
			{
				e.Cancel = true;
				this.CurrentCell.CancelEdit();
			}
			else
			{
				base.OnCurrentCellChanging(e);
			}
                }

		/// <summary>
		/// Deleting cell content is refused unless an edit is active.
		/// </summary>
		protected override void OnCurrentCellDeleting(CancelEventArgs e)
                {
			if (!isEditActive)
			{
				e.Cancel = true;
			}
				base.OnCurrentCellDeleting(e);
                }

		public void UndoEdit()
		{
			if (isEditActive)
			{
				int row;
				int col;
				// Only a data cell, with row and column above 0, is cancelled. isEditCancel is set
				// before CancelEdit so it is already set while the cancel runs.
				this.CurrentCell.GetCurrentCell(out row, out col);
				if ((row > 0) && (col > 0))
				{
					isEditCancel = true;
					this.CurrentCell.CancelEdit();
				}
			}
			return;
                }

		/// <summary>
		/// Returns true when an active edit was cancelled, so the caller can mark the key handled;
		/// otherwise it returns false and the grid handles escape itself.
		/// </summary>
		public bool OnKeyEscapePressed()
                {
			if (isEditActive)
			{
				isEditCancel = true;
				this.CurrentCell.CancelEdit();
				return true;
			}
		
			return false;
                }
		protected override void OnRowHeightsChanging(GridRowColSizeChangingEventArgs e)
                {
                   base.OnRowHeightsChanging(e);
			// Taken before the heights change, because the resize itself can move the cell out of
			// view.
			isCurrentCellVisible = this.CurrentCell.IsVisible;
                }
		protected override void OnRowHeightsChanged(GridRowColSizeChangedEventArgs e)
                {
			base.OnRowHeightsChanged(e);
			// Scrolls back only if the cell was visible before the change and no edit is open.
			if ((isCurrentCellVisible) && (!isEditActive)) this.CurrentCell.ScrollInView();
                }
	}
}
