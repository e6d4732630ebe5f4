using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace API
{
    /// <summary>
    /// The device's window calls (coredll). A Rectangle passed for a RECT holds left, top, right
    /// and bottom in X, Y, Width and Height.
    /// </summary>
    public static class Window
    {
        [DllImport("coredll.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("coredll.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("coredll.dll", EntryPoint = "FindWindowW", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("coredll.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>nCmdShow: 0 hide, 1 show normal, 5 show, 6 minimize.</summary>
        [DllImport("coredll.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("coredll.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref Rectangle lpRect);
    }
}
