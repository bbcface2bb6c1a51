// Stand-in for the form renderer's page control, which cannot be had here: it has no form metafiles,
// so it draws a blank letter-size page with a light frame for each box and the boxes' values as text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syvetix.Cosmos
{
    /// <summary>
    /// Shows one page of a form with its boxes filled in.
    /// </summary>
    public class MetaBox : UserControl
    {
        /// <summary>
        /// A letter-size page, 100 units to the inch.
        /// </summary>
        private static readonly Size PageSize = new Size(850, 1100);

        private const int PageMargin = 10;

        private BoxInfo[] boxes = new BoxInfo[0];
        private ViewStyles viewStyle;
        private float zoom;

        public MetaBox()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        /// <summary>
        /// Kept for the designer; scrolling follows AutoScroll.
        /// </summary>
        public bool AllowScroll { set; private get; }

        /// <summary>
        /// FitToWidth fits the page to the control's width; otherwise Zoom sizes it.
        /// </summary>
        public ViewStyles ViewStyle
        {
            set
            {
                this.viewStyle = value;
                this.PerformLayout();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Page size in percent; 0 means 100.
        /// </summary>
        public float Zoom
        {
            set
            {
                this.zoom = value;
                this.PerformLayout();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Starts a page at the zoom given. The metafile itself is not read here.
        /// </summary>
        public void LoadMeta(string metafile, int zoomPercent)
        {
            this.boxes = new BoxInfo[0];
            this.Zoom = zoomPercent;
        }

        /// <summary>
        /// Puts the common boxes and the form's boxes on the page.
        /// </summary>
        public void AddBoxInfos(BoxInfo[] commonBoxes, BoxInfo[] formBoxes)
        {
            BoxInfo[] all = new BoxInfo[this.boxes.Length + commonBoxes.Length + formBoxes.Length];
            this.boxes.CopyTo(all, 0);
            commonBoxes.CopyTo(all, this.boxes.Length);
            formBoxes.CopyTo(all, this.boxes.Length + commonBoxes.Length);
            this.boxes = all;
            this.Invalidate();
        }

        /// <summary>
        /// The page background (white, with the box frames) at full size, without the values, which
        /// the caller draws over it.
        /// </summary>
        public Image GetImage(string metafile)
        {
            Bitmap image = new Bitmap(PageSize.Width, PageSize.Height);
            using (Graphics g = Graphics.FromImage(image))
            {
                this.DrawPage(g, new Rectangle(Point.Empty, PageSize), false);
            }
            return image;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            Rectangle page = this.PageRectangle();
            this.AutoScrollMinSize = new Size(this.viewStyle == ViewStyles.FitToWidth ? 0 : page.Right + PageMargin, page.Bottom + PageMargin);
            base.OnLayout(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle page = this.PageRectangle();
            page.Offset(this.AutoScrollPosition);
            this.DrawPage(e.Graphics, page, true);
        }

        private Rectangle PageRectangle()
        {
            int width = this.viewStyle == ViewStyles.FitToWidth
                ? Math.Max(this.ClientSize.Width - 2 * PageMargin, 1)
                : (int)(PageSize.Width * (this.zoom > 0 ? this.zoom : 100) / 100);
            return new Rectangle(PageMargin, PageMargin, width, width * PageSize.Height / PageSize.Width);
        }

        private void DrawPage(Graphics g, Rectangle page, bool withValues)
        {
            g.FillRectangle(Brushes.White, page);
            foreach (BoxInfo bi in this.boxes)
            {
                RectangleF box = new RectangleF((float)(page.Left + bi.px * page.Width), (float)(page.Top + bi.py * page.Height),
                    (float)(bi.pdx * page.Width), (float)(bi.pdy * page.Height));
                g.DrawRectangle(Pens.LightGray, box.X, box.Y, box.Width, box.Height);
                if (withValues)
                    DrawValue(g, box, bi);
            }
        }

        /// <summary>
        /// The value, formatted, in a font that fits the box; a check box shows X for a value starting
        /// with T or Y and nothing otherwise.
        /// </summary>
        private static void DrawValue(Graphics g, RectangleF box, BoxInfo bi)
        {
            if (bi.val == null)
                return;
            string text = FormBoxUtils.ApplyFormat(bi.format, bi.val);
            if (bi.type == "Check")
            {
                if (!text.ToUpper().StartsWith("T") && !text.ToUpper().StartsWith("Y"))
                    return;
                text = "X";
            }

            using (Font font = FormBoxUtils.GetAppropFont(Size.Ceiling(box.Size), g, text))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = bi.justification == "Right" ? StringAlignment.Far
                    : bi.justification == "Center" ? StringAlignment.Center : StringAlignment.Near;
                sf.LineAlignment = StringAlignment.Center;
                g.DrawString(text, font, Brushes.Black, box, sf);
            }
        }
    }
}
