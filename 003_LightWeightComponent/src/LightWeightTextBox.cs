/*
 * Wraps its text into lines that fit Width and paints them one below another at a fixed line
 * height. Setting Text runs WrapText, which measures on the shared
 * LightWeightConfiguration.bmpMeasure bitmap and splits the text at each line break. It cuts each
 * paragraph at the last space that fits, or else after the longest prefix that fits. It then sets
 * Height from the line count and asks for a repaint. OnPaint only draws the stored lines, so a
 * later change of Width does not rewrap the text until Text is set again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LightWeightComponent
{
    /// <summary>
    /// Read-only text wrapped to the control's Width (at spaces where it can, else between
    /// characters, and at every line break), each line aligned left, centre or right. Setting Text
    /// sets Height to the lines' height.
    /// </summary>
    public class LightWeightTextBox : LightWeightControl
    {
        public enum TextAlignment
        {
            Left,
            Center,
            Right
        }

        public TextAlignment Alignment = TextAlignment.Left;

        private Font _fntMain;
        private SolidBrush _brsText;
        private List<string> _lines = new List<string>();
        private float _lineHeight;

        public Color FgColor
        {
            get { return _fgColor; }
            set
            {
                _fgColor = value;
                _brsText.Color = value;
            }
        }

        public new string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                WrapText();
            }
        }

        public LightWeightTextBox()
        {
            _fntMain = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
            _brsText = new SolidBrush(_fgColor);
        }

        /// <summary>
        /// Breaks the text into lines no wider than Width and sets Height to fit them.
        /// </summary>
        private void WrapText()
        {
            _lines.Clear();
            using (Graphics gfx = Graphics.FromImage(LightWeightConfiguration.bmpMeasure))
            {
                // The height of "A" serves as the height of every line.
                _lineHeight = gfx.MeasureString("A", _fntMain).Height;
                // Null text is treated as empty, which still yields one empty line, so Height
                // stays one line tall.
                foreach (string paragraph in (_text ?? "").Split('\n'))
                {
                    string rest = paragraph;
                    while (true)
                    {
                        // fit starts at 1, so each line takes at least one character even when
                        // that character is wider than Width, and the loop always advances. An
                        // empty remainder leaves the loop at once.
                        int fit = 1;
                        while (fit < rest.Length && gfx.MeasureString(rest.Substring(0, fit + 1), _fntMain).Width <= Width)
                            fit++;
                        if (fit >= rest.Length)
                            break;

                        // The backward search starts at index fit, which is the first character
                        // that did not fit. A space right after the fitting prefix is therefore a
                        // valid cut. For example, with "ab cd" and fit 3, the search finds the
                        // space at index 2 and cuts "ab". space > 0 skips a space at index 0,
                        // which would give an empty line.
                        int space = rest.LastIndexOf(' ', fit, fit + 1);
                        int cut = space > 0 ? space : fit;
                        _lines.Add(rest.Substring(0, cut));
                        // Trimming drops the space at the cut, so the next line does not start
                        // with it.
                        rest = rest.Substring(cut).TrimStart(' ');
                    }
                    _lines.Add(rest);
                }
            }
            // The +1 covers the fraction lost by truncation. For example, a line height of 13.5
            // with 3 lines gives 40 + 1 = 41.
            Height = (int)(_lineHeight * _lines.Count) + 1;
            RefreshNotify(this);
        }

        public override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
                return;

            base.OnPaint(e);

            for (int i = 0; i < _lines.Count; i++)
            {
                float x = Left;
                if (Alignment != TextAlignment.Left)
                {
                    // Right alignment shifts a line by all of its free width, and centre alignment
                    // by half of it.
                    float free = Width - e.Graphics.MeasureString(_lines[i], _fntMain).Width;
                    x += Alignment == TextAlignment.Right ? free : free / 2;
                }
                e.Graphics.DrawString(_lines[i], _fntMain, _brsText, x, Top + _lineHeight * i);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (_fntMain != null) _fntMain.Dispose();
            if (_brsText != null) _brsText.Dispose();

            _fntMain = null;
            _brsText = null;
        }
    }
}
