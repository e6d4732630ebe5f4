/*
 * Draws a horizontal slider with a rounded knob that shows its value, mapping knob pixels to
 * integers between MinValue and MaxValue. Dragging moves the knob freely and updates only the
 * displayed value. On release the knob moves 3 px every 20 ms tick to the pixel that the rounded
 * value maps to, and then the Value setter commits it, repositions the knob and raises
 * ValueChanged. The setter, the mouse handlers and the timer all share the knob position,
 * displayed value and destination fields.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LightWeightComponent
{
    public class LightWeightSlider : LightWeightControl
    {
        public int Value
        {
            get
            {
                return mValue;
            }
            set
            {
                mValue = value;

                // The usable track is the slider width minus the knob size: with 150 and 38 it is
                // 112 px, so 127 lands at 127×112/255 = 55. MaxValue and MinValue must differ, as
                // their difference is the divisor.
                _sliderPosition = (int)((float)(mValue - MinValue) * (_sliderWidth - _sliderRadius) / (MaxValue - MinValue));
                _displayValue = mValue;

                this.RefreshNotify(this);
                // Raised on every assignment, including the one in the constructor and a repeat of
                // the same value.
                this.ValueChanged(this, mValue);
            }
        }

        public int MinValue = 0;
        public int MaxValue = 255;

        private int mValue = 127;

        private Pen penMain;
        private Font fntMain;
        private SolidBrush brsMain;
        private SolidBrush brsFont;

        private int _sliderWidth;
        /// <summary>
        /// Used as both the width and the height of the knob.
        /// </summary>
        private int _sliderRadius = 38;

        private int _sliderPosition;
        private int _displayValue;
        private int _destinationPosition;
        private int _movingDirection;

        public Delegates.LightWeightValueChangedEventHandler ValueChanged;
        private Timer _tmrAnimation;

        private int OrigX;
        private int PrevX;

        public LightWeightSlider()
        {
            penMain = new Pen(Color.LightGray, 2);
            fntMain = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);

            brsMain = new SolidBrush(Color.LightGray);
            brsFont = new SolidBrush(Color.Black);

            this.Width = 150;
            // The track length is fixed from the width here; later Width changes do not update it.
            _sliderWidth = this.Width;

            this.Height = 40;

            // The empty handler has to be attached before the first Value assignment, because the
            // setter invokes ValueChanged unconditionally.
            ValueChanged = new Delegates.LightWeightValueChangedEventHandler(this.OnValueChanged);
            // The knob and its label start at the initial value.
            Value = mValue;

            _tmrAnimation = new Timer();
            _tmrAnimation.Interval = 20;
            _tmrAnimation.Tick += new EventHandler(_tmrAnimation_Tick);
        }

        private void _tmrAnimation_Tick(object sender, EventArgs e)
        {
            _sliderPosition += _movingDirection * 3;
            this.RefreshNotify(this);

            // Stops once the remaining distance reaches zero or changes sign: moving from 50
            // towards 56 gives 53 and then 56, where the sign becomes 0, so the knob snaps to 56
            // and Value commits.
            if (Math.Sign((_destinationPosition - _sliderPosition)) != Math.Sign(_movingDirection))
            {
                _sliderPosition = _destinationPosition;
                _tmrAnimation.Enabled = false;

                this.Value = _displayValue;
            }
        }

        public override void OnPaint(PaintEventArgs e)
        {
            if (!this.Visible)
            {
                return;
            }

            e.Graphics.DrawLine(penMain, this.Left, this.Top + this.Height / 2, this.Left + this.Width - 1, this.Top + this.Height / 2);
            // The knob sits at its offset from the control's Left, centred vertically on the track
            // line, with the value label centred inside it.
            e.Graphics.FillPolygon(brsMain, this.MakeRoundedRectangle(this.Left + _sliderPosition, this.Top + this.Height / 2 - _sliderRadius / 2, _sliderRadius, _sliderRadius));

            SizeF szT = e.Graphics.MeasureString("" + _displayValue, fntMain);

            e.Graphics.DrawString("" + _displayValue, fntMain, brsFont,
                this.Left + _sliderPosition + (_sliderRadius - szT.Width) / 2, this.Top + this.Height / 2 - (szT.Height) / 2);
        }

        protected override void OnMouseDown(Object obj, MouseEventArgs e)
        {
            OrigX = e.X;
            // Dragging is relative: each move adds the difference from the previous event's X.
            PrevX = e.X;
        }

        protected override void OnMouseMove(Object obj, MouseEventArgs e)
        {
            if (!Enabled) return;
            int offset = e.X - PrevX;
            PrevX = e.X;
            _sliderPosition += offset;

            // Clamped to 0 through 112 with the default sizes, so the knob stays on the track.
            if (_sliderPosition < 0)
            {
                _sliderPosition = 0;
            }

            if (_sliderPosition > _sliderWidth - _sliderRadius)
            {
                _sliderPosition = _sliderWidth - _sliderRadius;
            }

            float PosInPercent = (float)_sliderPosition / (_sliderWidth - _sliderRadius);

            // Position 56 of 112 is 0.5, and 255×0.5 = 127.5, which Math.Round's default to-even
            // rounding turns into 128.
            _displayValue = (int)Math.Round((MaxValue - MinValue) * PosInPercent) + MinValue;
            this.RefreshNotify(this);
        }

        protected override void OnMouseUp(Object obj, MouseEventArgs e)
        {
            if (!Enabled) return;
            // If the knob already sits where the previous release put it (0 before any release),
            // the value is committed at once with no animation.
            if (_sliderPosition == _destinationPosition)
            {
                this.Value = _displayValue;
                return;
            }

            // The destination is the pixel for the rounded value, so the knob settles on a
            // position that represents the value exactly.
            _destinationPosition = (int)((float)(_displayValue - MinValue) * (_sliderWidth - _sliderRadius) / (MaxValue - MinValue));

            if (_sliderPosition > _destinationPosition)
            {
                _movingDirection = -1;
            }
            else
            {
                _movingDirection = 1;
            }

            _tmrAnimation.Enabled = true;
        }

        public override void Dispose()
        {
            base.Dispose();

            if (fntMain != null)
            {
                fntMain.Dispose();
            }

            if (brsFont != null)
            {
                brsFont.Dispose();
            }

            if (brsMain != null)
            {
                brsMain.Dispose();
            }

            if (penMain != null)
            {
                penMain.Dispose();
            }

            if (_tmrAnimation != null)
            {
                _tmrAnimation.Enabled = false;
                _tmrAnimation.Dispose();
            }

            _tmrAnimation = null;
        }

        private void OnValueChanged(Object obj, int value)
        {

        }
    }
}
