using System;
using System.Windows;
using System.Collections;
using System.Globalization;
using BelneVel.KLMInterfaces;
using System.Windows.Forms;
using System.Drawing;

using Syncfusion.Windows.Forms.Grid;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Summary for KLMGrid.
    /// </summary>
    internal class Grid : LandaliaGridControl
    {
        /// <summary>
        /// Must be set through SetParentTabPage before any key or timer handling, because Columns
        /// and ColAppearance are read from it.
        /// </summary>
        internal  KlmTabPage klmTabPage;
        /// <summary>
        /// Collects typed characters until the timer fires. It starts as null, and appending to
        /// null yields just the new character.
        /// </summary>
        string              selectIndex;

        public Grid()
        {
            Properties.RowHeaders = false;
            InitializeTimer();
        }


        internal void SetParentTabPage(KlmTabPage klmTabPage)
        {
            this.klmTabPage = klmTabPage;
        }

        ////////////////
        // Timer Logic

        private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Each key restarts the timer, so the search runs 800 ms after the last key typed.
        /// </summary>
        private void InitializeTimer()
        {
            components = new System.ComponentModel.Container();
            timer = new System.Windows.Forms.Timer(this.components);
            timer.Interval = 800;   // timeout between typed keys
	    timer.Enabled = false;
            timer.Tick += new EventHandler(OnTimer);
        }

        /// <summary>
        /// Takes the last character of the Keys name. For example, D7 gives "7", NumPad3 gives "3"
        /// and A gives "A".
        /// </summary>
        private void SetNextDigit(Keys keyData)
        {
            string key = keyData.ToString(System.Globalization.CultureInfo.InvariantCulture);
            selectIndex += key.Substring(key.Length - 1, 1);
	}
        private void SetTheTimer()
        {
            KillTheTimer();
            timer.Enabled = true;
            }

        private void KillTheTimer()
        {
            timer.Enabled = false;
        }



	/// <summary>
	/// Searches for an exact row key match first, then for a prefix match. For example, typing "1"
	/// with rows "12" then "1" selects "1". The column stays the same, and the buffer is emptied on
	/// every path.
	/// </summary>
	protected void OnTimer(object sender, EventArgs ea)
        {
            KillTheTimer();
            try
            {
                int col;
                int row;
                this.CurrentCell.GetCurrentCell(out row, out col);
                for (int i = 1; i <= RowCount; i++)
                {
                    // Column 0 of the tab page holds the row key, and grid row i reads value index
                    // i.
                    string rowKey = klmTabPage.Columns[0].GetValue(i).ToString().ToUpper();
                    if (rowKey == selectIndex.ToUpper())
                    {
                        this.CurrentCell.MoveTo(i, col);
                        this.CurrentCell.Refresh();
                        selectIndex = string.Empty;

                        this.CurrentCell.ScrollInView();
                        return;
                    }
                }
                for (int i = 1; i <= RowCount; i++)
                {
                    string rowKey = klmTabPage.Columns[0].GetValue(i).ToString().ToUpper();
                    int matchPoint = rowKey.IndexOf(selectIndex.ToUpper());
                    // An index of 0 means the row key starts with the typed text.
                    if (matchPoint == 0)
                    {
                        this.CurrentCell.MoveTo(i, col);
                        this.CurrentCell.Refresh();
                        selectIndex = string.Empty;

                        this.CurrentCell.ScrollInView();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures, such as a null key value, are reported as a message instead of
                // propagating from the timer.
                MessageHelper.AddMessage(ex.Message);
            }
            selectIndex = string.Empty;
	}



        /////////////// 
        // GridControl stuff


        // Warning !!!! make sure to call base.OnCurrentCellKeyDown(e) in all Branches
        //                  to ensure that navigation works
        public override void OnCurrentCellKeyDown(KeyEventArgs e)
	{
	  // Enter and Escape are checked first. Once Enter starts an edit, isEditActive is set and
	  // later typing goes to the editor instead of the search buffer.
	  if((e.KeyData==Keys.Return))
	  {
		e.Handled = OnKeyEnterPressed();
	  }

            if ((e.KeyData == Keys.Escape))
            {
			e.Handled = OnKeyEscapePressed();
            }

		// Search characters are collected only when not editing.
		if (!this.isEditActive)
		{
			if (IsCharacterOrDigit(e.KeyCode))
			{
				SetNextDigit(e.KeyCode);
				SetTheTimer();
				e.Handled = true;
			}	
			
			// Scroll right
			if((e.KeyData==(Keys.Right|Keys.Shift)))
			{
				// Necessary to by pass the bug/feature in the grid control where
				//    all columns disappear if beyond the last one. eg scroll left
				//    not all are accessable
				this.HScrollBar.SmallChange = 1;
				this.HScrollBar.SendScrollMessage(ScrollEventType.SmallIncrement);
                		e.Handled = true;
			}
			
			// Scroll left
			if((e.KeyData==(Keys.Left|Keys.Shift)))
			{
				// Necessary to by pass the bug/feature in the grid control where
				//    all columns disappear if beyond the last one. eg scroll left
				//    not all are accessable
				this.HScrollBar.SmallChange = 1;
				this.HScrollBar.SendScrollMessage(ScrollEventType.SmallDecrement);
                		e.Handled = true;
			}
		}
		// let grid deal with unhandled ones like up and down arrows
	  	base.OnCurrentCellKeyDown(e);
	}

	/// <summary>
	/// Enter commits an active edit, or else checks the column rights and begins one. It always
	/// returns true, so Enter never moves the current cell.
	/// </summary>
	public bool OnKeyEnterPressed()
        {
            CurrentCell.Refresh();
            if (isEditActive)
            {
                isEditCancel = false;
                CurrentCell.EndEdit();
                Select();
                return true;
            }

            int col;
            int row;
            // Grid column n maps to Columns[n - 1].
            CurrentCell.GetCurrentCell(out row, out col);

            // check if is editable (value is set when reading DLF-File)
            if (!klmTabPage.Columns[col - 1].IsEditable) // column 0 = index (is not contained in KrlVariableCollection)
                return true;

            // check if is editable if Automatic mode
            if ((!klmTabPage.Columns[col - 1].IsEditableInAutomaticMode) && (!klmTabPage.IsModeOpTest))
                return true;
            
            // check the user level
            if (klmTabPage.ColAppearance[col - 1].EditableForUser > KRCListMonitor.thisKRCModel.UserMode)
                return true;

            // edit variable
            isEditActive = true;
            CurrentCell.BeginEdit();
            return true;
        }

        private bool IsCharacterOrDigit(Keys keyValue)
        {
            if (keyValue >= Keys.D0 && keyValue <= Keys.D9) return true;  // digits on main keyboard
            if (keyValue >= Keys.NumPad0 && keyValue <= Keys.NumPad9) return true;   // digits on keypad
            if (keyValue >= Keys.A && keyValue <= Keys.Z) return true;   // letters
            return false;
        }
}
   
   

    /////////////// CELL MODELS /////////////////////////
    // custom cell for images - user can cycle through the values

    // grid image cell type
    internal class GridImageCellModel : GridStaticCellModel
    {
        /// <summary>
        /// Holds the most recently created renderer.
        /// </summary>
        private GridImageCellRenderer renderer;

        protected GridImageCellModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public GridImageCellModel(GridModel grid)
            : base(grid)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            renderer = new GridImageCellRenderer(control, this);
	    return renderer;
        }

            public void ResetCellModel()
            {
            }




    }

    // grid image cell type
    internal class GridImageCellRenderer : GridStaticCellRenderer
    {
        public GridImageCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
        }

        /// <summary>
        /// Draws the image centred horizontally and aligned to the top. A missing key or missing
        /// value leaves the cell blank through the empty catch.
        /// </summary>
        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            if (clientRectangle.IsEmpty)
                return;
            try
            {
                // Must produce the same key as AddNewImage so the lookup finds the stored image.
                string key = colIndex.ToString() + style.CellValue.ToString().ToUpper();
                Image image = (Image)((Grid)Grid).imageTable[key];
                g.DrawImage(image, clientRectangle.X + (clientRectangle.Width - image.Size.Width) / 2, clientRectangle.Y);
            }
            catch (Exception)
            {
            }
        }

	protected override void OnKeyDown(KeyEventArgs e)
	{
		// Delete is swallowed so an image value cannot be cleared.
		if (e.KeyData == Keys.Delete)
			e.Handled = true;
		base.OnKeyDown (e);
	}
	/// <summary>
	/// Beginning an edit advances to the next value of its column and ends the edit at once. With
	/// ["ON","OFF"], "OFF" gives index 1, then 2, which equals Count and wraps to 0, giving "ON".
	/// An unknown value gives -1 + 1 = 0, so the first entry is used.
	/// </summary>
	protected override void OnBeginEdit()
	{
		base.OnBeginEdit ();
		GridStyleInfo styleInfo = StyleInfo;
		string curVal = StyleInfo.CellValue.ToString().ToUpper().Trim();
		ArrayList values = ((LandaliaGridControl)Grid).ColumnValues(ColIndex);
		int curIndex = values.IndexOf(curVal);
		curIndex++;
		if (curIndex == values.Count) curIndex = 0;
		string newVal = (string)values[curIndex];
		styleInfo.CellValue = newVal;
		Grid.Model.SetCellInfo(RowIndex, ColIndex, styleInfo, (Syncfusion.Styles.StyleModifyType)5);
		CurrentCell.EndEdit();
	}
	}
   

    // custom cell type for TEXT -- some cells may be of type Text which can be edited
    internal class GridTextCellModel : GridTextBoxCellModel
    {
        private GridTextCellRenderer renderer;

        protected GridTextCellModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public GridTextCellModel(GridModel grid)
            : base(grid)
        {
        }

	public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
	    renderer = new GridTextCellRenderer(control, this);
	    return renderer;
        }

            public void ResetCellModel()
            {
            if (renderer != null)
            {
                renderer.ResetCellModel();
            }
        }




    }

/////// custom cell renderer
    internal class GridTextCellRenderer : GridTextBoxCellRenderer
    {
        /// <summary>
        /// Caches the last measured text height per "row,col" key so the row is not resized on
        /// every paint.
        /// </summary>
        private Hashtable currentTextHeight;

        public GridTextCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            currentTextHeight = new Hashtable();
        }

        public void ResetCellModel()
        {
            if (currentTextHeight != null)
            {
                currentTextHeight.Clear();
            }
        }




        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);

            // Resize the rows if required.
            float height;       // The calculated height.  
            float currentHeight;// The height of the cell. 
            // Measured with the cell width only, so the height grows to fit all wrapped lines.
            SizeF size = g.MeasureString(style.Text, Grid.Font, clientRectangle.Width);
            height = size.Height;
            // Bounded by the cell rectangle, so this comes out smaller when the text is clipped.
            currentHeight = g.MeasureString(style.Text, Grid.Font, new SizeF(clientRectangle.Width, clientRectangle.Height)).Height;

            // The row is resized when the text is clipped or its needed height differs from the
            // cached one.
            if ((height != currentHeight) || (height != GetCellTextHeight(rowIndex, colIndex)))
            {
                SetCellTextHeight(rowIndex, colIndex, height);
                Grid.Model.RowHeights.ResizeToFit(GridRangeInfo.Row(rowIndex));
            }

    }





        // get and set the height of the rows
        private float GetCellTextHeight(int row, int col)
        {
            string key = row.ToString() + "," + col.ToString();
            if (!currentTextHeight.ContainsKey(key))
                return 0;
            return (float)(currentTextHeight[key]);
        }
        private void SetCellTextHeight(int row, int col, float height)
        {
            string key = row.ToString() + "," + col.ToString();
            if (!currentTextHeight.ContainsKey(key))
                currentTextHeight.Add(key, height);
            else
                currentTextHeight[key] = height;
        }



	protected override void OnBeginEdit()
	{
		base.OnBeginEdit ();
		// The editor is loaded from the column data, not the displayed text. Grid column n maps to
		// Columns[n - 1].
		IKLMColumnData klmColumnData = ((Grid)Grid).klmTabPage.Columns[Grid.CurrentCell.ColIndex - 1];
		object val = klmColumnData.GetValue(Grid.CurrentCell.RowIndex);
		base.TextBox.Text = val.ToString();
		base.TextBox.SelectAll ();
	}
	


	protected override void OnKeyDown(KeyEventArgs e)
	{
		switch (e.KeyData)
		{
			case Keys.Right:
				// With everything selected, Right collapses the caret to the end instead of
				// leaving the cell.
				if (((Grid)(Grid)).isEditActive && base.TextBox.SelectedText == base.TextBox.Text)
				{
					int selectionStart = base.TextBox.SelectionStart;
					int selectionLength = base.TextBox.SelectionLength;
					base.TextBox.Select(selectionStart + selectionLength, 0);
					return;
				}
			break;
			case Keys.Left:
				if (((Grid)(Grid)).isEditActive && base.TextBox.SelectedText == base.TextBox.Text)
				{
					// With everything selected, Left collapses the caret to the start instead of
					// leaving the cell.
					base.TextBox.Select(0, 0);
					return;
				}
			break;
		}

		base.OnKeyDown(e);
	}
      
    }

/////////////////////////
///// custom cell type for TOGGLE -- some cells may have one of two values


    // custom cell type for Toggle -- some cells may have one of two (or more) options
    internal class GridToggleCellModel : GridTextBoxCellModel
    {
        private GridToggleCellRenderer renderer;

        protected GridToggleCellModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public GridToggleCellModel(GridModel grid)
            : base(grid)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
	    renderer = new GridToggleCellRenderer(control, this);
	    return renderer;
        }

            public void ResetCellModel()
            {
            if (renderer != null)
            {
                renderer.ResetCellModel();
            }
        }




    }

    // custom cell renderer for toggle fields (default is toggles between yes and no)
    internal class GridToggleCellRenderer : GridTextBoxCellRenderer
    {
        private Hashtable currentTextHeight;

        public GridToggleCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            currentTextHeight = new Hashtable();
        }

        public void ResetCellModel()
        {
            if (currentTextHeight != null)
            {
                currentTextHeight.Clear();
            }
        }




        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
			// Builds the same key as AddToggleValues. The stored value is replaced by its alias on
			// the style before drawing.
			string key = colIndex.ToString() + style.CellValue.ToString().ToUpper();
			string alias = (string)((Grid)Grid).imageTable[key];
			style.CellValue = alias;
            		base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
    }
        // get and set the height of the rows
        private float GetCellTextHeight(int row, int col)
        {
            string key = row.ToString() + "," + col.ToString();
            if (!currentTextHeight.ContainsKey(key))
                return 0;
            return (float)(currentTextHeight[key]);
        }
        private void SetCellTextHeight(int row, int col, float height)
        {
            string key = row.ToString() + "," + col.ToString();
            if (!currentTextHeight.ContainsKey(key))
                currentTextHeight.Add(key, height);
            else
                currentTextHeight[key] = height;
        }
	protected override void OnBeginEdit()
	{
		base.OnBeginEdit ();
		GridStyleInfo styleInfo = StyleInfo;
		// Toggling cycles through the values of the cell's column in the same way as the image
		// cell, wrapping from the last entry to the first.
		string curVal = StyleInfo.CellValue.ToString().ToUpper().Trim();
		ArrayList values = ((LandaliaGridControl)Grid).ColumnValues(ColIndex);
		int curIndex = values.IndexOf(curVal);
		curIndex++;
		if (curIndex == values.Count) curIndex = 0;
		string newVal = (string)values[curIndex];
		styleInfo.CellValue = newVal;
		Grid.Model.SetCellInfo(RowIndex, ColIndex, styleInfo, (Syncfusion.Styles.StyleModifyType)5);
		CurrentCell.EndEdit();
	}
	
	protected override void OnKeyDown(KeyEventArgs e)
	{
		switch (e.KeyData)
		{
			case Keys.Right:
				if (((Grid)(Grid)).isEditActive && base.TextBox.SelectedText == base.TextBox.Text)
				{
					int selectionStart = base.TextBox.SelectionStart;
					int selectionLength = base.TextBox.SelectionLength;
					base.TextBox.Select(selectionStart + selectionLength, 0);
					return;
				}
			break;
			case Keys.Left:
				if (((Grid)(Grid)).isEditActive && base.TextBox.SelectedText == base.TextBox.Text)
				{
					base.TextBox.Select(0, 0);
					return;
				}
			break;
		}

		base.OnKeyDown(e);
	}
    }

    // handler for images
    internal class ImageHandler
    {
        private ImageHandler() { }

        public static void ClearAll()
        {
            imageList.Images.Clear();
        }
        /// <summary>
        /// Returns the index the new image will occupy, which is the count before adding.
        /// </summary>
        public static int NewImageListItem(string imagePath)
        {
            System.Windows.Forms.ImageList.ImageCollection images = imageList.Images;
            int returnValue = 0;

            if (images != null)
                returnValue = images.Count;

            if (imagePath.ToUpper().IndexOf(".ICO") >= 0)
            {
                using (Icon icon = new Icon(imagePath))
                    imageList.Images.Add(icon);
            }
            else
            {
                Image image = Image.FromFile(imagePath);
                imageList.Images.Add(image);
            }
            return returnValue;
        }

        /// <summary>
        /// A single list shared by every caller. ClearAll empties it for all of them.
        /// </summary>
        public static System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
    }
}
