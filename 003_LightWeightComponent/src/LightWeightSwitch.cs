/*
 * A two-state switch drawn as a circle with a hand and a text label; a tap animates the hand half
 * a turn to toggle it. _timerCheckValue is the hand position in hundredths of a turn, with 25 the
 * unchecked rest position and 75 the checked one. OnMouseUp starts a 20 ms timer, and each tick
 * advances the hand 5 steps and requests a repaint. On reaching the opposite rest position, the
 * tick stops the timer, updates _mChecked and raises ValueChanged. OnPaint picks pen, brush and
 * label by the checked state and draws the hand at the angle given by _timerCheckValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Delegates;

namespace LightWeightComponent
{
    public class LightWeightSwitch : LightWeightControl
    {
        /// <summary>
        /// Diameter of the circle in pixels; the hand is half of it long.
        /// </summary>
        const int SquareSize = 30;

        Pen _penHighlighted;
        Pen _penNormal;
        Font _fntMain;
        SolidBrush _brsNormal;
        SolidBrush _brsHighlighted;
        /// <summary>
        /// Hand position from 0 to 99 in hundredths of a turn; it starts at 25 to match the
        /// unchecked state.
        /// </summary>
        int _timerCheckValue = 25;
        /// <summary>
        /// Label shown while checked; when it is null the normal Text is shown instead.
        /// </summary>
        public string TextHighlighted;
        int _mChecked = 0;
        // 0 - normal ; 1 - highlighted
        Timer _tmrAnimation = null;

        /// <summary>
        /// Assigning disposes the pen being replaced, so a pen given here should not be shared with
        /// other drawing code; the same holds for PenNormal.
        /// </summary>
        public Pen PenHighlighted { get { return _penHighlighted; } set { if (_penHighlighted != null) _penHighlighted.Dispose(); _penHighlighted = value; } }
        public Pen PenNormal { get { return _penNormal; } set { if (_penNormal != null) _penNormal.Dispose(); _penNormal = value; } }
        /// <summary>
        /// Setting a size replaces the font with a new regular generic sans-serif font of that
        /// size; the family is fixed.
        /// </summary>
        public float TextFontSize { get { return _fntMain.Size; } set { if (_fntMain != null) _fntMain.Dispose(); _fntMain = new Font(FontFamily.GenericSansSerif, value, FontStyle.Regular); } }
        public Color TextColor { get { return _brsNormal.Color; } set { if (_brsNormal != null) _brsNormal.Dispose(); _brsNormal = new SolidBrush(value); } }
        public Color TextHighlightedColor { get { return _brsHighlighted.Color; } set { if (_brsHighlighted != null) _brsHighlighted.Dispose(); _brsHighlighted = new SolidBrush(value); } }
        /// <summary>
        /// Setting the state moves the hand straight to its rest position, without animation and
        /// without raising ValueChanged. Values other than 0 and 1 leave the hand where it is and
        /// paint as unchecked.
        /// </summary>
        public int Checked { get { return _mChecked; } set { _mChecked = value; if (_mChecked == 1) _timerCheckValue = 75; if (_mChecked == 0) _timerCheckValue = 25; RefreshNotify(this); } }
        public string TextNormal { get { return Text; } set { Text = value; } }

        public LightWeightSwitch()
        {
            _penHighlighted = new Pen(Color.Orange, 4);
            _penNormal = new Pen(Color.DarkGray, 4);
            _fntMain = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
            _brsNormal = new SolidBrush(Color.LightGray);
            _brsHighlighted = new SolidBrush(Color.White);
            Width = 150;
            Height = 40;
            // event handler
            ValueChanged = OnValueChanged;
            // A Windows Forms timer, so ticks run on the UI thread and cannot interleave with
            // painting.
            _tmrAnimation = new Timer();

            _tmrAnimation.Interval = 20;
            _tmrAnimation.Tick += _tmrAnimation_Tick;
        }

        /// <summary>
        /// Each tick advances 5 and wraps at 100. From 75 the hand goes 80, 85, 90, 95, 0, 5 and on
        /// to 25, which takes ten ticks or about 200 ms. Reaching either rest position stops the
        /// timer and commits the new state.
        /// </summary>
        void _tmrAnimation_Tick(object sender, EventArgs e)
        {
            _timerCheckValue += 5;
            if (_timerCheckValue >= 100) _timerCheckValue -= 100;
            if (_timerCheckValue == 75)
            {
                _tmrAnimation.Enabled = false;
                _mChecked = 1;
                if (this.ValueChanged != null)
                    this.ValueChanged(this, _mChecked);
            }
            if (_timerCheckValue == 25)
            {
                _tmrAnimation.Enabled = false;
                _mChecked = 0;
                if (this.ValueChanged != null)
                    this.ValueChanged(this, _mChecked);
            }
            this.RefreshNotify(this);
        }

        /// <summary>
        /// Raised once per completed animated toggle with the new state. The constructor assigns
        /// OnValueChanged here, and assigning the field replaces any earlier handler.
        /// </summary>
        public LightWeightValueChangedEventHandler ValueChanged;

        public override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
                return;

            Pen p = (_mChecked == 1 ? _penHighlighted : _penNormal);
            SolidBrush b = (_mChecked == 1 ? _brsHighlighted : _brsNormal);
            String s = (_mChecked == 1 ? (TextHighlighted != null ? TextHighlighted : Text) : Text);

            e.Graphics.DrawEllipse(p, new Rectangle(Left + 10, Top + (Height - SquareSize) / 2, SquareSize, SquareSize));

            // Example: 25 gives π/2, with cos 0 and sin 1, so the hand points straight down by 15
            // pixels; 75 gives 3π/2 and points it up.
            double ang = (((double)_timerCheckValue) / 100) * Math.PI * 2.0;
            int ptx = (int)(Math.Cos(ang) * SquareSize / 2);
            int pty = (int)(Math.Sin(ang) * SquareSize / 2);
            // The hand starts at the circle's center, which is 10 + SquareSize/2 pixels from the
            // left edge and at half the height.
            e.Graphics.DrawLine(p, Left + 10 + SquareSize / 2, Top + Height / 2, Left + 10 + SquareSize / 2 + ptx, Top + Height / 2 + pty);

            // The label sits 10 pixels to the right of the circle, level with the circle's top.
            if (Text != null)
            {
                e.Graphics.DrawString(s, _fntMain, b, Left + 10 + SquareSize + 10, Top + (Height - SquareSize) / 2);
            }
        }

        protected override void OnMouseUp(object obj, MouseEventArgs e)
        {
            // Each tap restarts the animation; a tap during the animation leaves it running to the
            // next rest position. A disabled switch ignores taps.
            if (!Enabled) return;
            _tmrAnimation.Enabled = true;
        }

        /// <summary>
        /// Releases the base control, then the drawing objects, then stops and disposes the timer.
        /// Afterwards the fields are null, so the switch must not be painted again.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (_brsHighlighted != null)
                _brsHighlighted.Dispose();
            if (_brsNormal != null)
                _brsNormal.Dispose();
            if (_penHighlighted != null)
                _penHighlighted.Dispose();
            if (_penNormal != null)
                _penNormal.Dispose();
            if (_fntMain != null)
                _fntMain.Dispose();

            _brsNormal = null;
            _brsHighlighted = null;
            _penNormal = null;
            _penHighlighted = null;
            _fntMain = null;
            if (_tmrAnimation != null)
                _tmrAnimation.Enabled = false;
            if (_tmrAnimation != null)
                _tmrAnimation.Dispose();
            _tmrAnimation = null;
        }

        /// <summary>
        /// Default handler assigned in the constructor; it does nothing, and derived classes can
        /// override it to react to a completed toggle.
        /// </summary>
        protected virtual void OnValueChanged(object obj, int value)
        {
        }
    }
}
