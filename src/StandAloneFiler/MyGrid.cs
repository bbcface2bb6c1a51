using System;
using System.Linq;
using System.Collections;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using MSFlexGridLib;

namespace Syvetix.StandAloneFiler
{
    // A tree node that carries the xml node it was built from

    class TXNode : TreeNode
    {
        XmlNode xnode;

        public XmlNode XNode
        {
            get {
                return this.xnode;
            }
        }

        public TXNode(string s, XmlNode xnode)
            :
            base(s)
        {
            this.xnode = xnode;
        }
    }

    // a grid object that can total its columns and or bulk deletes

    class MyGrid:AxMSFlexGridLib.AxMSFlexGrid
    {
        /// <summary>
        /// X holds a row and Y a column, as WipePrev reads them.
        /// </summary>
        Point prevSel;

        public Point PrevSel
        {
            get {
                return this.prevSel;
            }
            set {
                prevSel = value;
            }
        }

        /// <summary>
        /// Cell colors apply only to the current cell, so this moves onto the old cell, resets it,
        /// then moves back and records the current cell as the new previous one.
        /// </summary>
        public void WipePrev()
        {
            int row = this.Row;
            int col = this.Col;
            this.Row = this.prevSel.X;
            this.Col = this.prevSel.Y;
            CellBackColor = Color.White;
            CellForeColor = Color.Black;
            this.Row = row;
            this.Col = col;
            prevSel = new Point(row, col);
        }

        public MyGrid totals2;
        public TextBox changedbox;
        public ArrayList nontotals;

        //input the "other" totals grid

        public void Setgrid2(MyGrid totals2)
        {
            this.totals2 = totals2;
        }

        //its easier to keep the selections in this array list
        public System.Collections.ArrayList selected = new ArrayList();

        //we need to turn this off once in a while
        public bool midtype = false;

        //construct

        public MyGrid()
            : base()
        {
        }

        // roll outside grid for normal scroll

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The base handler is not called. The page key goes to whichever control has focus.
            if(e.Delta<0)
                SendKeys.Send("{PGDN}");
            else
                SendKeys.Send("{PGUP}");
        }

        // bottom non empty row for printing

        public int GetUsedHeight()
        {
            // Uses the last row's top plus its height. Integer division truncates, e.g. (2600 +
            // 260) / 13 = 220.
            int  rp = this.get_RowPos(this.Rows - 1);
            int rh = this.get_RowHeight(this.Rows - 1);
            return ((rp + rh) / 13);
        }

        // cell text by row and column

        public string this[int row, int col]
        {
            // Row 0 is the header row.
            get {
                return this.get_TextMatrix(row, col);
            }
            set {
                this.set_TextMatrix(row, col, value);
            }
        }

        // text of the header cell for column num

        public string GetColHeader(int col)
        {
            // This moves the current cell to the header, so the caller's selection is lost.
            this.Row = 0;
            this.Col = col;
            return this.Text;
        }

        // total for column num

        public double ColTotal(int col)
        {
            double t = 0.0;
            bool num = false;

            // Starts at row 1 so the header is never summed.
            for (int a = 1; a < this.Rows; a++)
            {
                double val = 0.0;
                // Empty cells count as zero. If every cell is empty, num stays false and the
                // result is NaN, not 0.
                if (this[a, col] == "")
                    val = 0.0;
                else
                {
                    num = true;
                    try
                    {
                        string snum = this[a, col].ToString();
                        if (snum == null || snum.Trim().Length == 0)
                        {
                            return double.NaN;
                        }
                        // One whitespace-only or unparseable cell makes the whole column NaN.
                        // TryParse uses the current culture.
                        if (!Double.TryParse(snum, out val))
                        {
                            return double.NaN;
                        }
                    }
                    catch (Exception)
                    {
                        return double.NaN;
                    }
                }
                t += val;
            }

            if (num)
            {
                // Rounds to 2 places, e.g. "10.5", "", "2.25" gives 12.75.
                return Math.Round(t, 2);
            }
            else
            {
                return double.NaN;
            }

        }

        //This just opens the grid for us to edit

        public void EditAll()
        {
            for (int r = 1; r < this.Rows; r++)
            {
                for (int c = 1; c < this.Cols; c++)
                {
                    // After the loops the current cell is the bottom-right cell when there are
                    // body rows and columns.
                    this.Row = r;
                    this.Col = c;
                    this.Enabled = true;
                    this.SelectionMode = MSFlexGridLib.SelectionModeSettings.flexSelectionFree;
                }
            }
        }

        // bulk delete the selected cells

        private void DelAll()
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                int tr = this.Row;
                int tc = this.Col;

                //loop through, we'll work off the arraylist of coords
                foreach (Point p in this.selected)
                {
                    // Points in selected hold X as the row and Y as the column.
                    this.Row = p.X;
                    this.Col = p.Y;

                    //because of the flexgrid its just empty text
                    this.Text = "";
                }

                // The list is emptied, so a second call clears nothing more. The current cell
                // stays on the last cleared point.
                selected.Clear();
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        // This turns on midtype so we overright not insert
        // then monitors status of key events 
        // tracks the cell pos so we can total up columns

        protected override bool ProcessDialogKey(Keys keyData)
        {
            //handle escape for type mode true

            if (keyData == Keys.Escape)
            {
                this.midtype = false;
                // Returning true consumes the key, so the grid never sees Escape.
                return true;
            }

            // A bare Control or Alt press is swallowed.
            if ((keyData == Keys.Control) || (keyData == Keys.Alt))
            {
                return true;
            }

            //handle enter button for re total

            if (keyData == Keys.Return)
            {
                // changedbox, totals2 and nontotals must be set before Enter is pressed, or this
                // throws.
                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    //copy on to changedbox
                    this.changedbox.Text = Text;

                    //force down a row
                    if (this.Row != this.Rows - 1)
                        this.Row = this.Row + 1;

                    // These hold the row after the move down, so the cursor stays one row lower
                    // once totals are rebuilt.
                    int tr = this.Row;
                    int tc = this.Col;

                    //all is rebuilt on just this
                    this.FocusRect = MSFlexGridLib.FocusRectSettings.flexFocusNone;
                    // The focus rectangle and scrollbars are hidden while the totals grid is
                    // rebuilt, then restored.
                    this.ScrollBars = MSFlexGridLib.ScrollBarsSettings.flexScrollBarNone;
                    this.ReTotalCol(this.Col);
                    this.FocusRect = MSFlexGridLib.FocusRectSettings.flexFocusHeavy;
                    this.ScrollBars = MSFlexGridLib.ScrollBarsSettings.flexScrollBarBoth;

                    //put them back
                    this.Row = tr;
                    this.Col = tc;

                    //no more typing
                    this.midtype = false;
                    // By now the current cell has moved, so this holds the text of the new cell.
                    this.changedbox.Text = Text;

                }
                catch
                {
                    throw;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
                return true;
            }

            // for back space or del we queue off of typing change

            if ((keyData == Keys.Back))
            {
                // While typing, this drops the last character. Otherwise it clears the cell.
                if (this.midtype && this.Text.Length != 0)
                    this.Text = this.Text.Substring(0, this.Text.Length - 1);
                else
                    this.Text = "";
                return true;
            }

            if ((keyData == Keys.Delete))
            {
                // While typing, this drops the first character. Otherwise it clears the cell.
                if (this.midtype && this.Text.Length != 0)
                    this.Text = this.Text.Substring(1);
                else
                    this.Text = "";
                return true;
            }

            // if we hit f2, we are going into a type mode 
            // this goes corny when you do it more than once

            if (keyData == Keys.F2)
                this.midtype = true;

            // if we manualy navigate into another cell, we are not typing

            if ((keyData == Keys.Left) || (keyData == Keys.Right) || (keyData == Keys.Down)
                || (keyData == Keys.Up))
                this.midtype = false;

            // accomodate cursor keys while typeing mode

            if ((keyData == Keys.Left) && (this.Col != 0))
            {
                // The bounds checks keep Row and Col within 0..Rows-1 and 0..Cols-1.
                this.midtype = false;
                this.Col = this.Col - 1;
            }

            if ((keyData == Keys.Right) && (this.Col != this.Cols - 1))
            {
                this.midtype = false;
                this.Col = this.Col + 1;
            }

            if ((keyData == Keys.Up) && (this.Row != 0))
            {
                this.midtype = false;
                this.Row = this.Row - 1;
            }

            if ((keyData == Keys.Down) && (this.Row != this.Rows - 1))
            {
                this.midtype = false;
                this.Row = this.Row + 1;
            }

            // Arrow keys and F2 also fall through to the base handler.
            return base.ProcessDialogKey(keyData);
        }



        // for value change grab externally then re-total the col
        private void ReTotalCol(int colnum)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;

                //this is the column name

                string key = this.get_TextArray(colnum);

                //if its a key for a ignored total then forget it

                if (nontotals.Contains(key.ToUpper()))
                    return;

                //find a match for it on the other grid

                int tofind = -1;
                // Header match on the totals grid is exact and case-sensitive. Only the nontotals
                // check is upper-cased, so that list must hold upper-case keys.
                for (int a = 0; a < this.totals2.Cols; a++)
                {
                    if (this.totals2[0, a] == key)
                    {
                        tofind = a; break;
                    }
                }

                //figure out the total

                double sum = this.ColTotal(colnum);

                // NaN means empty or non-numeric. An existing total is blanked, not removed.
                if (sum.ToString() == "NaN")
                {
                    //if we cant find it do nothing

                    if (tofind == -1)
                        return;

                    //otherwise put a blank total in for it

                    totals2[1, tofind] = "";
                }
                else
                {

                    // The totals grid needs at least two rows, since row 1 holds the value for the
                    // new column.
                    if (tofind == -1)
                    {
                        // no match, add one

                        totals2.Cols++;
                        tofind = totals2.Cols - 1;
                        totals2[0, tofind] = key;
                        totals2[1, tofind] = sum.ToString();
                        return;
                    }

                    totals2[1, tofind] = sum.ToString();

                }

                return;
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        // turn grid flexcolors etc on and off

        public void Turn(bool b)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                if (b)
                {
                    this.Enabled = true;
                    this.FocusRect = MSFlexGridLib.FocusRectSettings.flexFocusHeavy;
                    this.ScrollBars = MSFlexGridLib.ScrollBarsSettings.flexScrollBarBoth;

                    // Pumps pending messages so the change repaints, and other queued events may
                    // run here.
                    Application.DoEvents();

                }
                else
                {
                    this.Enabled = false;
                    this.FocusRect = MSFlexGridLib.FocusRectSettings.flexFocusNone;
                    this.ScrollBars = MSFlexGridLib.ScrollBarsSettings.flexScrollBarNone;

                    Application.DoEvents();

                }
            }
            catch
            {
                throw;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }

        }

    }


}
