/*
 * A scrolling view that stacks table cells vertically between an 80-pixel header band and an
 * 80-pixel footer band, and sizes itself to hold them all. Add places each cell directly below the
 * earlier ones and subscribes to its Select, while Remove recomputes every position from scratch.
 * OnPaint draws the header only while part of it is on screen, then paints only the cells that
 * meet the clip rectangle. It draws the footer text once the scroll nears the bottom and finishes
 * with the inherited scrollbar. A cell's selection is turned into that cell's index among the
 * children and raised again through Select.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Delegates;

namespace LightWeightComponent
{
    public class LightWeightTableView : LightWeightView
    {
        /// <summary>
        /// Sum of the heights of all cells; together with the header and footer heights it fixes
        /// the view's Height.
        /// </summary>
        private int TableCellsHeight = 0;
        private int TableHeaderHeight = 80;
        private int TableFooterHeight = 80;
        private string _footer;
        private SolidBrush HeaderBackBrush;
        private SolidBrush HeaderBrush;
        private Font HeadFont;
        private Font FootFont;

        /// <summary>
        /// Text centered in the footer band; when it is null no footer text is drawn.
        /// </summary>
        public string Footer
        {
            get { return _footer; }
            set { _footer = value; }
        }

        public LightWeightTableView()
        {
            this.Text = "Table View";
            HeaderBrush = new SolidBrush(Color.Black);
            HeaderBackBrush = new SolidBrush(Color.LightGray);
            HeadFont = new Font(FontFamily.GenericSansSerif, 20, FontStyle.Bold);
            FootFont = new Font(FontFamily.GenericSansSerif, 6, FontStyle.Bold);

            // event handler
            Select = OnSelect;
        }

        public int SelectedIndex = 0;
        public LightWeightSelectedEventHandler Select;

        public void Add(LightWeightTableCell lwtc)
        {
            // Example: with cells 60 and 40 pixels high, the first goes at Top 80 and the second
            // at 140, and Height becomes 100 + 80 + 80 = 260.
            lwtc.Top = TableCellsHeight + TableHeaderHeight;
            TableCellsHeight += lwtc.Height;
            // The view listens for each cell's selection so it can report which child was chosen.
            lwtc.Select += ChildSelected;

            Height = TableCellsHeight + TableHeaderHeight + TableFooterHeight;

            // access to hidden parent
            base.Add(lwtc);
        }

        /// <summary>
        /// Positions are rebuilt over the remaining cells in child order, so cells below a removed
        /// one move up by its height. Children that are not table cells are skipped.
        /// </summary>
        public void Remove(LightWeightControl lwtc)
        {
            // access to hidden parent
            base.Remove(lwtc);
            TableCellsHeight = 0;

            for (int i = 0; i < Childs.Count; i++)
            {
                LightWeightControl c = Childs[i];
                if (!(c is LightWeightTableCell))
                    continue;
                c.Top = TableCellsHeight + TableHeaderHeight;
                TableCellsHeight += c.Height;
            }
            Height = TableCellsHeight + TableHeaderHeight + TableFooterHeight;
        }

        public override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
                return;

            // Top turns negative as the view scrolls up, so the header is drawn until all 80 of
            // its pixels have scrolled past.
            if (Top > -TableHeaderHeight)
            {
                e.Graphics.FillRectangle(HeaderBackBrush, new Rectangle(this.Left, this.Top, this.Width, TableHeaderHeight));
                e.Graphics.DrawString(Text, HeadFont, HeaderBrush, this.Left + 5, this.Top + 5);
            }

            for (int i = 0; i < mChilds.Count; i++)
            {
                if (!(mChilds[i] is LightWeightTableCell))
                    continue;
                LightWeightControl c = mChilds[i];
                Rectangle r = c.GetRenderRectangle();
                // Only cells that overlap the area being repainted are painted.
                if (r.IntersectsWith(e.ClipRectangle) == true)
                    c.OnPaint(e);
            }

            // True once the view has scrolled close enough to its end. For example, Height 1000 on
            // an 800-pixel working area needs Top below -(1000 - 80 - 800) = -120.
            if (Top < -(Height - TableFooterHeight - Screen.PrimaryScreen.WorkingArea.Height) && _footer != null)
            {
                SizeF size = e.Graphics.MeasureString(_footer, FootFont);
                // Centered across the view's width and vertically within the footer band, drawn in
                // the header background color.
                e.Graphics.DrawString(_footer, FootFont, HeaderBackBrush,
                    (Width - size.Width) / 2, Top + TableHeaderHeight + TableCellsHeight + (TableFooterHeight - size.Height) / 2);
            }

            DrawScrollBar(e);
        }

        /// <summary>
        /// The incoming index is ignored; the sender's position among all children is used instead,
        /// so non-cell children count toward it. Select is called without a null check, and the
        /// constructor's default keeps it set.
        /// </summary>
        private void ChildSelected(object obj, int SelectedIndex)
        {
            for (int i = 0; i < mChilds.Count; i++)
            {
                LightWeightControl c = mChilds[i];
                if (c == obj)
                {
                    this.SelectedIndex = i;
                    this.Select(this, i);
                    return;
                }
            }
        }

        public override void Dispose()
        {
            // event chain
            base.Dispose();

            if (HeaderBackBrush != null)
                HeaderBackBrush.Dispose();
            if (HeaderBrush != null)
                HeaderBrush.Dispose();
            if (HeadFont != null)
                HeadFont.Dispose();
            if (FootFont != null)
                FootFont.Dispose();

            HeaderBackBrush = null;
            HeaderBrush = null;
            HeadFont = null;
            FootFont = null;
        }

        /// <summary>
        /// Default handler assigned in the constructor so Select starts out non-null.
        /// </summary>
        private void OnSelect(object obj, int SelectedIndex)
        {
        }
    }
}
