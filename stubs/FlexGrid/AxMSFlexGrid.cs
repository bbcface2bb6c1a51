// Stand-in for the MSFlexGrid ActiveX control (AxMSFlexGridLib.AxMSFlexGrid), which cannot be had
// here: a small custom-painted grid with one fixed row and one fixed column, widths in twips, and the
// members and events the editor uses. The designer's OcxState is accepted and ignored.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MSFlexGridLib;

namespace AxMSFlexGridLib
{
    /// <summary>
    /// A grid of text cells. Row 0 and column 0 are fixed (headers); the current cell is Row/Col, and
    /// the selection runs from it to the selection corner (ColSel). Text is the current cell's text.
    /// </summary>
    public class AxMSFlexGrid : Control, ISupportInitialize
    {
        /// <summary>
        /// Twips per pixel is fixed at 15, which matches the ActiveX control only at 96 DPI; at
        /// other display scales the control converts by the screen's actual resolution and this
        /// stub does not.
        /// </summary>
        private const int TwipsPerPixel = 15;
        private const int DefaultColWidth = 960;

        private class Cell
        {
            public string Text = string.Empty;
            public Color BackColor = Color.Empty;
            public Color ForeColor = Color.Empty;
        }

        private readonly List<Cell[]> cells = new List<Cell[]>();
        private readonly List<int> colWidths = new List<int>();
        private readonly List<short> colAlignments = new List<short>();
        private readonly VScrollBar vScroll = new VScrollBar();
        private readonly HScrollBar hScroll = new HScrollBar();
        private int cols;
        private int row, col, rowSel, colSel;
        private int topRow = 1, leftCol = 1;
        private int resizingCol = -1;
        /// <summary>
        /// Starts with the heavy focus rectangle, whereas the ActiveX control's FocusRect defaults
        /// to flexFocusLight.
        /// </summary>
        private FocusRectSettings focusRect = FocusRectSettings.flexFocusHeavy;
        private ScrollBarsSettings scrollBars = ScrollBarsSettings.flexScrollBarBoth;
        private BorderStyleSettings borderStyle = BorderStyleSettings.flexBorderSingle;
        private AllowUserResizeSettings allowUserResizing;
        private bool updatingScrollBars;

        public event EventHandler ClickEvent;
        public event EventHandler DblClick;
        public event DMSFlexGridEvents_KeyPressEventHandler KeyPressEvent;
        public event DMSFlexGridEvents_MouseUpEventHandler MouseUpEvent;
        public event EventHandler Scroll;
        public event EventHandler SelChange;

        public AxMSFlexGrid()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            this.BackColor = SystemColors.AppWorkspace;
            this.Cols = 2;
            this.Rows = 2;
            this.row = this.col = this.rowSel = this.colSel = 1;
            this.vScroll.Dock = DockStyle.Right;
            this.hScroll.Dock = DockStyle.Bottom;
            this.vScroll.Visible = this.hScroll.Visible = false;
            this.vScroll.ValueChanged += delegate
            {
                if (!this.updatingScrollBars)
                    this.ScrollTo(this.vScroll.Value, this.leftCol);
            };
            this.hScroll.ValueChanged += delegate
            {
                if (!this.updatingScrollBars)
                    this.ScrollTo(this.topRow, this.hScroll.Value);
            };
            this.Controls.Add(this.vScroll);
            this.Controls.Add(this.hScroll);
        }

        /// <summary>
        /// The ActiveX control's saved state from the designer; not used here.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public int Rows
        {
            get { return this.cells.Count; }
            set
            {
                while (this.cells.Count < value)
                    this.cells.Add(this.NewRow());
                if (this.cells.Count > value)
                    this.cells.RemoveRange(value, this.cells.Count - value);
                this.row = Math.Min(this.row, Math.Max(value - 1, 0));
                this.rowSel = Math.Min(this.rowSel, Math.Max(value - 1, 0));
                this.Changed();
            }
        }

        public int Cols
        {
            get { return this.cols; }
            set
            {
                for (int r = 0; r < this.cells.Count; r++)
                {
                    Cell[] cellRow = this.cells[r];
                    Array.Resize(ref cellRow, value);
                    for (int c = this.cols; c < value; c++)
                        cellRow[c] = new Cell();
                    this.cells[r] = cellRow;
                }
                while (this.colWidths.Count < value)
                {
                    this.colWidths.Add(DefaultColWidth);
                    this.colAlignments.Add(9);
                }
                this.colWidths.RemoveRange(value, this.colWidths.Count - value);
                this.colAlignments.RemoveRange(value, this.colAlignments.Count - value);
                this.cols = value;
                this.col = Math.Min(this.col, Math.Max(value - 1, 0));
                this.colSel = Math.Min(this.colSel, Math.Max(value - 1, 0));
                this.Changed();
            }
        }

        /// <summary>
        /// The current row; setting it (or Col) makes the current cell the whole selection.
        /// </summary>
        public int Row
        {
            get { return this.row; }
            set { this.SetSelection(Check(value, this.Rows), this.col, value, this.col); }
        }

        public int Col
        {
            get { return this.col; }
            set { this.SetSelection(this.row, Check(value, this.cols), this.row, value); }
        }

        /// <summary>
        /// The column of the selection's far corner.
        /// </summary>
        public int ColSel
        {
            get { return this.colSel; }
            set { this.SetSelection(this.row, this.col, this.rowSel, Check(value, this.cols)); }
        }

        /// <summary>
        /// The current cell's text.
        /// </summary>
        public override string Text
        {
            get { return this.row < this.Rows && this.col < this.cols ? this.cells[this.row][this.col].Text : string.Empty; }
            set
            {
                this.cells[this.row][this.col].Text = value ?? string.Empty;
                this.Invalidate();
            }
        }

        /// <summary>
        /// The cell colours can only be set in this stub; the ActiveX control's CellBackColor and
        /// CellForeColor can also be read back.
        /// </summary>
        public Color CellBackColor
        {
            set
            {
                this.cells[this.row][this.col].BackColor = value;
                this.Invalidate();
            }
        }

        public Color CellForeColor
        {
            set
            {
                this.cells[this.row][this.col].ForeColor = value;
                this.Invalidate();
            }
        }

        public FocusRectSettings FocusRect
        {
            set
            {
                this.focusRect = value;
                this.Invalidate();
            }
        }

        public ScrollBarsSettings ScrollBars
        {
            set
            {
                this.scrollBars = value;
                this.Changed();
            }
        }

        public BorderStyleSettings BorderStyle
        {
            set
            {
                this.borderStyle = value;
                this.Invalidate();
            }
        }

        public AllowUserResizeSettings AllowUserResizing
        {
            set { this.allowUserResizing = value; }
        }

        /// <summary>
        /// The stand-in always selects freely (a block from the current cell).
        /// </summary>
        public SelectionModeSettings SelectionMode
        {
            set { }
        }

        public string get_TextMatrix(int row, int col)
        {
            return this.cells[row][col].Text;
        }

        public void set_TextMatrix(int row, int col, string value)
        {
            this.cells[row][col].Text = value ?? string.Empty;
            this.Invalidate();
        }

        /// <summary>
        /// The text of cell index, counted row by row: index = row * Cols + col.
        /// </summary>
        public string get_TextArray(int index)
        {
            return this.get_TextMatrix(index / this.cols, index % this.cols);
        }

        public void set_TextArray(int index, string value)
        {
            this.set_TextMatrix(index / this.cols, index % this.cols, value);
        }

        /// <summary>
        /// Column width in twips (15 to a pixel).
        /// </summary>
        public int get_ColWidth(int index)
        {
            return this.colWidths[index];
        }

        public void set_ColWidth(int index, int value)
        {
            this.colWidths[index] = value;
            this.Changed();
        }

        /// <summary>
        /// Column alignment: 0-2 left, 3-5 centre, 6-8 right, 9 numbers right and text left.
        /// </summary>
        public void set_ColAlignment(int index, short value)
        {
            this.colAlignments[index] = value;
            this.Invalidate();
        }

        /// <summary>
        /// Row height in twips; all rows are one text line high.
        /// </summary>
        public int get_RowHeight(int index)
        {
            return this.RowHeight * TwipsPerPixel;
        }

        /// <summary>
        /// Top of the row in twips from the top of the first row.
        /// </summary>
        public int get_RowPos(int index)
        {
            return index * this.RowHeight * TwipsPerPixel;
        }

        /// <summary>
        /// Inserts a row at index (at the end when index is null) whose cells, from column 0, are the
        /// tab-separated parts of item.
        /// </summary>
        public void AddItem(string item, object index)
        {
            Cell[] cellRow = this.NewRow();
            string[] parts = item.Split('\t');
            for (int c = 0; c < parts.Length && c < this.cols; c++)
                cellRow[c].Text = parts[c];
            this.cells.Insert(index == null ? this.Rows : Convert.ToInt32(index), cellRow);
            this.Changed();
        }

        /// <summary>
        /// Empties every cell's text and colours; the size stays.
        /// </summary>
        public void Clear()
        {
            for (int r = 0; r < this.cells.Count; r++)
                this.cells[r] = this.NewRow();
            this.Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (this.ClickEvent != null)
                this.ClickEvent(this, e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (this.DblClick != null)
                this.DblClick(this, e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (this.KeyPressEvent != null)
                this.KeyPressEvent(this, new DMSFlexGridEvents_KeyPressEvent((short)e.KeyChar));
        }

        /// <summary>
        /// Arrow keys are the subclass's (it moves Row/Col); here they only bring the cell into view.
        /// Page Up/Down move the current row by a page.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    // Arrow keys never move the current cell in this stub, whereas the ActiveX
                    // control moves it itself on each arrow key.
                    this.ShowCurrentCell();
                    return true;
                case Keys.PageUp:
                case Keys.PageDown:
                    if (this.Rows > 1)
                    {
                        int page = (keyData & Keys.KeyCode) == Keys.PageUp ? -this.VisibleRows : this.VisibleRows;
                        this.Row = Math.Max(1, Math.Min(this.Rows - 1, this.row + page));
                        this.ShowCurrentCell();
                    }
                    return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// A left click selects the cell (with Shift, extends the selection to it); on the header row
        /// next to a column's right edge it starts resizing that column.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.Focus();
            if (e.Button != MouseButtons.Left)
                return;
            this.resizingCol = this.ResizeColumnAt(e.X, e.Y);
            if (this.resizingCol != -1)
                return;
            Point cell = this.CellAt(e.X, e.Y);
            // A click on the header row or header column is ignored here; the ActiveX control,
            // with its default AllowBigSelection, selects the whole column or row instead.
            if (cell.X < 1 || cell.Y < 1)
                return;
            if (Control.ModifierKeys == Keys.Shift)
                this.SetSelection(this.row, this.col, cell.X, cell.Y);
            else
                this.SetSelection(cell.X, cell.Y, cell.X, cell.Y);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.resizingCol != -1)
            {
                this.set_ColWidth(this.resizingCol, Math.Max(e.X - this.ColLeft(this.resizingCol), 4) * TwipsPerPixel);
                return;
            }
            this.Cursor = this.ResizeColumnAt(e.X, e.Y) != -1 ? Cursors.VSplit : Cursors.Default;
            if (e.Button != MouseButtons.Left)
                return;
            Point cell = this.CellAt(e.X, e.Y);
            if (cell.X >= 1 && cell.Y >= 1)
                this.SetSelection(this.row, this.col, cell.X, cell.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.resizingCol = -1;
            short button = (short)(e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 0);
            if (this.MouseUpEvent != null)
                this.MouseUpEvent(this, new DMSFlexGridEvents_MouseUpEvent(button));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Changed();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(this.BackColor);
            using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
            {
                sf.LineAlignment = StringAlignment.Center;
                sf.Trimming = StringTrimming.EllipsisCharacter;
                int y = 0;
                foreach (int r in this.VisibleIndexes(this.Rows, this.topRow))
                {
                    if (y >= this.ClientSize.Height)
                        break;
                    int x = 0;
                    foreach (int c in this.VisibleIndexes(this.cols, this.leftCol))
                    {
                        if (x >= this.ClientSize.Width)
                            break;
                        Rectangle rect = new Rectangle(x, y, this.colWidths[c] / TwipsPerPixel, this.RowHeight);
                        this.PaintCell(g, sf, rect, r, c);
                        x += rect.Width;
                    }
                    y += this.RowHeight;
                }
            }
            if (this.borderStyle == BorderStyleSettings.flexBorderSingle)
                g.DrawRectangle(SystemPens.ControlDarkDark, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
        }

        private void PaintCell(Graphics g, StringFormat sf, Rectangle rect, int r, int c)
        {
            Cell cell = this.cells[r][c];
            bool isFixed = r == 0 || c == 0;
            bool isCurrent = r == this.row && c == this.col;
            bool isSelected = !isFixed && !isCurrent
                && r >= Math.Min(this.row, this.rowSel) && r <= Math.Max(this.row, this.rowSel)
                && c >= Math.Min(this.col, this.colSel) && c <= Math.Max(this.col, this.colSel);
            Color back = isFixed ? SystemColors.Control : isSelected ? SystemColors.Highlight
                : cell.BackColor.IsEmpty ? SystemColors.Window : cell.BackColor;
            Color fore = isSelected ? SystemColors.HighlightText : cell.ForeColor.IsEmpty ? this.ForeColor : cell.ForeColor;
            using (Brush brush = new SolidBrush(back))
                g.FillRectangle(brush, rect);
            g.DrawRectangle(isFixed ? SystemPens.ControlDark : Pens.LightGray, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);

            short alignment = this.colAlignments[c];
            double number;
            sf.Alignment = alignment <= 2 ? StringAlignment.Near : alignment <= 5 ? StringAlignment.Center
                : alignment <= 8 || double.TryParse(cell.Text, out number) ? StringAlignment.Far : StringAlignment.Near;
            Rectangle textRect = Rectangle.Inflate(rect, -2, 0);
            using (Brush brush = new SolidBrush(fore))
                g.DrawString(cell.Text, this.Font, brush, textRect, sf);

            // Only flexFocusHeavy draws a focus rectangle here, so with flexFocusLight this stub
            // draws none, while the ActiveX control draws a thin one.
            if (isCurrent && !isFixed && this.focusRect == FocusRectSettings.flexFocusHeavy)
            {
                using (Pen pen = new Pen(this.ForeColor, 2))
                    g.DrawRectangle(pen, rect.X + 1, rect.Y + 1, rect.Width - 2, rect.Height - 2);
            }
        }

        private int RowHeight
        {
            get { return this.Font.Height + 4; }
        }

        /// <summary>
        /// Body rows that fit below the header row.
        /// </summary>
        private int VisibleRows
        {
            get
            {
                int height = this.ClientSize.Height - (this.hScroll.Visible ? this.hScroll.Height : 0);
                return Math.Max((height - this.RowHeight) / this.RowHeight, 1);
            }
        }

        /// <summary>
        /// The fixed index 0, then first and the ones after it.
        /// </summary>
        private IEnumerable<int> VisibleIndexes(int count, int first)
        {
            if (count > 0)
                yield return 0;
            for (int i = first; i < count; i++)
                yield return i;
        }

        /// <summary>
        /// Row (X) and column (Y) of the cell at a point, -1 where there is none.
        /// </summary>
        private Point CellAt(int x, int y)
        {
            int r = y < this.RowHeight ? 0 : this.topRow + (y - this.RowHeight) / this.RowHeight;
            int c = -1;
            foreach (int i in this.VisibleIndexes(this.cols, this.leftCol))
            {
                if (x < this.ColLeft(i) + this.colWidths[i] / TwipsPerPixel)
                {
                    c = i;
                    break;
                }
            }
            return new Point(r < this.Rows ? r : -1, c);
        }

        /// <summary>
        /// Left edge of a visible column in pixels.
        /// </summary>
        private int ColLeft(int c)
        {
            int x = 0;
            foreach (int i in this.VisibleIndexes(this.cols, this.leftCol))
            {
                if (i == c)
                    break;
                x += this.colWidths[i] / TwipsPerPixel;
            }
            return x;
        }

        /// <summary>
        /// The column whose right edge is within 3 pixels of a point on the header row, when columns
        /// may be resized; otherwise -1.
        /// </summary>
        private int ResizeColumnAt(int x, int y)
        {
            // Only flexResizeColumns enables dragging here, so flexResizeBoth, which lets users
            // resize columns in the ActiveX control, gives no resizing at all, and rows can never
            // be resized.
            if (this.allowUserResizing != AllowUserResizeSettings.flexResizeColumns || y >= this.RowHeight)
                return -1;
            foreach (int i in this.VisibleIndexes(this.cols, this.leftCol))
            {
                if (Math.Abs(x - this.ColLeft(i) - this.colWidths[i] / TwipsPerPixel) <= 3)
                    return i;
            }
            return -1;
        }

        private Cell[] NewRow()
        {
            Cell[] cellRow = new Cell[this.cols];
            for (int c = 0; c < this.cols; c++)
                cellRow[c] = new Cell();
            return cellRow;
        }

        private static int Check(int value, int count)
        {
            if (value < 0 || value >= count)
                throw new ArgumentOutOfRangeException("value", value, "Subscript out of range");
            return value;
        }

        /// <summary>
        /// Sets the current cell and the selection corner, and raises SelChange when they change.
        /// </summary>
        private void SetSelection(int newRow, int newCol, int newRowSel, int newColSel)
        {
            if (newRow == this.row && newCol == this.col && newRowSel == this.rowSel && newColSel == this.colSel)
                return;
            this.row = newRow;
            this.col = newCol;
            this.rowSel = newRowSel;
            this.colSel = newColSel;
            this.Invalidate();
            if (this.SelChange != null)
                this.SelChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// Scrolls so that the current cell is in view.
        /// </summary>
        private void ShowCurrentCell()
        {
            int top = this.topRow;
            if (this.row >= 1 && this.row < top)
                top = this.row;
            else if (this.row >= top + this.VisibleRows)
                top = this.row - this.VisibleRows + 1;
            int left = this.leftCol;
            if (this.col >= 1 && this.col < left)
                left = this.col;
            int width = this.ClientSize.Width - (this.vScroll.Visible ? this.vScroll.Width : 0);
            while (left < this.col && this.ColLeftFrom(left, this.col) + this.colWidths[this.col] / TwipsPerPixel > width)
                left++;
            this.ScrollTo(top, left);
        }

        private int ColLeftFrom(int first, int c)
        {
            int x = this.colWidths.Count > 0 ? this.colWidths[0] / TwipsPerPixel : 0;
            for (int i = first; i < c; i++)
                x += this.colWidths[i] / TwipsPerPixel;
            return x;
        }

        /// <summary>
        /// Makes top and left the first body row and column shown, and raises Scroll when they change.
        /// </summary>
        private void ScrollTo(int top, int left)
        {
            top = Math.Max(1, Math.Min(top, this.Rows - 1));
            left = Math.Max(1, Math.Min(left, this.cols - 1));
            if (top == this.topRow && left == this.leftCol)
                return;
            this.topRow = top;
            this.leftCol = left;
            this.UpdateScrollBars();
            this.Invalidate();
            if (this.Scroll != null)
                this.Scroll(this, EventArgs.Empty);
        }

        /// <summary>
        /// After a change of size or content: keeps the scroll position in range and shows the scroll
        /// bars that are needed.
        /// </summary>
        private void Changed()
        {
            if (this.topRow > 1 || this.leftCol > 1)
                this.ScrollTo(this.topRow, this.leftCol);
            this.UpdateScrollBars();
            this.Invalidate();
        }

        private void UpdateScrollBars()
        {
            this.updatingScrollBars = true;
            // Only flexScrollBarBoth shows any bar here, so flexScrollBarVertical or
            // flexScrollBarHorizontal show none, unlike the ActiveX control, which then shows that
            // one bar when the content overflows.
            bool show = this.scrollBars == ScrollBarsSettings.flexScrollBarBoth;
            this.vScroll.Visible = show && this.Rows - 1 > this.VisibleRows;
            this.hScroll.Visible = show && this.cols > 1 && this.ColLeftFrom(1, this.cols) > this.ClientSize.Width;
            if (this.vScroll.Visible)
            {
                this.vScroll.Minimum = 1;
                this.vScroll.Maximum = this.Rows - 1;
                this.vScroll.LargeChange = this.VisibleRows;
                this.vScroll.Value = Math.Max(1, Math.Min(this.topRow, this.vScroll.Maximum));
            }
            if (this.hScroll.Visible)
            {
                this.hScroll.Minimum = 1;
                this.hScroll.Maximum = this.cols - 1;
                this.hScroll.LargeChange = 1;
                this.hScroll.Value = Math.Max(1, Math.Min(this.leftCol, this.hScroll.Maximum));
            }
            this.updatingScrollBars = false;
        }
    }
}
