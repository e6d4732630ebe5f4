/*
 * Draws one row of a touch list: a title, an optional description below it, an optional control
 * docked at the right edge, an optional chevron, a delimiter line and a highlight while pressed.
 * Setters that change text, font or colour call ResetTextInfo or ResetDescriptionInfo. These
 * measure the string through the shared measuring bitmap, can pre-render it to a bitmap and, with
 * wrapping on, split it into the line lists that OnPaint draws. setControl docks a child and
 * rebuilds both, since the wrap width depends on the child. A press selects the cell; the release
 * deselects it and raises Select.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LightWeightComponent
{
    public class LightWeightTableCell : LightWeightControl
    {
        public enum DescriptionAlignment
        {
            Left,
            Right,
            Center
        }

        public enum CellDelimiterType
        {
            None,
            TopLine,
            BottomLine,
            GradientBackground
        }

        public Font TextFont
        {
            get
            {
                return _textFont;
            }
            set
            {
                // The cell takes ownership of the font: the previous one is disposed, so assigning
                // the current font again, or a font used elsewhere, leaves a disposed font in use.
                // A null value throws when its Size is read.
                if (_textFont != null)
                {
                    _textFont.Dispose();
                }

                _textFont = value;
                // TextFontSize only mirrors the font's size; writing the field does not change the
                // font.
                this.TextFontSize = _textFont.Size;
                this.ResetTextInfo();
            }
        }

        public Font DescriptionFont
        {
            get
            {
                return _descFont;
            }
            set
            {
                // Same ownership rule as TextFont: the outgoing description font is disposed.
                if (_descFont != null)
                {
                    _descFont.Dispose();
                }

                _descFont = value;

                this.DescFontSize = _descFont.Size;
                ResetDescriptionInfo();
            }
        }

        public Color TextForegroundColor
        {
            get
            {
                return _textBrush.Color;
            }
            set
            {
                // Changing the colour re-renders the cached bitmap, since the bitmap bakes the
                // brush colour in.
                this._textBrush.Color = value;
                this.ResetTextInfo();
            }
        }

        public Color DescForegroundColor
        {
            get
            {
                return _descBrush.Color;
            }
            set
            {
                this._descBrush.Color = value;
                this.ResetDescriptionInfo();
            }
        }

        public Color SelectedTextForegroundColor
        {
            get
            {
                return _selectedTextFgColor;
            }
            set
            {
                this._selectedTextFgColor = value;
                // The selected brushes are created in the constructor, so this setter relies on
                // them existing; after Dispose they are null.
                this.SelectedTextForegroundBrush.Color = _selectedTextFgColor;
            }
        }

        public Color SelectedDescForegroundColor
        {
            get
            {
                return _selectedDescFgColor;
            }
            set
            {
                this._selectedDescFgColor = value;
                this.SelectedDescForegroundBrush.Color = _selectedDescFgColor;
            }
        }

        public Color SelectedBackgroundColor
        {
            get
            {
                return _selectedBackgroundColor;
            }
            set
            {
                this._selectedBackgroundColor = value;

                // Unlike the other two selected brushes, this one is created on demand when
                // missing.
                if (this.SelectedBackgroundBrush == null)
                {
                    this.SelectedBackgroundBrush = new SolidBrush(_selectedBackgroundColor);
                }
                else
                {
                    this.SelectedBackgroundBrush.Color = _selectedBackgroundColor;
                }
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                this.ResetTextInfo();
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                this.ResetDescriptionInfo();
                // A cell with a description is kept at least 85 px high, the constructor's default
                // height.
                if (this.Height < 85)
                {
                    this.Height = 85;
                }
            }
        }

        /// <summary>
        /// Extra gap in pixels between wrapped lines, added to each line's measured height in
        /// OnPaint.
        /// </summary>
        public int LineSpace = 5;
        public float TextFontSize = 10;
        public float DescFontSize = 7;

        private string _Description;
        private Bitmap _TextBitmap;
        private Bitmap _DescBitmap;

        private Color _selectedTextFgColor = Color.White;
        private Color _selectedDescFgColor = Color.White;
        private Color _selectedBackgroundColor = Color.DarkBlue;

        public bool Checkable;
        public bool HasChildOption;

        /// <summary>
        /// Alignment shifts only the live-drawn description, not a pre-rendered one.
        /// </summary>
        public DescriptionAlignment Alignment = DescriptionAlignment.Left;

        /// <summary>
        /// Upper limits for wrapped lines; text past them is dropped, and a description that
        /// overflows ends in an ellipsis.
        /// </summary>
        public int TextLineCount = 2;
        public int DescriptionLineCount = 2;

        private SolidBrush _textBrush;
        private SolidBrush _descBrush;

        private bool mSelected;

        // Temporary Variables
        private RectangleF _textDraw = new RectangleF(0, 0, 0, 0);
        /// <summary>
        /// These hold the wrap box: width and height are set when the text is split, and X and Y on
        /// each paint.
        /// </summary>
        private RectangleF _descDraw = new RectangleF(0, 0, 0, 0);
        private SizeF TextSize;
        private SizeF DescSize;

        private SolidBrush SelectedBackgroundBrush;
        private SolidBrush SelectedTextForegroundBrush;
        private SolidBrush SelectedDescForegroundBrush;

        private Pen ArrowPen;
        private Pen LinePen;

        /// <summary>
        /// Wrapped lines built by the Reset methods and drawn one per row; they stay empty until
        /// wrapping was on when the text was set or first painted.
        /// </summary>
        private List<string> _drawTextList = new List<string>();
        private List<string> _drawDescList = new List<string>();

        private Font _textFont;
        private Font _descFont;

        /// <summary>
        /// The child placed by setControl; its Left limits the wrap width.
        /// </summary>
        private LightWeightControl _dockControl;

        public bool EnableTextWrap;
        public bool EnableDiscriptionWrap;
        /// <summary>
        /// EnableSelect gates the highlight, the selected colours and the Select call.
        /// </summary>
        public bool EnableSelect = true;

        /// <summary>
        /// Receives the capped line count of the last text wrap.
        /// </summary>
        public int ShowTextLineCount;
        public CellDelimiterType DelimiterType = CellDelimiterType.BottomLine;

        public bool Selected
        {
            get
            {
                return mSelected;
            }
            set
            {
                mSelected = value;
                this.RefreshNotify(this);
            }
        }

        public Delegates.LightWeightSelectedEventHandler Select;

        public LightWeightTableCell()
        {
            this.Width = 480;
            this.Height = 85;

            _textBrush = new SolidBrush(Color.White);
            _descBrush = new SolidBrush(Color.Gray);

            // EnableSelect's initializer has already run, so it is true here and the three
            // selected brushes exist after construction.
            if (EnableSelect)
            {
                SelectedBackgroundBrush = new SolidBrush(_selectedBackgroundColor);
                SelectedTextForegroundBrush = new SolidBrush(_selectedTextFgColor);
                SelectedDescForegroundBrush = new SolidBrush(_selectedDescFgColor);
            }

            ArrowPen = new Pen(Color.LightGray, 3);
            LinePen = new Pen(Color.DarkGray);

            TextFontSize = 10.0f;
            // Fonts go straight into the fields rather than through the setters, so nothing is
            // measured until Text or Description is set.
            _textFont = new Font(FontFamily.GenericSansSerif, TextFontSize, FontStyle.Regular);

            DescFontSize = 7.0f;
            _descFont = new Font(FontFamily.GenericSansSerif, DescFontSize, FontStyle.Regular);

            // Goes through the setter, which also requests a repaint.
            this.Selected = false;
        }

        private void ResetTextInfo()
        {
            // With no text nothing is measured; an earlier bitmap or line list is kept but not
            // painted, as OnPaint skips a null Text.
            if (_text == null)
            {
                return;
            }

            // These checks throw only after Dispose or a null font, before any state changes.
            if (_textFont == null)
            {
                throw new Exception("Text font is null");
            }

            if (_textBrush == null)
            {
                throw new Exception("Text brush is null");
            }

            // Needs LightWeightConfiguration.Activate to have created the measuring bitmap.
            using (Graphics gfx = Graphics.FromImage(LightWeightConfiguration.bmpMeasure))
            {
                TextSize = gfx.MeasureString(_text, _textFont);
                gfx.Dispose();
            }

            if (LightWeightConfiguration.UseTextRendering)
            {
                if (_TextBitmap != null)
                {
                    _TextBitmap.Dispose();
                }

                // The bitmap is sized from the rounded-down measured size, at least 1 px for an
                // empty text, so text is only rendered once and later paints just copy pixels.
                _TextBitmap = new Bitmap(Math.Max(1, (int)TextSize.Width), Math.Max(1, (int)TextSize.Height));

                using (Graphics gfx = Graphics.FromImage(_TextBitmap))
                {
                    gfx.DrawString(_text, _textFont, _textBrush, 0, 0);

                    gfx.Dispose();
                }
            }

            if (EnableTextWrap)
            {
                int TextRight = 0;
                int TextHeight = 0;

                if (_dockControl == null)
                {
                    // The usable width ends 20 px before the cell's right edge, or 20 px before
                    // the docked control's Left: a 480 px cell with no child gives 460.
                    TextRight = this.Width - 20;
                }
                else
                {
                    TextRight = _dockControl.Left - 20;
                }

                // Line count is estimated from the unwrapped width and then capped: a text
                // measuring 1000 px against 460 gives 2 + 1 = 3, capped to TextLineCount 2.
                int LineCount = (int)(this.TextSize.Width / TextRight) + 1;
                LineCount = LineCount > this.TextLineCount ? this.TextLineCount : LineCount;

                // Line height times the capped count, so two 15 px lines give 30; OnPaint uses
                // this for vertical centring.
                TextHeight = (int)this.TextSize.Height * (LineCount > this.TextLineCount ? this.TextLineCount : LineCount);
                this.ShowTextLineCount = LineCount;

                _textDraw.Width = TextRight;
                _textDraw.Height = TextHeight;

                // newLineN is the 1-based number of the line being filled; the break test compares
                // the running total of all characters so far with the end of that line, not a
                // per-line width.
                int newLineN = 1;
                float DrawWidth = 0.0f;

                if (_drawTextList == null)
                {
                    _drawTextList = new List<string>();
                }

                _drawTextList.Clear();

                using (Graphics gfx = Graphics.FromImage(LightWeightConfiguration.bmpMeasure))
                {
                    StringBuilder sb = new StringBuilder();

                    for (int j = 0; j < _text.Length; j++)
                    {
                        // Each character is measured on its own and the widths are summed.
                        string t = _text.Substring(j, 1);
                        SizeF size = gfx.MeasureString(t, _textFont);

                        DrawWidth += size.Width;

                        if (DrawWidth > TextRight * newLineN)
                        {
                            newLineN++;

                            _drawTextList.Add((string)sb.ToString().Clone());
                            // The builder is cleared, and the character that caused the break is
                            // appended below to start the next line.
                            sb.Length = 0;
                        }

                        // Once a line past the cap would start, the loop ends and the remaining
                        // characters are not drawn.
                        if (newLineN > LineCount)
                        {
                            break;
                        }

                        sb.Append(t);
                    }

                    // The partly filled last line is kept.
                    if (sb.Length > 0)
                    {
                        _drawTextList.Add((string)sb.ToString().Clone());
                    }
                }
            }
        }

        private void ResetDescriptionInfo()
        {
            if (_Description == null)
            {
                return;
            }

            if (_descFont == null)
            {
                throw new Exception("Description font is null");
            }

            if (_descBrush == null)
            {
                throw new Exception("Description brush is null");
            }

            using (Graphics gfx = Graphics.FromImage(LightWeightConfiguration.bmpMeasure))
            {
                DescSize = gfx.MeasureString(_Description, _descFont);
                gfx.Dispose();
            }

            if (LightWeightConfiguration.UseTextRendering)
            {
                if (_DescBitmap != null)
                {
                    _DescBitmap.Dispose();
                }

                _DescBitmap = new Bitmap(Math.Max(1, (int)DescSize.Width), Math.Max(1, (int)DescSize.Height));

                using (Graphics gfx = Graphics.FromImage(_DescBitmap))
                {
                    gfx.DrawString(_Description, _descFont, _descBrush, 0, 0);
                    gfx.Dispose();
                }
            }

            if (EnableDiscriptionWrap)
            {
                // The description wraps into the same width as the title.
                int TextRight = 0;
                int TextHeight = 0;

                if (_dockControl == null)
                {
                    TextRight = this.Width - 20;
                }
                else
                {
                    TextRight = _dockControl.Left - 20;
                }

                // Same estimate as for the title, capped at DescriptionLineCount.
                int LineCount = (int)(this.DescSize.Width / TextRight) + 1;
                LineCount = LineCount > this.DescriptionLineCount ? this.DescriptionLineCount : LineCount;

                TextHeight = (int)this.DescSize.Height * LineCount;

                _descDraw.Width = TextRight;
                _descDraw.Height = TextHeight;

                int newLineN = 1;
                float DrawWidth = 0.0f;

                if (_drawDescList == null)
                {
                    _drawDescList = new List<string>();
                }

                _drawDescList.Clear();

                using (Graphics gfx = Graphics.FromImage(LightWeightConfiguration.bmpMeasure))
                {
                    SizeF trailSize = gfx.MeasureString(".", _descFont);
                    StringBuilder sb = new StringBuilder();

                    for (int j = 0; j < _Description.Length; j++)
                    {
                        string t = _Description.Substring(j, 1);
                        SizeF size = gfx.MeasureString(t, _descFont);

                        DrawWidth += size.Width;

                        if (DrawWidth > TextRight * newLineN)
                        {
                            newLineN++;

                            // When the running width passes the room of all allowed lines (460 × 2
                            // = 920 by default), the line being closed loses its last three
                            // characters to "..." to show the text was cut.
                            if (DrawWidth > _descDraw.Width * DescriptionLineCount)
                            {
                                string subStr = (string)sb.ToString().Clone();
                                subStr = subStr.Substring(0, subStr.Length - 3);

                                _drawDescList.Add(subStr + "...");
                            }
                            else
                            {
                                _drawDescList.Add((string)sb.ToString().Clone());
                            }

                            sb.Length = 0;
                        }

                        if (newLineN > LineCount)
                        {
                            break;
                        }

                        sb.Append(t);
                    }

                    if (sb.Length > 0)
                    {
                        // The final partial line gets the same ellipsis test.
                        if (DrawWidth > _descDraw.Width * DescriptionLineCount)
                        {
                            string subStr = (string)sb.ToString().Clone();
                            subStr = subStr.Substring(0, subStr.Length - 3);

                            _drawDescList.Add(subStr + "...");
                        }
                        else
                        {
                            _drawDescList.Add((string)sb.ToString().Clone());
                        }
                    }
                }
            }

            // Applied whether or not wrapping is on, matching the Description setter.
            if (this.Height < 85)
            {
                this.Height = 85;
            }
        }

        public void setControl(LightWeightControl c)
        {
            // The child gets a 10 px margin above and below, the 85 px minimum applies when a
            // description is set, and the child is right-aligned 10 px inside the cell's edge.
            this.Height = c.Height + 20;

            if (this.Description != null && this.Height < 85)
            {
                this.Height = 85;
            }
            c.Top = 10;
            c.Left = this.Width - c.Width - 10;

            // A previously docked control is removed first, so only one child is docked this way
            // at a time.
            if (_dockControl != null)
            {
                this.Remove(_dockControl);
            }

            _dockControl = c;
            this.Add(c);

            // Both texts are split again because the wrap width now ends at the new child's Left.
            ResetTextInfo();
            ResetDescriptionInfo();
        }

        public LightWeightControl getControl()
        {
            return _dockControl;
        }

        public override void OnPaint(PaintEventArgs e)
        {
            if (!this.Visible)
            {
                return;
            }

            // If Selected, do the BackGround Job
            if (EnableSelect && this.Selected)
            {
                // The highlight fills the whole cell before anything else, so text and lines are
                // drawn over it.
                e.Graphics.FillRectangle(SelectedBackgroundBrush, this.GetRenderPaintRectangle());
            }

            // Draw Delimiter - TopLine
            if (DelimiterType == CellDelimiterType.TopLine)
            {
                e.Graphics.DrawLine(LinePen, this.Left, this.Top, this.Left + this.Width, this.Top);
            }

            // Draw Text
            if (this.Text != null)
            {
                if (_TextBitmap != null)
                {
                    // A pre-rendered bitmap takes priority and is drawn at a fixed 15,10 offset in
                    // the normal colour even when selected, as that colour is baked in.
                    e.Graphics.DrawImage(this._TextBitmap, this.Left + 15, this.Top + 10);
                }
                else if (EnableTextWrap)
                {
                    // Wrapping may have been turned on after Text was set: the lines are built now.
                    if (_drawTextList.Count == 0) ResetTextInfo();
                    _textDraw.X = this.Left + 10;

                    // With no description the block is centred vertically: height 85, two 15 px
                    // lines and LineSpace 5 give Top + (85 − 30 − 5) / 2 = Top + 25. With a
                    // description it starts 5 px from the top.
                    if (_Description == null)
                    {
                        _textDraw.Y = (this.Top + (this.Height - _textDraw.Height - (_drawTextList.Count - 1) * LineSpace) / 2);
                    }
                    else
                    {
                        _textDraw.Y = this.Top + 5;
                    }

                    for (int i = 0; i < _drawTextList.Count; i++)
                    {
                        if (EnableSelect && this.Selected)
                        {
                            // Rows step down by the measured height of the unwrapped text plus
                            // LineSpace.
                            e.Graphics.DrawString(_drawTextList[i], _textFont, SelectedTextForegroundBrush, _textDraw.X, _textDraw.Y + this.TextSize.Height * i + LineSpace * i);
                        }
                        else
                        {
                            e.Graphics.DrawString(_drawTextList[i], _textFont, _textBrush, _textDraw.X, _textDraw.Y + this.TextSize.Height * i + LineSpace * i);
                        }
                    }
                }
                else
                {
                    // Without a bitmap or wrapping the whole text is drawn in one call at 15,10,
                    // in the selected colour while pressed.
                    if (EnableSelect && this.Selected)
                    {
                        e.Graphics.DrawString(_text, _textFont, SelectedTextForegroundBrush, this.Left + 15, this.Top + 10);
                    }
                    else
                    {
                        e.Graphics.DrawString(_text, _textFont, _textBrush, this.Left + 15, this.Top + 10);
                    }
                }
            }

            // Draw Description
            if (this.Description != null)
            {
                if (_DescBitmap != null)
                {
                    // A pre-rendered description sits 10 px above the bottom edge and ignores
                    // Alignment and the selected colours.
                    e.Graphics.DrawImage(this._DescBitmap, this.Left + 15, this.Top + this.Height - _DescBitmap.Height - 10);
                }
                else
                {
                    float DescAlignmentOffset = 0.0f;

                    // The offset uses the full unwrapped width: in a 480 px cell a 200 px
                    // description moves 260 px for Right and 140 px for Center, on top of the left
                    // inset.
                    if (Alignment == DescriptionAlignment.Right)
                    {
                        DescAlignmentOffset = this.Width - DescSize.Width - 20;
                    }
                    else if (Alignment == DescriptionAlignment.Center)
                    {
                        DescAlignmentOffset = (this.Width - DescSize.Width) / 2;
                    }
                    else
                    {
                        DescAlignmentOffset = 0.0f;
                    }

                    if (EnableDiscriptionWrap)
                    {
                        if (_drawDescList.Count == 0) ResetDescriptionInfo();
                        _descDraw.X = this.Left + 10;

                        // With no title the description block is centred like the title; otherwise
                        // its last line ends 5 px above the bottom edge.
                        if (_text == null)
                        {
                            _descDraw.Y = (this.Top + (this.Height - _descDraw.Height - (_drawDescList.Count - 1) * LineSpace) / 2);
                        }
                        else
                        {
                            _descDraw.Y = this.Top + this.Height - _descDraw.Height - (_drawDescList.Count - 1) * LineSpace - 5;
                        }

                        for (int i = 0; i < _drawDescList.Count; i++)
                        {
                            if (EnableSelect && this.Selected)
                            {
                                e.Graphics.DrawString(_drawDescList[i], _descFont,
                                    SelectedDescForegroundBrush, _descDraw.X + DescAlignmentOffset, _descDraw.Y + this.DescSize.Height * i + LineSpace * i);
                            }
                            else
                            {
                                e.Graphics.DrawString(_drawDescList[i], _descFont,
                                    _descBrush, _descDraw.X + DescAlignmentOffset, _descDraw.Y + this.DescSize.Height * i + LineSpace * i);
                            }
                        }
                    }
                    else
                    {
                        if (EnableSelect && this.Selected)
                        {
                            e.Graphics.DrawString(this.Description, _descFont, SelectedDescForegroundBrush,
                                this.Left + 15 + DescAlignmentOffset, this.Top + this.Height - DescSize.Height - 5);
                        }
                        else
                        {
                            e.Graphics.DrawString(this.Description, _descFont, _descBrush,
                                this.Left + 15 + DescAlignmentOffset, this.Top + this.Height - DescSize.Height - 5);
                        }
                    }
                }
            }

            if (HasChildOption)
            {
                // Two 3 px strokes from a point 10 px inside the right edge back to 20 px inside,
                // 10 px above and below the middle, form a right-pointing chevron.
                e.Graphics.DrawLine(ArrowPen, this.Left + this.Width - 10, this.Top + this.Height / 2,
                                                this.Left + this.Width - 20, this.Top + this.Height / 2 - 10);

                e.Graphics.DrawLine(ArrowPen, this.Left + this.Width - 10, this.Top + this.Height / 2 - 1,
                                               this.Left + this.Width - 20, this.Top + this.Height / 2 + 10);
            }

            // Draw Delimiter - BottomLine
            if (DelimiterType == CellDelimiterType.BottomLine)
            {
                // Drawn at Height − 1 so the line stays inside the cell's bounds.
                e.Graphics.DrawLine(LinePen, this.Left, this.Top + this.Height - 1, this.Left + this.Width, this.Top + this.Height - 1);
            }

            // Children are painted last, over the cell, and only where they meet the clip
            // rectangle; each gets that intersection as its own clip.
            foreach (LightWeightControl c in this.mChilds)
            {
                Rectangle r = c.GetRenderRectangle();

                if (r.IntersectsWith(e.ClipRectangle))
                {
                    c.OnPaint(new PaintEventArgs(e.Graphics, Rectangle.Intersect(e.ClipRectangle, r)));
                }
            }

        }

        public override void CancelTouchTransaction(bool CancelAllChilds)
        {
            base.CancelTouchTransaction(CancelAllChilds);
            // Cancelling a touch removes the highlight without raising Select.
            if (EnableSelect)
            {
                this.Selected = false;
            }
        }

        protected override void OnMouseDown(Object obj, MouseEventArgs e)
        {
            base.OnMouseDown(obj, e);

            // The base handler runs first, and the cell highlights only if _ChildGotEvent is still
            // false after it.
            if (!this._ChildGotEvent && EnableSelect)
            {
                this.Selected = true;
            }
        }

        protected override void OnMouseUp(Object obj, MouseEventArgs e)
        {
            base.OnMouseUp(obj, e);
            // Release deselects before raising Select, so a handler sees the cell unhighlighted;
            // the second argument is always 0.
            if (!this._ChildGotEvent)
            {
                if (EnableSelect)
                {
                    this.Selected = false;
                }

                if (EnableSelect && this.Select != null)
                {
                    // Select has no default handler: a cell outside a table may have none.
                    this.Select(this, 0);
                }
            }
        }

        /// <summary>
        /// Releases the fonts, brushes, pens and cached bitmaps owned by the cell, then clears them
        /// so a second call does nothing.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (_textBrush != null)
            {
                _textBrush.Dispose();
            }

            if (_textFont != null)
            {
                _textFont.Dispose();
            }

            if (_descBrush != null)
            {
                _descBrush.Dispose();
            }

            if (_descFont != null)
            {
                _descFont.Dispose();
            }

            if (ArrowPen != null)
            {
                ArrowPen.Dispose();
            }

            if (LinePen != null)
            {
                LinePen.Dispose();
            }

            if (SelectedBackgroundBrush != null)
            {
                SelectedBackgroundBrush.Dispose();
            }

            if (SelectedTextForegroundBrush != null)
            {
                SelectedTextForegroundBrush.Dispose();
            }

            if (SelectedDescForegroundBrush != null)
            {
                SelectedDescForegroundBrush.Dispose();
            }

            if (_TextBitmap != null)
            {
                _TextBitmap.Dispose();
            }

            if (_DescBitmap != null)
            {
                _DescBitmap.Dispose();
            }

            _textBrush = null;
            _textFont = null;

            _descBrush = null;
            _descFont = null;

            ArrowPen = null;
            LinePen = null;
            SelectedBackgroundBrush = null;
            SelectedTextForegroundBrush = null;
            SelectedDescForegroundBrush = null;
            _TextBitmap = null;
            _DescBitmap = null;
        }
    }
}
