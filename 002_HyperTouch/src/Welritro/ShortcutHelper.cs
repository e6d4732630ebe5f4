/*
 * Wraps two Windows CE coredll shell functions for shortcut files, one to read a shortcut's target
 * and one to create a shortcut.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Welritro
{
    public class ShortcutHelper
    {
        //Retrieves file-path from shortcut
        //Use example: GetExeFilePath(new StringBuilder(@"\FlashFXP.lnk"));
        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        static extern bool SHGetShortcutTarget(StringBuilder szShortcut, [Out] StringBuilder szTarget, int cbMax);

        [DllImport("coredll.dll")]
        public static extern bool SHCreateShortcut(string szShortcut, string szTarget);

        /// <summary>
        /// Returns the target in a 260-character buffer, or null when the native call fails;
        /// frmAddItem skips shortcuts that return null.
        /// </summary>
        public static StringBuilder GetExeFilePath(StringBuilder szShortcutPath)
        {
            const int MAX_PATH = 260;
            StringBuilder szTarget = new StringBuilder(MAX_PATH);
            bool result = SHGetShortcutTarget(szShortcutPath, szTarget, MAX_PATH);
            if (result == true)
                return szTarget;
            else
                return null;
        }
    }
}
