// Stand-in for the device's Microsoft.WindowsMobile.Telephony assembly: Phone.Talk hands the
// number to the device's dialer, which is not here, so the stand-in only shows the number it was
// given: on its console, and appended to the file named by HOST_PROGRAM_LOG when that is set.
using System;
using System.IO;

namespace Microsoft.WindowsMobile.Telephony
{
    public class Phone
    {
        public void Talk(string phoneNumber)
        {
            string line = "Phone.Talk " + phoneNumber;
            Console.WriteLine(line);
            string log = Environment.GetEnvironmentVariable("HOST_PROGRAM_LOG");
            if (!string.IsNullOrEmpty(log)) File.AppendAllText(log, line + Environment.NewLine);
        }
    }
}
