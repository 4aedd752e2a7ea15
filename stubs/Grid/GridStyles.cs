// Stand-in for Syncfusion Essential Grid for Windows Forms, not the real grid: the styles, enums
// and event arguments that the plug-in names. Settings that only set looks are kept as values.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public enum GridHorizontalAlignment { Left, Center, Right }

    public enum GridVerticalAlignment { Top, Middle, Bottom }

    public enum GridBorderStyle { }

    public enum GridBorderWeight { Thin }

    public enum GridControllerOptions { }

    public enum GridDirectionType { }

    public enum GridShowCurrentCellBorder { }

    public enum GridSelectionFlags { Cell }

    /// <summary>
    /// The looks and the value of a cell. A style that the grid's indexer returns saves a value set
    /// on it through SaveCellInfo.
    /// </summary>
    public class GridStyleInfo
    {
        private object cellValue;
        private GridControlBase owner;
        private int row, col;

        public GridStyleInfo()
        {
            Enabled = true;
            Font = new GridFontInfo();
            Borders = new GridBordersInfo();
        }

        public object CellValue
        {
            get { return cellValue; }
            set
            {
                cellValue = value;
                if (owner != null)
                    owner.SaveStyle(row, col, this);
            }
        }

        /// <summary>
        /// The value as it is shown.
        /// </summary>
        public string Text
        {
            get { return Convert.ToString(cellValue); }
        }

        public string CellType { get; set; }

        public bool Enabled { get; set; }

        public GridHorizontalAlignment HorizontalAlignment { get; set; }

        public GridVerticalAlignment VerticalAlignment { get; set; }

        public Color BackColor { get; set; }

        public Color TextColor { get; set; }

        public GridFontInfo Font { get; private set; }

        public bool AutoSize { get; set; }

        public string BaseStyle { get; set; }

        public bool WrapText { get; set; }

        public GridBordersInfo Borders { get; private set; }

        public Syncfusion.Drawing.BrushInfo Interior { get; set; }

        internal void BindTo(GridControlBase owner, int row, int col)
        {
            this.owner = owner;
            this.row = row;
            this.col = col;
        }
    }

    public class GridFontInfo
    {
        public bool Bold { get; set; }

        public string Facename { get; set; }

        public bool Italic { get; set; }

        public float Size { get; set; }

        public bool Strikeout { get; set; }

        public bool Underline { get; set; }

        public GraphicsUnit Unit { get; set; }
    }

    public class GridBordersInfo
    {
        public GridBorder Top { get; set; }

        public GridBorder Bottom { get; set; }

        public GridBorder Left { get; set; }

        public GridBorder Right { get; set; }
    }

    public class GridBorder
    {
        /// <summary>
        /// Both constructors ignore their arguments, so a border here keeps no style, color or
        /// weight, whereas the Syncfusion GridBorder keeps all three and draws with them.
        /// </summary>
        public GridBorder(GridBorderStyle style)
        {
        }

        public GridBorder(GridBorderStyle style, Color color, GridBorderWeight weight)
        {
        }
    }

    public class GridBaseStyle
    {
        public GridBaseStyle()
        {
            StyleInfo = new GridStyleInfo();
        }

        public string Name { get; set; }

        public GridStyleInfo StyleInfo { get; private set; }
    }

    public class GridBaseStylesMap
    {
        /// <summary>
        /// AddRange does nothing in this stub, so a BaseStyle name set on a cell refers to no
        /// registered style; the Syncfusion map stores the given base styles for cells to inherit
        /// from.
        /// </summary>
        public void AddRange(GridBaseStyle[] baseStyles)
        {
        }
    }

    public class GridProperties
    {
        public GridProperties()
        {
            RowHeaders = true;
        }

        /// <summary>
        /// Whether column 0 is shown as the row header.
        /// </summary>
        public bool RowHeaders { get; set; }
    }

    /// <summary>
    /// A block of cells; the stand-in keeps its rows, Top to Bottom.
    /// </summary>
    public class GridRangeInfo
    {
        private GridRangeInfo(int top, int bottom)
        {
            Top = top;
            Bottom = bottom;
        }

        internal int Top { get; private set; }

        internal int Bottom { get; private set; }

        public static GridRangeInfo Row(int row)
        {
            return new GridRangeInfo(row, row);
        }

        /// <summary>
        /// Cells drops left and right and keeps only the rows, unlike the Syncfusion GridRangeInfo,
        /// which also keeps the column bounds of the block.
        /// </summary>
        public static GridRangeInfo Cells(int top, int left, int bottom, int right)
        {
            return new GridRangeInfo(top, bottom);
        }
    }

    public class GridCellHandledEventArgs : HandledEventArgs
    {
        internal GridCellHandledEventArgs(int rowIndex, int colIndex, GridStyleInfo style)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            Style = style;
        }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        public GridStyleInfo Style { get; private set; }
    }

    public class GridQueryCellInfoEventArgs : GridCellHandledEventArgs
    {
        internal GridQueryCellInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) : base(rowIndex, colIndex, style) { }
    }

    public class GridSaveCellInfoEventArgs : GridCellHandledEventArgs
    {
        internal GridSaveCellInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) : base(rowIndex, colIndex, style) { }
    }

    public class GridPrepareViewStyleInfoEventArgs : GridCellHandledEventArgs
    {
        internal GridPrepareViewStyleInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) : base(rowIndex, colIndex, style) { }
    }

    public delegate void GridQueryCellInfoEventHandler(object sender, GridQueryCellInfoEventArgs e);

    public delegate void GridSaveCellInfoEventHandler(object sender, GridSaveCellInfoEventArgs e);

    public class GridCurrentCellMovedEventArgs : EventArgs
    {
    }

    public class GridRowColSizeChangingEventArgs : EventArgs
    {
    }

    public class GridRowColSizeChangedEventArgs : EventArgs
    {
    }
}

namespace Syncfusion.Drawing
{
    public enum GradientStyle { ForwardDiagonal }

    public class BrushInfoColorArrayList
    {
        public BrushInfoColorArrayList(Color[] colors)
        {
        }
    }

    /// <summary>
    /// A fill, kept as a value.
    /// </summary>
    public class BrushInfo
    {
        /// <summary>
        /// Both constructors ignore their arguments, so a brush here holds no color or gradient,
        /// whereas the Syncfusion BrushInfo keeps them for painting.
        /// </summary>
        public BrushInfo(Color color)
        {
        }

        public BrushInfo(GradientStyle gradientStyle, BrushInfoColorArrayList colors)
        {
        }
    }
}

namespace Syncfusion.Styles
{
    /// <summary>
    /// How a style is applied; the stand-in always saves the style's value.
    /// </summary>
    public enum StyleModifyType { }
}
