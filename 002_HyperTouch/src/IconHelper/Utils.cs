/*
 * Wraps the shell's SHGetFileInfo to get icons and display names for paths. Every call passes
 * UseFileAttributes, so the shell answers from the path and the given attribute (directory or
 * none) without opening the file. GetIcon clones the returned native icon into a managed Icon and
 * then destroys the native one, so callers own only the clone. The public overloads only choose
 * between folder and file and between small and large size.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace IconHelper
{
	public static class WinApi
	{
		#region Class Varient
		private const int MAX_PATH = 260;
		private const int MAX_TYPE = 80;
		#endregion

		#region Enum

		[Flags]
		public enum SHGFI
		{
			Icon			= 0x000000100,
			DisplayName		= 0x000000200,
			TypeName		= 0x000000400,
			Attributes		= 0x000000800,
			IconLocation	= 0x000001000,
			ExeType			= 0x000002000,
			SysIconIndex	= 0x000004000,
			LinkOverlay		= 0x000008000,
			Selected		= 0x000010000,
			Attr_Specified	= 0x000020000,
			LargeIcon		= 0x000000000,
			SmallIcon		= 0x000000001,
			OpenIcon		= 0x000000002,
			ShellIconSize	= 0x000000004,
			PIDL			= 0x000000008,
			UseFileAttributes	= 0x000000010,
			AddOverlays		= 0x000000020,
			OverlayIndex	= 0x000000040,
		}

		#endregion

		#region Struct
		
		/// <summary>
		/// The by-value string sizes of 260 and 80 characters fix the size passed as cbfileInfo.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public struct SHFILEINFO
		{
			/// <summary>
			/// C# does not allow a parameterless struct constructor, so the dummy argument exists
			/// only to allow initialization. Its value is ignored.
			/// </summary>
			public SHFILEINFO(bool dummy)
			{
				hIcon = IntPtr.Zero;
				iIcon = 0;
				dwAttributes = 0;
				szDisplayName = "";
				szTypeName = "";
			}
			public IntPtr hIcon;
			public int		iIcon;
			public uint		dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_PATH)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_TYPE)]
			public string szTypeName;
		};
		#endregion

		[DllImport("coredll.dll")]
		public static extern bool DestroyIcon(IntPtr hIcon);

		[DllImport("coredll.dll", CharSet=CharSet.Auto)]
		public static extern int SHGetFileInfo(
			string pszPath,
			int	dwFileAttributes,
			out SHFILEINFO	psfi,
			uint cbfileInfo,
			SHGFI uFlags
			);
	}

	public static class Utils
	{
		private static System.Drawing.Icon GetIcon(string filePath, bool bFolder, bool bSmall)
		{	
			WinApi.SHFILEINFO info = new WinApi.SHFILEINFO(true);
			int cbFileInfo = Marshal.SizeOf(info);
			WinApi.SHGFI flags;
			
			// LargeIcon is 0, so leaving out SmallIcon gives the large size.
			if(bSmall)
				flags = WinApi.SHGFI.Icon | WinApi.SHGFI.SmallIcon | WinApi.SHGFI.UseFileAttributes;
			else
				flags = WinApi.SHGFI.Icon | WinApi.SHGFI.OpenIcon | WinApi.SHGFI.UseFileAttributes;


			int fileAttributes = 0;
			if(bFolder)
				fileAttributes = 0x10;//FILE_ATTRIBUTE_DIRECTORY;

			WinApi.SHGetFileInfo(filePath, fileAttributes, out info, (uint)cbFileInfo, flags);
			
			// The clone is made before the native handle is destroyed, so it stays valid after
			// DestroyIcon.
			System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(info.hIcon);
			System.Drawing.Icon clone = (System.Drawing.Icon)icon.Clone();
			icon.Dispose();
            WinApi.DestroyIcon(info.hIcon);
			return clone;
		}

		private static System.Drawing.Icon GetIcon(string filePath, bool bFolder)
		{
			return GetIcon(filePath, bFolder, false);
		}

		public static System.Drawing.Icon GetFileIcon(string filePath)
		{
			return GetIcon(filePath, false);
		}
		
		public static System.Drawing.Icon GetFolderIcon(string folderPath)
		{
			return GetIcon(folderPath, true);
		}

		public static System.Drawing.Icon GetFileIcon(string filePath, bool bSmall)
		{
			return GetIcon(filePath, false, bSmall);
		}
		
		public static System.Drawing.Icon GetFolderIcon(string folderPath, bool bSmall)
		{
			return GetIcon(folderPath, true, bSmall);
		}

		/// <summary>
		/// Passes attribute 0, so the path is treated as a file even when it names a folder.
		/// </summary>
		public static string GetDisplayName(string filePath)
		{
			WinApi.SHFILEINFO info = new WinApi.SHFILEINFO(true);
			int cbFileInfo = Marshal.SizeOf(info);
			WinApi.SHGFI flags = WinApi.SHGFI.DisplayName | WinApi.SHGFI.UseFileAttributes;

			int fileAttributes = 0;
			WinApi.SHGetFileInfo(filePath, fileAttributes, out info, (uint)cbFileInfo, flags);
			return info.szDisplayName;
		}
	}
}
