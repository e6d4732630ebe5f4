// Stand-in for the registry values a handset comes with: the start commands seed Mono's
// registry with it before a part runs.
//   DeviceRegistry.exe set HKLM|HKCU|HKCR <key> <name> <value>   (a string value; int:N for a DWORD)
//   DeviceRegistry.exe delete HKLM|HKCU|HKCR <key>
using System;
using Microsoft.Win32;

namespace DeviceRegistry
{
    static class Program
    {
        static int Main(string[] args)
        {
            RegistryKey root = args.Length < 3 ? null
                : args[1] == "HKLM" ? Registry.LocalMachine
                : args[1] == "HKCU" ? Registry.CurrentUser
                : args[1] == "HKCR" ? Registry.ClassesRoot : null;
            if (root != null && args[0] == "set" && args.Length == 5)
            {
                using (RegistryKey key = root.CreateSubKey(args[2]))
                {
                    if (args[4].StartsWith("int:")) key.SetValue(args[3], int.Parse(args[4].Substring(4)));
                    else key.SetValue(args[3], args[4]);
                }
                return 0;
            }
            if (root != null && args[0] == "delete" && args.Length == 3)
            {
                root.DeleteSubKeyTree(args[2], false);
                return 0;
            }
            Console.Error.WriteLine("usage: DeviceRegistry.exe set HKLM|HKCU|HKCR <key> <name> <value|int:N> | delete HKLM|HKCU|HKCR <key>");
            return 2;
        }
    }
}
