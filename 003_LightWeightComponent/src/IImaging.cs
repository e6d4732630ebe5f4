using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ImageHelper
{
    /// <summary>
    /// The device's imaging API (imaging.h) as COM interop. The interfaces list their methods in
    /// the device's vtable order, up to the last one called; a failing HRESULT throws.
    /// </summary>
    public static class IImaging
    {
        public enum BufferDisposalFlag : int
        {
            BufferDisposalFlagNone,
            BufferDisposalFlagGlobalFree,
            BufferDisposalFlagCoTaskMemFree,
            BufferDisposalFlagUnmapView
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ImageInfo
        {
            public Guid RawDataFormat;
            public int PixelFormat;
            public uint Width;
            public uint Height;
            public uint TileWidth;
            public uint TileHeight;
            public double Xdpi;
            public double Ydpi;
            public uint Flags;
        }

        [ComImport, Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IImage
        {
            void GetPhysicalDimension(out Size size);
            void GetImageInfo(out ImageInfo info);
            void SetImageFlags(uint flags);
            /// <summary>Draws into dstAsRECT, a RECT (left, top, right, bottom); src is an optional RECT.</summary>
            void Draw(IntPtr hdc, ref Rectangle dstAsRECT, IntPtr src);
        }

        [ComImport, Guid("327ABDA7-072B-11D3-9D7B-0000F81EF32E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IImagingFactory
        {
            void CreateImageFromStream(IntPtr stream, out IImage image);
            void CreateImageFromFile([MarshalAs(UnmanagedType.LPWStr)] string filename, out IImage image);
            void CreateImageFromBuffer(byte[] buffer, uint size, BufferDisposalFlag disposalFlag, out IImage image);
        }

        [ComImport, Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")]
        private class ImagingFactory
        {
        }

        public static IImagingFactory CreateFactory()
        {
            return (IImagingFactory)new ImagingFactory();
        }
    }
}
