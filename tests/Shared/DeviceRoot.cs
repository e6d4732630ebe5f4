using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The device's \Windows folder on this machine: /Windows, with /windows a link to it, since the
/// device's file system ignores case and Mono's folder listings do not (the Makefile's
/// device-root does the same for the start commands).
/// </summary>
static class DeviceRoot
{
    [DllImport("libc")]
    static extern int symlink(string target, string link);

    /// <summary>Makes what is missing of the two and returns what it made.</summary>
    public static List<string> MakeWindows()
    {
        var made = new List<string>();
        if (!Directory.Exists("/Windows")) { Directory.CreateDirectory("/Windows"); made.Add("/Windows"); }
        if (!Directory.Exists("/windows") && symlink("/Windows", "/windows") == 0) made.Insert(0, "/windows");
        return made;
    }

    /// <summary>Removes what MakeWindows made, the link first.</summary>
    public static void Remove(List<string> made)
    {
        foreach (string path in made)
        {
            if (path == "/windows") File.Delete(path);
            else Directory.Delete(path, true);
        }
    }
}
