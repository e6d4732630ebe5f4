/*
 * Draws a push button inside a lightweight control tree and invokes Press after a short release
 * animation. A press inside the button sets a shared blend value to fully pressed. Releasing
 * inside swaps in the highlighted image, if there is one, and starts a 20 ms timer that fades the
 * blend back to the released colour and then invokes Press. OnPaint reads the blend, the active
 * image and the text cache on every refresh. The Text setter measures through
 * LightWeightConfiguration.bmpMeasure, so LightWeightConfiguration.Activate must have run before
 * Text is set.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LightWeightComponent
{
    public class LightWeightButton : LightWeightControl
    {
        private object _buttonTag;
        public bool ShowText
        {
            get
            {
                return _showText;
            }
            set
            {
                _showText = value;
            }
        }

        private SolidBrush _brsPressed;
        private SolidBrush _brsReleased;
        private SolidBrush _brsText;

        private bool _showText = true;
        /// <summary>
        /// Holds Text pre-rendered with the font and text brush in effect when Text was last set;
        /// changing FgColor or the font later does not redraw it until Text is assigned again.
        /// </summary>
        private Bitmap _bmpText;

        public Bitmap ButtonImageNormal
        {
            get
            {
                return _buttonImageNormal;
            }
            set
            {
                _buttonImageNormal = value;
                // Setting the normal image also makes it the painted one, so a new image shows
                // without a press cycle; assigning null makes OnPaint fall back to the filled
                // rounded shape.
                _activeImage = _buttonImageNormal;
            }
        }

        public Bitmap ButtonImageHighlighted
        {
            get
            {
                return _buttonImageHighlighted;
            }
            set
            {
                _buttonImageHighlighted = value;
            }
        }

        public Color FgColor
        {
            get
            {
                // The brush is recreated whenever it is null, as it is after Dispose, so reading
                // the colour never dereferences a missing brush.
                if (this._brsText == null)
                {
                    _brsText = new SolidBrush(_fgColor);
                }

                return _brsText.Color;
            }
            set
            {
                _fgColor = value;

                if (this._brsText == null)
                {
                    _brsText = new SolidBrush(_fgColor);
                }
                else
                {
                    _brsText.Color = _fgColor;
                }
            }
        }

        public object ButtonTag
        {
            get
            {
                return _buttonTag;
            }
            set
            {
                _buttonTag = value;
            }
        }

        public String Text
        {
            get
            {
                return _text;
            }
            set
            {
                // Text can only be set while the text brush and font exist; after Dispose both are
                // null and the setter throws before anything changes.
                if (this._brsText == null)
                {
                    throw new Exception("Text brush is null");
                }

                if (this._fntMain == null)
                {
                    throw new Exception("Text font is null");
                }

                _text = value;
                using (Graphics gfx = Graphics.FromImage(LightWeightConfiguration.bmpMeasure))
                {
                    // The measured size is kept for centring in OnPaint, used by the direct
                    // DrawString path and to size the cached bitmap.
                    _textSize = gfx.MeasureString(_text, _fntMain);
                    gfx.Dispose();
                }

                // A bitmap is cached only when global text rendering is on and ShowText is set;
                // otherwise OnPaint draws the string live on every paint.
                if (LightWeightConfiguration.UseTextRendering && this.ShowText)
                {

                    if (_bmpText != null)
                    {
                        _bmpText.Dispose();
                    }

                    // Width and height are truncated to whole pixels and held at 1 or more,
                    // because a Bitmap cannot be created with a zero size, which an empty string
                    // would otherwise give.
                    _bmpText = new Bitmap(Math.Max(1, (int)_textSize.Width), Math.Max(1, (int)_textSize.Height));

                    using (Graphics gfx = Graphics.FromImage(_bmpText))
                    {
                        gfx.DrawString(_text, _fntMain, _brsText, 0, 0);
                        gfx.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Public, so callers can replace the font directly; the Text setter and OnPaint both read
        /// it, and Dispose disposes whatever font is here at that time.
        /// </summary>
        public Font _fntMain;

        /// <summary>
        /// Starts out as the empty OnPress, so the timer can invoke it without a null check while
        /// that handler stays attached; further handlers are combined with +=.
        /// </summary>
        public Delegates.LightWeightPressEventHandler Press;
        private Timer _tmrAnimation;
        /// <summary>
        /// Blend between the pressed colour (1) and the released colour (0), set by the mouse
        /// handlers and the timer and read by OnPaint.
        /// </summary>
        private float _colorTransition;

        private Bitmap _buttonImageHighlighted;
        private Bitmap _buttonImageNormal;
        private Bitmap _activeImage;

        public LightWeightButton()
        {
            _brsPressed = new SolidBrush(Color.DarkOrange);
            _brsReleased = new SolidBrush(Color.FromArgb(12, 69, 174));
            _brsText = new SolidBrush(_fgColor);

            _fntMain = new Font(FontFamily.GenericSansSerif, 8, FontStyle.Regular);
            Press = new Delegates.LightWeightPressEventHandler(this.OnPress);

            _tmrAnimation = new Timer();
            // Each tick lowers the blend by 0.15, so a fade from 1 lasts seven ticks, about 140
            // ms, before Press fires.
            _tmrAnimation.Interval = 20;
            _tmrAnimation.Tick += new EventHandler(_tmrAnimation_Tick);
        }

        private void _tmrAnimation_Tick(object sender, EventArgs e)
        {
            // Traced from 1, the blend goes 0.85, 0.70 and so on down to 0.10 after six ticks,
            // then about -0.05 on the seventh, which ends the animation.
            _colorTransition -= 0.15f;
            this.RefreshNotify(this);

            // The blend is pinned to 0, the normal image restored and the timer stopped before
            // Press is raised, so a handler finds the button already at rest.
            if (_colorTransition < 0.0f)
            {
                _activeImage = _buttonImageNormal;
                _colorTransition = 0.0f;
                this.RefreshNotify(this);

                _tmrAnimation.Enabled = false;

                this.Press(this);
            }
        }

        public override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (!this.Visible)
            {
                return;
            }

            Graphics gfx = e.Graphics;

            if (_activeImage == null)
            {
                Point[] pts = this.MakeRoundedRectangle();

                // Each channel is a linear mix: with DarkOrange (255,140,0) as pressed and
                // (12,69,174) as released, a blend of 0.5 gives (133,104,87), the fractions
                // truncated by the byte cast.
                SolidBrush currentBrush = new SolidBrush(Color.FromArgb((byte)(_brsPressed.Color.R * _colorTransition + _brsReleased.Color.R * (1.0f - _colorTransition)),
                                                                         (byte)(_brsPressed.Color.G * _colorTransition + _brsReleased.Color.G * (1.0f - _colorTransition)),
                                                                          (byte)(_brsPressed.Color.B * _colorTransition + _brsReleased.Color.B * (1.0f - _colorTransition))));

                gfx.FillPolygon(currentBrush, pts);
                currentBrush.Dispose();
            }
            else
            {
                // Images are drawn unscaled at the control's Left and Top on the shared Graphics,
                // the same origin the filled shape and the text use.
                gfx.DrawImage(_activeImage, this.Left, this.Top);
            }

            // A cached bitmap is drawn whether or not ShowText is still set, since ShowText is
            // only checked when the bitmap is created; both paths centre on integer halves of the
            // free space.
            if (_bmpText != null)
            {
                gfx.DrawImage(_bmpText, this.Left + (this.Width - _bmpText.Width) / 2, this.Top + (this.Height - _bmpText.Height) / 2);
            }
            else
            {
                if (ShowText)
                {
                    gfx.DrawString(_text, _fntMain, _brsText,
                    this.Left + (this.Width - (int)_textSize.Width) / 2, this.Top + (this.Height - (int)_textSize.Height) / 2);
                }
            }
        }

        public override void CancelTouchTransaction(bool CancelAllChilds)
        {
            base.CancelTouchTransaction(CancelAllChilds);

            // Cancelling returns the blend to the released colour without raising Press.
            _colorTransition = 0.0f;
            this.RefreshNotify(this);
        }

        protected override void OnMouseDown(Object obj, MouseEventArgs e)
        {
            // A disabled button neither shows the press nor raises Press.
            if (!Enabled) return;
            _colorTransition = 1;
            this.RefreshNotify(this);
        }

        protected override void OnMouseMove(Object obj, MouseEventArgs e)
        {
            if (!Enabled) return;
            // Dragging out of the bounds shows the released colour and moving back in shows the
            // pressed one; the strict comparisons count the edge pixels as outside.
            if (e.X > 0 && e.X < this.Width && e.Y > 0 && e.Y < this.Height)
            {
                _colorTransition = 1;
            }
            else
            {
                _colorTransition = 0;
            }

            this.RefreshNotify(this);
        }

        protected override void OnMouseUp(Object obj, MouseEventArgs e)
        {
            if (!Enabled) return;
            // Only a release inside the bounds starts the fade that ends in Press; a release
            // outside leaves the blend as the last move set it.
            if (e.X > 0 && e.X < this.Width && e.Y > 0 && e.Y < this.Height)
            {
                if (_buttonImageHighlighted != null)
                {
                    _activeImage = _buttonImageHighlighted;
                }

                _tmrAnimation.Enabled = true;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_brsPressed != null)
            {
                _brsPressed.Dispose();
            }

            if (_brsReleased != null)
            {
                _brsReleased.Dispose();
            }

            if (_brsText != null)
            {
                _brsText.Dispose();
            }

            if (_fntMain != null)
            {
                _fntMain.Dispose();
            }

            if (_tmrAnimation != null)
            {
                // The timer is stopped before it is disposed, so no Tick runs against the brushes
                // that are nulled below.
                _tmrAnimation.Enabled = false;
            }

            if (_tmrAnimation != null)
            {
                _tmrAnimation.Dispose();
            }

            if (_bmpText != null)
            {
                _bmpText.Dispose();
            }

            if (this.ButtonImageNormal != null)
            {
                this.ButtonImageNormal.Dispose();
            }

            if (_buttonImageHighlighted != null)
            {
                _buttonImageHighlighted.Dispose();
            }

            _brsPressed = null;
            _brsReleased = null;
            _brsText = null;
            _fntMain = null;
            _tmrAnimation = null;
            _bmpText = null;

            // Going through the setter also clears _activeImage, so a later paint draws the filled
            // shape rather than a disposed bitmap.
            this.ButtonImageNormal = null;
            this.ButtonImageHighlighted = null;
        }

        public override string ToString()
        {
            return this.Text;
        }

        private void OnPress(Object obj)
        {

        }
    }
}
