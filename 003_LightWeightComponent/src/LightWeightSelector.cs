/*
 * Paints a row of equal-width option boxes and fills the selected one. A release inside the
 * control turns its X position into an option index, moves the highlight through SelectedIndex and
 * calls ValueChanged. ValueChanged starts out as the virtual OnValueChanged, so a subclass can
 * override that method or a caller can replace the delegate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Delegates;

namespace LightWeightComponent
{
    /// <summary>
    /// Shows its options side by side in equal parts of its width with the selected one
    /// highlighted; a tap on an option selects it and raises ValueChanged with its index.
    /// </summary>
    public class LightWeightSelector : LightWeightControl
    {
        public string[] Options = new string[0];
        /// <summary>
        /// This is a public delegate field, not an event, so assigning it replaces the handler.
        /// OnMouseUp calls it without a check, so it must not be null when a tap lands.
        /// </summary>
        public LightWeightValueChangedEventHandler ValueChanged;

        private int _selectedIndex;
        private Font _fntMain;
        private Pen _penNormal;
        private SolidBrush _brsNormal;
        private SolidBrush _brsHighlighted;
        private SolidBrush _brsSelected;

        /// <summary>
        /// Setting it only moves the highlight; ValueChanged is raised by taps.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // There is no range check. An index outside Options simply leaves no box filled.
                _selectedIndex = value;
                RefreshNotify(this);
            }
        }

        public LightWeightSelector()
        {
            _fntMain = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
            _penNormal = new Pen(Color.DarkGray, 2);
            _brsNormal = new SolidBrush(Color.LightGray);
            _brsHighlighted = new SolidBrush(Color.White);
            _brsSelected = new SolidBrush(Color.DarkOrange);
            Width = 240;
            Height = 40;

            ValueChanged = OnValueChanged;
        }

        public override void OnPaint(PaintEventArgs e)
        {
            if (!Visible || Options.Length == 0)
                return;

            // Integer division leaves any remainder blank at the right. For example, 240 pixels
            // over 7 options gives boxes 34 pixels wide, with 2 pixels unused.
            int each = Width / Options.Length;
            for (int i = 0; i < Options.Length; i++)
            {
                // Painting uses the host's coordinates (offset by Left and Top), while OnMouseUp
                // receives coordinates relative to the control.
                Rectangle r = new Rectangle(Left + each * i, Top, each - 1, Height - 1);
                if (i == _selectedIndex)
                    e.Graphics.FillRectangle(_brsSelected, r);
                e.Graphics.DrawRectangle(_penNormal, r);

                SizeF size = e.Graphics.MeasureString(Options[i], _fntMain);
                e.Graphics.DrawString(Options[i], _fntMain, i == _selectedIndex ? _brsHighlighted : _brsNormal,
                    r.X + (r.Width - size.Width) / 2, r.Y + (r.Height - size.Height) / 2);
            }
        }

        protected override void OnMouseUp(object obj, MouseEventArgs e)
        {
            // Only a release inside an enabled selector picks the option under it.
            if (!Enabled) return;
            if (Options.Length == 0 || e.X < 0 || e.X >= Width || e.Y < 0 || e.Y >= Height)
                return;

            // The option is found by scaling X over the full Width. With Width 240 and 3 options,
            // X 200 gives 600 / 240 = 2, the third option.
            SelectedIndex = Math.Min(e.X * Options.Length / Width, Options.Length - 1);
            ValueChanged(this, _selectedIndex);
        }

        public override void Dispose()
        {
            // Fields are set to null after disposal so that a second Dispose call skips them.
            base.Dispose();

            if (_fntMain != null) _fntMain.Dispose();
            if (_penNormal != null) _penNormal.Dispose();
            if (_brsNormal != null) _brsNormal.Dispose();
            if (_brsHighlighted != null) _brsHighlighted.Dispose();
            if (_brsSelected != null) _brsSelected.Dispose();

            _fntMain = null;
            _penNormal = null;
            _brsNormal = null;
            _brsHighlighted = null;
            _brsSelected = null;
        }

        /// <summary>
        /// The default handler does nothing.
        /// </summary>
        protected virtual void OnValueChanged(object obj, int value)
        {
        }
    }
}
