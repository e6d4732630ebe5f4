/*
 * Loads a picture into a bitmap sized to the control and paints it, either at natural size,
 * stretched, or with one color keyed out as transparent. A seekable stream is read whole into a
 * byte array and decoded through the ImageHelper imaging factory. The result is then rendered onto
 * a new bitmap that was first cleared to MaskingColor. A non-seekable stream goes straight to the
 * Bitmap constructor instead. Either way the control's Width and Height become the image size, and
 * the COM image is released before loading returns, so painting works from the bitmap.
 * UseColorMask makes OnPaint draw through the color key, which is set only on the decoding path.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using ImageHelper;
using Delegates;

namespace LightWeightComponent
{
    public class LightWeightImage : LightWeightControl
    {
        /// <summary>
        /// Bitmap that OnPaint draws; each load through getImageFromStream disposes the previous
        /// one before replacing it.
        /// </summary>
        Bitmap mBitmap = null;
        /// <summary>
        /// Decoded COM image; it is set only inside getImageFromStream, which releases it and sets
        /// it back to null before returning.
        /// </summary>
        ImageHelper.IImaging.IImage mImage = null;
        /// <summary>
        /// Background the decoded image is drawn over and, with UseColorMask, the color keyed out.
        /// Changing it later does not change the key until the next load from a seekable stream.
        /// </summary>
        public Color MaskingColor = Color.FromArgb(0, 0, 16);
        /// <summary>
        /// Holds the color key used by OnPaint; SetColorKey is called on it only when a seekable
        /// stream is decoded.
        /// </summary>
        ImageAttributes _ia = new ImageAttributes();

        /// <summary>
        /// When true and the bitmap size differs from the control size, OnPaint scales the bitmap
        /// into the base render rectangle.
        /// </summary>
        public bool ImageStretch = false;
        public bool UseColorMask = false;

        /// <summary>
        /// Assigning resizes the control to the bitmap, so the value must not be null, since its
        /// Width is read at once.
        /// </summary>
        public Bitmap Image
        {
            set
            {
                mBitmap = value;
                this.Width = mBitmap.Width;
                this.Height = mBitmap.Height;
            }
            get
            {
                return mBitmap;
            }
        }

        /// <summary>
        /// FileMode.Open makes a missing file throw; a FileStream can seek, so the file goes
        /// through the decoding path and is closed afterwards.
        /// </summary>
        public void getImageFromPath(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                getImageFromStream(fs);
            }
        }

        /// <summary>
        /// The name is looked up in the executing assembly's manifest resources; an unknown name
        /// gives a null stream, which getImageFromStream cannot read.
        /// </summary>
        public void getImageFromResource(string resource)
        {
            using (Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                getImageFromStream(s);
            }
        }

        public void getImageFromStream(Stream s)
        {
            // A stream that cannot seek has no usable Length for buffering, so the Bitmap
            // constructor reads it directly and no color key is set.
            if (!s.CanSeek)
            {
                if (mBitmap != null) mBitmap.Dispose();
                mBitmap = new Bitmap(s);
                this.Width = mBitmap.Width;
                this.Height = mBitmap.Height;
                return;
            }

            byte[] buf = null;
            // The buffer is sized from the stream's Length, and the stream is closed as soon as it
            // has been read, before decoding starts.
            buf = new byte[s.Length];
            s.Read(buf, 0, buf.Length);
            s.Close();

            IImaging.IImagingFactory factory = IImaging.CreateFactory();
            factory.CreateImageFromBuffer(
                buf,
                (uint)buf.Length,
                IImaging.BufferDisposalFlag.BufferDisposalFlagNone,
                out mImage
                );

            IImaging.ImageInfo ii;
            mImage.GetImageInfo(out ii);
            // The decoded image's pixel size becomes the control size, so the bitmap created below
            // matches it exactly.
            this.Width = (int)ii.Width;
            this.Height = (int)ii.Height;

            if (mBitmap != null) mBitmap.Dispose();
            mBitmap = new Bitmap(this.Width, this.Height);

            Graphics g = Graphics.FromImage(mBitmap);

            // Every pixel the image leaves undrawn keeps the key color, which the color key then
            // hides when UseColorMask is on.
            g.Clear(MaskingColor);

            _ia.SetColorKey(MaskingColor, MaskingColor);

            // The device context is taken only now: the Graphics refuses Clear while it is held.
            IntPtr hdc = g.GetHdc();
            Rectangle r = new Rectangle(0, 0, this.Width, this.Height);
            // The whole image is drawn into a rectangle at the bitmap origin with the control's
            // size.
            mImage.Draw(hdc, ref r, IntPtr.Zero);

            g.ReleaseHdc(hdc);
            g.Dispose();
            // Both COM objects are released here and mImage is cleared, so later painting relies
            // only on mBitmap.
            Marshal.FinalReleaseComObject(factory);
            Marshal.FinalReleaseComObject(mImage);
            mImage = null;
        }

        public override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
                return;

            if (mImage != null)
            {
                IntPtr hdc = e.Graphics.GetHdc();
                Rectangle r = new Rectangle(this.Left, this.Top, this.Left + this.Width, this.Top + this.Height);
                mImage.Draw(hdc, ref r, IntPtr.Zero);
                e.Graphics.ReleaseHdc(hdc);
            }

            if (mBitmap != null)
            {
                // Natural-size drawing is used when the bitmap already matches the control or
                // stretching is off. For example, a 100x50 bitmap in a 200x100 control with
                // ImageStretch true takes the else branch and is scaled.
                if ((mBitmap.Width == this.Width && mBitmap.Height == this.Height) || ImageStretch == false)
                {
                    if (UseColorMask == true)
                    {
                        // The color-keyed overload needs explicit source coordinates; it copies a
                        // control-sized area from the bitmap's top-left corner.
                        e.Graphics.DrawImage(mBitmap,
                            new Rectangle(this.Left, this.Top, this.Width, this.Height),
                            0, 0, this.Width, this.Height,
                            GraphicsUnit.Pixel,
                            _ia);
                    }
                    else
                    {
                        e.Graphics.DrawImage(mBitmap, this.Left, this.Top);
                    }
                }
                else
                {
                    e.Graphics.DrawImage(mBitmap,
                        base.GetRenderRectangle(),
                        new Rectangle(0, 0, mBitmap.Width, mBitmap.Height),
                        GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>
        /// Releases the base control first, then the bitmap and the image attributes; the Image
        /// setter does not dispose a replaced bitmap.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (this.mBitmap != null)
            {
                this.mBitmap.Dispose();
                this.mBitmap = null;
            }

            if (this._ia != null)
            {
                this._ia.Dispose();
                this._ia = null;
            }
        }

    }
}
