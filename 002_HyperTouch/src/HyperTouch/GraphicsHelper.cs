/*
 * Declares coredll GDI imports and bitmap header structures, and holds a background Bitmap with an
 * optional GDI source device context. Setting BackImage stores the new image and, when a source
 * context is held, releases it to gSrc, disposes gSrc, deletes hBitmap and clears dcSrc. The
 * device context fields dcSrc, gSrc and hBitmap are released together.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace HyperTouch
{
	/// <summary>
	/// GraphicsHelper는 C#으로 구현된 그래픽 기능들과 쉬운
	/// 그래픽 처리를 위해 DLL에서 호출한 펑션의 집합이다.
	/// </summary>
	class GraphicsHelper
	{
		public GraphicsHelper()
		{
		}
		#region External DLL Functions
		/// <summary>
		/// Not Defined.
		/// </summary>
		[DllImport("coredll.dll")]
		private static extern IntPtr CreateDIBSection(
			IntPtr hdc,
			[In]ref BITMAPINFO pbmi,
			uint	pila,
			out	IntPtr	ppvBits,
			IntPtr hSection,
			uint dwOffset
			);

		/// <summary>
		/// CE Device Context를 생성한다.
		/// </summary>
		[DllImport ("coredll.dll", SetLastError=true)]
		public static extern IntPtr CreateCompatibleDC(IntPtr hDC);
			
		/// <summary>
		/// 사용될 Bitmap, Object를 Select한다.
		/// </summary>
		[DllImport ("coredll.dll")]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		/// <summary>
		/// Object를 제거한다.
		/// </summary>
		[DllImport ("coredll.dll")]
		public static extern IntPtr DeleteObject(IntPtr hObject);

		/// <summary>
		/// Bit block 단위로 Copy한다.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern bool BitBlt(
			IntPtr hdcDest,
			int nXDest,
			int nYDest,
			int nWidth,
			int nHeight,
			IntPtr hdcSrc,
			int nXSrc,
			int nYSrc,
			UInt32 dwRop
			);

		/// <summary>
		/// Text를 출력한다.
		/// </summary>
		[DllImport("coredll.dll")]
		public static extern bool ExtTextOut(
			IntPtr hdcDest,
			int nXStart,
			int nYStart,
			uint options,
			IntPtr rect,
			string str,
			int	 len,
			IntPtr dx
			);
		#endregion


		private Bitmap backImage;
		public Bitmap BackImage
		{
			get
			{
				return backImage;
			}
			set
			{
				backImage = value;
				// Release device context.
				if (dcSrc != IntPtr.Zero)
				{
					gSrc.ReleaseHdc(dcSrc);
					gSrc.Dispose();
					GraphicsHelper.DeleteObject(hBitmap);
					dcSrc = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// The raster operation that makes BitBlt copy the source straight to the destination.
		/// </summary>
		public const uint SRCCOPY = 0x00CC0020;
		private IntPtr dcSrc = IntPtr.Zero;
		private Graphics gSrc;
		private IntPtr hBitmap = IntPtr.Zero;

		public struct BITMAPINFOHEADER
		{
			public uint biSize;
			public int biWidth;
			public int biHeight;
			public ushort biPlanes;
			public ushort biBitCount;
			public uint biCompression;
			public uint biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public uint biClrUsed;
			public uint biClrImportant;
			public void Init()
			{
				// The marshaled size of these eleven fields is 40 bytes: nine 4-byte and two
				// 2-byte fields.
				biSize = (uint)( Marshal.SizeOf(this) );
			}
		}
		/// <summary>
		/// A flat class with the header fields followed by one 4-byte color entry, marshaled as 44
		/// bytes for the by-ref BITMAPINFO parameter of CreateDIBSection.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
			public  class BITMAPINFO
		{
			public int biSize;
			public int biWidth;
			public int biHeight;
			public short biPlanes;
			public short biBitCount;
			public int biCompression;
			public int biSizeImage;
			public int biXPelsPerMeter;
			public int biYPelsPerMeter;
			public int biClrUsed;
			public int biClrImportant;
			public int colors; // Blue, Green, Red, Reserved
		}
	}
}
