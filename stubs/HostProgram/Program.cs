// Stand-in for the device's host programs that the parts start (the T store client
// a000z00040.exe, the MySmart downloader, ...). It is copied under the name of the program it
// replaces and only shows that it was started, under which name and with which arguments: on
// its console, and appended to the file named by HOST_PROGRAM_LOG when that is set.
using System;
using System.IO;
using System.Reflection;

namespace HostProgram
{
    static class Program
    {
        static void Main(string[] args)
        {
            string line = Path.GetFileName(Assembly.GetEntryAssembly().Location) + " started with: " + string.Join(" ", args);
            Console.WriteLine(line);
            string log = Environment.GetEnvironmentVariable("HOST_PROGRAM_LOG");
            if (!string.IsNullOrEmpty(log)) File.AppendAllText(log, line + Environment.NewLine);
        }
    }
}
