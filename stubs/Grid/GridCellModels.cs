// Stand-in for Syncfusion Essential Grid for Windows Forms, not the real grid: cell models and
// the renderers that draw and edit their cells. One renderer per model, made by CreateRenderer.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Grid
{
    public abstract class GridCellModelBase
    {
        protected GridCellModelBase(GridModel grid)
        {
        }

        protected GridCellModelBase(SerializationInfo info, StreamingContext context)
        {
        }

        public abstract GridCellRendererBase CreateRenderer(GridControlBase control);
    }

    public class GridStaticCellModel : GridCellModelBase
    {
        public GridStaticCellModel(GridModel grid) : base(grid) { }

        protected GridStaticCellModel(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridStaticCellRenderer(control, this);
        }
    }

    public class GridTextBoxCellModel : GridCellModelBase
    {
        public GridTextBoxCellModel(GridModel grid) : base(grid) { }

        protected GridTextBoxCellModel(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridTextBoxCellRenderer(control, this);
        }
    }

    /// <summary>
    /// Draws a cell's text with its alignment and colour; RowIndex, ColIndex and StyleInfo name
    /// the cell being edited.
    /// </summary>
    public class GridCellRendererBase
    {
        public GridCellRendererBase(GridControlBase grid, GridCellModelBase cellModel)
        {
            Grid = grid;
        }

        public GridControlBase Grid { get; private set; }

        public GridControlBase.GridCurrentCell CurrentCell
        {
            get { return Grid.CurrentCell; }
        }

        public GridStyleInfo StyleInfo { get; private set; }

        public int RowIndex { get; private set; }

        public int ColIndex { get; private set; }

        protected virtual void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            using (StringFormat format = new StringFormat())
            using (Brush brush = new SolidBrush(style.TextColor.IsEmpty ? SystemColors.ControlText : style.TextColor))
            {
                format.Alignment = style.HorizontalAlignment == GridHorizontalAlignment.Center ? StringAlignment.Center
                    : style.HorizontalAlignment == GridHorizontalAlignment.Right ? StringAlignment.Far : StringAlignment.Near;
                format.LineAlignment = style.VerticalAlignment == GridVerticalAlignment.Middle ? StringAlignment.Center
                    : style.VerticalAlignment == GridVerticalAlignment.Bottom ? StringAlignment.Far : StringAlignment.Near;
                g.DrawString(style.Text, Grid.Font, brush, clientRectangle, format);
            }
        }

        protected virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        protected virtual void OnBeginEdit()
        {
        }

        internal void Draw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            OnDraw(g, clientRectangle, rowIndex, colIndex, style);
        }

        internal void BeginEdit(int rowIndex, int colIndex, GridStyleInfo style)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            StyleInfo = style;
            OnBeginEdit();
            if (CurrentCell.IsEditing)
                EditStarted();
        }

        internal void KeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        /// <summary>
        /// Called once an edit has begun and is still open.
        /// </summary>
        internal virtual void EditStarted()
        {
        }

        /// <summary>
        /// Hides the editor; returns the text typed since the edit began, or null if none changed.
        /// </summary>
        internal virtual string HideEditor()
        {
            return null;
        }
    }

    public class GridStaticCellRenderer : GridCellRendererBase
    {
        public GridStaticCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel) { }
    }

    /// <summary>
    /// Edits a cell in a TextBox over it: Return and Escape go to the grid's OnCurrentCellKeyDown,
    /// other keys to OnKeyDown, and OnCurrentCellChanging comes before a typed character.
    /// </summary>
    public class GridTextBoxCellRenderer : GridCellRendererBase
    {
        private string textAtStart;

        public GridTextBoxCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            TextBox = new TextBox();
            TextBox.BorderStyle = BorderStyle.None;
            TextBox.Visible = false;
            TextBox.KeyDown += OnTextBoxKeyDown;
            TextBox.KeyPress += OnTextBoxKeyPress;
        }

        public TextBox TextBox { get; private set; }

        protected override void OnBeginEdit()
        {
            TextBox.Font = Grid.Font;
            TextBox.Text = StyleInfo.Text;
            if (TextBox.Parent != Grid)
                Grid.Controls.Add(TextBox);
            TextBox.Bounds = Grid.CellClientRectangle(RowIndex, ColIndex);
            TextBox.Visible = true;
            TextBox.Focus();
        }

        internal override void EditStarted()
        {
            textAtStart = TextBox.Text;
        }

        internal override string HideEditor()
        {
            string text = (textAtStart != null && TextBox.Text != textAtStart) ? TextBox.Text : null;
            textAtStart = null;
            bool hadFocus = TextBox.Focused;
            TextBox.Visible = false;
            if (hadFocus)
                Grid.Focus();
            return text;
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
                Grid.OnCurrentCellKeyDown(e);
            else
                KeyDown(e);
            e.SuppressKeyPress = e.Handled;
        }

        private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar) && e.KeyChar != '\b')
                return;
            CancelEventArgs ce = new CancelEventArgs();
            Grid.RaiseCurrentCellChanging(ce);
            e.Handled = ce.Cancel;
        }
    }
}
