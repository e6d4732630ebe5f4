/*
 * Exposes GDI calls from coredll, DirectDraw surface structures and the SpeedBlitDll entry points,
 * plus managed wrappers that pass locked bitmap memory to the native pixel routines. The wrappers
 * take either BitmapData the caller has already locked or a Bitmap, which they lock for one native
 * call and unlock afterwards. Each native pixel routine takes the destination scan line pointer,
 * width, height, stride and a position; the blits also take the same four values for the source.
 * The surface functions DXInit, DXLock, DXUnlock, DXFlip and DXDispose are only declared here; no
 * wrapper in this class calls them.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace SpeedBlit
{
    /// <summary>
    /// Blits through SpeedBlitDll on bitmaps locked as 32 bpp RGB, the format the library works in
    /// here (libgdiplus cannot lock 16 bpp RGB565).
    /// </summary>
    class Helpers
    {
	#region Constants
	public const uint SRCCOPY = 0x00CC0020; /* dest = source                   */

	#endregion

        #region DLL Import
	/// <summary>
	/// SetLastError lets a caller read the error with Marshal.GetLastWin32Error after a failed
	/// CreateCompatibleDC; no other import here requests it.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "CreateCompatibleDC",SetLastError = true)]
	public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

	[DllImport("coredll.dll", EntryPoint = "SelectObject")]
	public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

	[DllImport("coredll.dll", EntryPoint = "DeleteObject")]
	public static extern IntPtr DeleteObject(IntPtr hObject);

	[DllImport("coredll.dll", EntryPoint = "BitBlt")]
	public static extern bool BitBlt(IntPtr hdcDest, //handle to destination device context 
	                            int nXDest, // x-coord of destination upper-left 
	                            int nYDest, // y-coord of destination upper-left 
	                            int nWidth, // width of destination rectangle 
	                            int nHeight, // height of destination rectangle 
	                            IntPtr hdcSrc, // handle to source device context 
	                            int nXSrc, // x-coordinate of source upper-left 
	                            int nYSrc, // y-coordinate of source upper-left 
	                            uint dwRop); // raster operation code

	/// <summary>
	/// The string length is passed explicitly, and the rectangle and spacing pointers can be
	/// IntPtr.Zero when they are not needed.
	/// </summary>
	[DllImport("coredll.dll", EntryPoint = "ExtTextOut")]
	public static extern bool ExtTextOut(IntPtr hdcDest, int nXStart, int nYStart, uint options, IntPtr rect, string str, int len, IntPtr dx);
	
	#endregion

        #region DDraw DLL Import

        /// <summary>
        /// These structures mirror DirectDraw layouts in sequential field order, so reordering or
        /// resizing a field changes the offsets the native side reads and writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DDCOLORKEY
        {
            public uint dwColorSpaceLowValue;
            public uint dwColorSpaceHighValue;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DDPIXELFORMAT
        {
            public uint dwSize;
            public PixelFormatFlags dwFlags;
            public uint dwFourCC;
            public uint dwRGBBitCount;
            public uint dwRBitMask;    // also dwYBitMask
            public uint dwGBitMask;    // also dwUBitMask
            public uint dwBBitMask;    // also dwVBitMask
            public uint dwRGBAlphaBitMask; // also dwYUVAlphaBitMask

            /// <summary>
            /// In DirectDraw these names share storage in a union, so each read-only alias returns
            /// the field it overlaps: the bit-count aliases read dwRGBBitCount, and the Y, U and V
            /// masks read the R, G and B masks.
            /// </summary>
            public uint dwYUVBitCount
            {
                get
                {
                    return dwRGBBitCount;
                }
            }

            public uint dwAlphaBitDepth
            {
                get
                {
                    return dwRGBBitCount;
                }
            }

            public uint dwYBitMask
            {
                get
                {
                    return dwRBitMask;
                }
            }

            public uint dwUBitMask
            {
                get
                {
                    return dwGBitMask;
                }
            }

            public uint dwVBitMask
            {
                get
                {
                    return dwBBitMask;
                }
            }
        }

        /// <summary>
        /// Values can be combined, e.g. DDPF_RGB | DDPF_ALPHAPIXELS = 0x41. The enum has no
        /// [Flags], so ToString prints such a combination as a number.
        /// </summary>
        public enum PixelFormatFlags : uint
        {
            DDPF_ALPHAPIXELS = 0x00000001,
            DDPF_ALPHA = 0x00000002,
            DDPF_FOURCC = 0x00000004,
            DDPF_PALETTEINDEXED = 0x00000020, 
            DDPF_RGB = 0x00000040,
            DDPF_ALPHAPREMULT = 0x00008000
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DDSCAPS
        {
            public SurfaceCapsFlags dwCaps;
        }

        [Flags]
        public enum SurfaceCapsFlags : uint
        {
            ALPHA = 0x00000001,
            BACKBUFFER = 0x00000002,
            FLIP = 0x00000004,
            FRONTBUFFER = 0x00000008,
            OVERLAY = 0x00000010,
            PALETTE = 0x00000020,
            PRIMARYSURFACE = 0x00000040,
            SYSTEMMEMORY = 0x00000080,
            VIDEOMEMORY = 0x00000100,
            WRITEONLY = 0x00000200,
            READONLY = 0x00000800,
            NOTUSERLOCKABLE = 0x00002000,
            DYNAMIC = 0x00004000
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DDSURFACEDESC
        {
            public uint dwSize;
            public SurfaceDescFlags dwFlags;
            public uint dwHeight;
            public uint dwWidth;
            public Int32 lPitch;
            public Int32 lXPitch;
            public uint dwBackBufferCount;
            public uint dwRefreshRate;
            public IntPtr lpSurface;
            public DDCOLORKEY ddckCKDestOverlay;
            public DDCOLORKEY ddckCKDestBlt;
            public DDCOLORKEY ddckCKSrcOverlay;
            public DDCOLORKEY ddckCKSrcBlt;
            public DDPIXELFORMAT ddpfPixelFormat;
            public DDSCAPS ddsCaps;
            public uint dwSurfaceSize;
        }

        /// <summary>
        /// Bits set in dwFlags mark which DDSURFACEDESC fields are valid; e.g. WIDTH | HEIGHT |
        /// PITCH = 0x0E.
        /// </summary>
        public enum SurfaceDescFlags : uint
        {
            CAPS = 0x00000001,
            HEIGHT = 0x00000002,
            WIDTH = 0x00000004,
            PITCH = 0x00000008,
            XPITCH = 0x00000010,
            BACKBUFFERCOUNT = 0x00000020,
            LPSURFACE = 0x00000800,
            PIXELFORMAT = 0x00001000,
            CKDESTOVERLAY = 0x00002000,
            CKDESTBLT = 0x00004000,
            CKSRCOVERLAY = 0x00008000,
            CKSRCBLT = 0x00010000,
            REFRESHRATE = 0x00040000,
            SURFACESIZE = 0x00080000
        }

        #endregion

        #region SpeedBlit Lib DLL Imp

        /// <summary>
        /// DXInit receives a window handle, and DXLock fills the caller's DDSURFACEDESC, which is
        /// passed by reference.
        /// </summary>
        [DllImport("SpeedBlitDll.dll", EntryPoint = "DXInit")]
        public static extern bool DXInit(IntPtr hwnd);
        [DllImport("SpeedBlitDll.dll", EntryPoint = "DXDispose")]
        public static extern void DXDispose();

        [DllImport("SpeedBlitDll.dll", EntryPoint = "LoadImageOntoSurface")]
        public static extern bool LoadImageOntoSurface(IntPtr hBmp);

	[DllImport("SpeedBlitDll.dll", EntryPoint = "DXFlip")]
        public static extern void DXFlip();

	[DllImport("SpeedBlitDll.dll", EntryPoint = "DXLock")]
        public static extern bool DXLock(ref DDSURFACEDESC desc);
	
	[DllImport("SpeedBlitDll.dll", EntryPoint = "DXUnlock")]
        public static extern void DXUnlock();

	/// <summary>
	/// These routines work on raw scan line pointers with width, height and stride, so the memory
	/// must stay locked for the whole call.
	/// </summary>
	[DllImport("SpeedBlitDll.dll", EntryPoint = "ProcessBitmapDataBlit")]
        public static extern void ProcessBitmapDataBlit(IntPtr data, int width, int height, int stride,
                IntPtr dataSrc, int widthSrc, int heightSrc, int strideSrc, int x, int y);

	[DllImport("SpeedBlitDll.dll", EntryPoint = "ProcessTextOut")]
        public static extern void ProcessTextOut(IntPtr hdc, string str);

	/// <summary>
	/// Transparency is a single native setting changed here and read back by GetTransparentBlit; no
	/// blit call takes it as an argument.
	/// </summary>
	[DllImport("SpeedBlitDll.dll", EntryPoint = "SetTransparentBlit")]
        public static extern void SetTransparentBlit(bool transprent);

	[DllImport("SpeedBlitDll.dll", EntryPoint = "GetTransparentBlit")]
        public static extern bool GetTransparentBlit();

	[DllImport("SpeedBlitDll.dll", EntryPoint = "ProcessBitmapDataRoundBlit")]
        public static extern void ProcessBitmapDataRoundBlit(IntPtr data, int width, int height, int stride,
                IntPtr dataSrc, int widthSrc, int heightSrc, int strideSrc, int x, int y);

	/// <summary>
	/// In both the mask and darken routines, the width and height of the area come before x and y
	/// in the trailing arguments.
	/// </summary>
	[DllImport("SpeedBlitDll.dll", EntryPoint = "ProcessBitmapDataMask")]
        public static extern void ProcessBitmapDataMask(IntPtr scanline0, int width, int height, int stride,
                int op, ushort mask,
                int widthSrc, int heightSrc, int x, int y);

	[DllImport("SpeedBlitDll.dll", EntryPoint = "ProcessBitmapDataDarken")]
        public static extern void ProcessBitmapDataDarken(IntPtr scanline0, int width, int height, int stride,
                int r, int g, int b,
                int widthSrc, int heightSrc, int x, int y);
	#endregion

        #region draw helpers
        /// <summary>
        /// Both dst and src must already be locked. The strides carry any row padding, so the
        /// native side can step from one line to the next.
        /// </summary>
        public static void Blit(BitmapData dst, BitmapData src, int x, int y)
        {
            ProcessBitmapDataBlit(dst.Scan0, dst.Width, dst.Height, dst.Stride,
                src.Scan0, src.Width, src.Height, src.Stride, x, y );
        }

	public static void Blit(BitmapData dst, Bitmap src, int x, int y)
	{
            // The source is locked read-only as 32 bpp for this one call and unlocked right after.
            BitmapData data2 = src.LockBits(new Rectangle(0, 0, 
			src.Width, src.Height),
			ImageLockMode.ReadOnly, 
			PixelFormat.Format32bppRgb);

            Blit(dst, data2, x, y );

            src.UnlockBits(data2);
	}

	public static void Blit(Bitmap dst, Bitmap src, int x, int y)
	{
            // The destination is locked read-write over its full size and passed to the
            // Bitmap-source overload, so both bitmaps are locked at once during the native call.
            BitmapData data2 = dst.LockBits(new Rectangle(0, 0, 
			dst.Width, dst.Height),
			ImageLockMode.ReadWrite,
			PixelFormat.Format32bppRgb);

            Blit(data2, src, x, y);

            dst.UnlockBits(data2);
	}

        /// <summary>
        /// x and y are accepted but not passed on; ProcessTextOut receives only the DC and the
        /// string.
        /// </summary>
        public static void TextOut(IntPtr hdc, string str, int x, int y)
        {
            ProcessTextOut(hdc, str);
        }

        /// <summary>
        /// Takes the same arguments as Blit but calls the native round variant.
        /// </summary>
        public static void RoundBlit(BitmapData dst, BitmapData src, int x, int y)
        {
            ProcessBitmapDataRoundBlit(dst.Scan0, dst.Width, dst.Height, dst.Stride,
                src.Scan0, src.Width, src.Height, src.Stride, x, y);
        }

        /// <summary>
        /// Locks and unlocks the source exactly as the matching Blit overload does.
        /// </summary>
        public static void RoundBlit(BitmapData dst, Bitmap src, int x, int y)
        {
            BitmapData data2 = src.LockBits(new Rectangle(0, 0,
                    src.Width, src.Height),
                    ImageLockMode.ReadOnly,
                    PixelFormat.Format32bppRgb);

            RoundBlit(dst, data2, x, y);

            src.UnlockBits(data2);
        }

        public static void RoundBlit(Bitmap dst, Bitmap src, int x, int y)
        {
            BitmapData data2 = dst.LockBits(new Rectangle(0, 0,
                    dst.Width, dst.Height),
                    ImageLockMode.ReadWrite,
                    PixelFormat.Format32bppRgb);

            RoundBlit(data2, src, x, y);

            dst.UnlockBits(data2);
        }
	
	/// <summary>
	/// Reorders the arguments to match the native signature, which expects width and height before
	/// x and y; op and mask are passed through unchanged.
	/// </summary>
	public static void Mask(BitmapData dst, int op, ushort mask, int x, int y, int width, int height)
	{
            ProcessBitmapDataMask(dst.Scan0, dst.Width, dst.Height, dst.Stride,
                op, mask, width, height, x, y);
	}

	/// <summary>
	/// The wrapper takes x, y, width, height, while the native call expects width, height, x, y.
	/// PopupMenu passes 0, 0 and the full buffer size to darken the whole image.
	/// </summary>
	public static void Darken(BitmapData dst, int r, int g, int b, int x, int y, int width, int height)
	{
            ProcessBitmapDataDarken(dst.Scan0, dst.Width, dst.Height, dst.Stride,
                r, g, b, width, height, x, y);
	}

	public static void Darken(Bitmap dst,
			int r, int g, int b, 
			int x, int y, int width, int height)
	{
            // The whole bitmap is locked, but only the x, y, width, height region is passed as the
            // area to darken.
            BitmapData data2 = dst.LockBits(new Rectangle(0, 0, 
			dst.Width, dst.Height),
			ImageLockMode.ReadWrite,
			PixelFormat.Format32bppRgb);

            ProcessBitmapDataDarken(data2.Scan0, dst.Width, dst.Height, data2.Stride,
                r, g, b, width, height, x, y);
            dst.UnlockBits(data2);
	}
        #endregion
    }
}
