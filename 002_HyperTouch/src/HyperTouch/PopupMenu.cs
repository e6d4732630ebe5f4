/*
 * Draws a list popup into an existing graphics buffer. It dims the whole bitmap, then paints a
 * bordered white box of 50-pixel rows; the first row is a gray title bar with an X. setMenu sizes
 * and centers the box from the item count, and showPopup draws it, highlighting the row in
 * clickedIndex in orange. initPopup moves that selection into lastIndex and then clears it.
 */
using System.Windows.Forms;
using System.Drawing;
using SpeedBlit;
using System.Drawing.Imaging;

namespace HyperTouch
{
    public class PopupMenu
    {
        /// <summary>
        /// The defaults describe a 260x300 box. setMenu replaces Height and Top but leaves Left and
        /// Width as they are.
        /// </summary>
        public int Top = 210;
        public int Left = 110;
        public int Width = 260;
        public int Height = 300;
        /// <summary>
        /// A value of -1 means no row is highlighted. Any other value is a row index, where 0 is
        /// the title bar.
        /// </summary>
        public int clickedIndex = -1;
	public int lastIndex;
        private string[] _menu = { "menu" };
        public string Title = "popup";

	/// <summary>
	/// set menu item.
	/// </summary>
	/// <param name="menu">item</param>
        public void setMenu(string[] menu)
        {
            _menu = menu;
            // Every row, the title included, is 50 pixels tall, and Top centers the box within a
            // 700-pixel height. For example, 4 items give Height 200 and Top (700 - 200) / 2 =
            // 250.
            Height = _menu.Length * 50;
            Top = (700 - Height) / 2;
	}

	/// <summary>
	/// draw popup
	/// </summary>
	/// <param name="v">graphic buffer</param>
	/// <param name="pixDst">bitmap data</param>
        public void showPopup(Graphics v, BitmapData pixDst)
        {

            // The whole buffer is darkened before the box is drawn, so only the area around the
            // popup stays dimmed.
            Helpers.Darken(pixDst, 200, 200, 200, 0, 0, pixDst.Width, pixDst.Height);

            SolidBrush back = new SolidBrush(Color.Black);
            SolidBrush fore = new SolidBrush(Color.White);
            SolidBrush title = new SolidBrush(Color.Orange);
            SolidBrush gray = new SolidBrush(Color.Gray);
            Pen pen = new Pen(Color.Gray);

            Font font = new Font(FontFamily.GenericSerif, 12.0f, FontStyle.Regular);
            // A black rectangle 5 pixels larger on every side sits behind the white body and forms
            // its border.
            v.FillRectangle(back, new Rectangle(Left - 5, Top - 5, Width + 10, Height + 10));

            v.FillRectangle(fore, new Rectangle(Left, Top, Width, Height));
            v.FillRectangle(gray, Left, Top, Width, 50);

            if (clickedIndex != -1)
                v.FillRectangle(title, Left, Top + clickedIndex * 50, Width, 50);

            for (int i = 0; i < _menu.Length; i++)
            {
                // Row 0 shows Title and a close mark instead of _menu[0], so the first array entry
                // only reserves the title row.
                if (i == 0)
                {
                    v.DrawString(Title, font, back, Left + 10, Top + i * 50 + 5);
                    v.DrawString("X", font, back, Left + Width - 30, Top + i * 50 + 7);
                }
                else
                    v.DrawString(_menu[i], font, back, Left + 10, Top + i * 50 + 7);

                // Separators are drawn only between rows, not below the last one.
                if (i < _menu.Length - 1)
                    v.DrawLine(pen, Left, Top + i * 50 + 50, Left + Width, Top + i * 50 + 50);
            }

            // Brushes, pen and font are created on every call, so they are released here before
            // returning.
            back.Dispose();
            back = null;
            fore.Dispose();
            fore = null;
            title.Dispose();
            title = null;
            gray.Dispose();
            gray = null;
            pen.Dispose();
            pen = null;

            font.Dispose();
            font = null;
        }

	/// <summary>
	/// remember the last clicked item and clear the selection.
	/// </summary>
        public void initPopup()
        {
            lastIndex = clickedIndex;
            clickedIndex = -1;
        }

        public void handlePopupTouchDown()
        {
        }
    }
}
