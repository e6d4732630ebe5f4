/*
 * Reads the device's OEM identification string through the native SystemParametersInfoW call and
 * maps it to a carrier and a product nickname. GetOemInfo and GetPlatformType each hand a
 * 50-character buffer to that call, and their onError overloads return the caller's fallback when
 * it reports failure. The parameterless overloads pass null as that fallback and throw when it
 * comes back. getDeviceModel uses the throwing GetOemInfo, then scans the DeviceInfos table and
 * returns the first entry whose model string matches exactly, or a new unknown entry that carries
 * the raw string.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace RingMyBell
{
    /// <summary>
    /// Utility to retrieve the device model.
    /// </summary>
    public class DeviceOemModel
    {

        /// <summary>
        /// The StringBuilder is marshalled as a writable Unicode buffer; uiParam carries its
        /// capacity so the native side knows how many characters it may write.
        /// </summary>
        [DllImport("Coredll.dll", EntryPoint = "SystemParametersInfoW", CharSet = CharSet.Unicode)]
                private static extern int SystemParametersInfo4Strings
                (UInt32 uiAction, UInt32 uiParam, StringBuilder pvParam, UInt32 fWinIni);

        public enum SystemParametersInfoActions : UInt32
        {
            SPI_GETPLATFORMTYPE = 0x0101, // returns "PocketPC"
            SPI_GETOEMINFO = 0x0102, // returns i.e. "SCH-M490SS"
        }

        // UnKnow : Checking...
        // SKT : M490(SCH-M490), M490ss(SCH-M490ss)
        //       M495(SCH-M495), M495ss(SCH-M495ss)
        //       M710(SCH-710), M710ss(SCH-M710ss)
        //       M715(SCH-M715), M715ss(SCH-M715ss)
        // KT : Show UP (SPH-M8400)
        // LG : Ozop UP (SPH-M7350)
        public enum Telecom 
        { 
            UnKnow, 
            SKT, 
            KTF, 
            LGT
        }

        public class DeviceInfo
        {
            public string DeviceModel;
            public Telecom Company;
            public DeviceNick Nick;
            public DeviceInfo(string dev, Telecom telecom, DeviceNick nick)
            {
                this.DeviceModel = dev;
                this.Company = telecom;
                this.Nick = nick;
            }
        }

        public enum DeviceNick
        {
            UnknownDevice, OMNIA, OMNIA2, SHOWOMNIA, OZOMNIA
        }

        static string[] DeviceModels = new string[] 
            {"SCH-M490", "SCH-M490SS", "SCH-M495", "SCH-M495SS",
             "SCH-710",  "SCH-M710SS", "SCH-M715", "SCH-M715SS", "SCH-M8400"};

        /// <summary>
        /// Lookup table for getDeviceModel; matching is exact and case-sensitive, so a model string
        /// differing in case or spacing falls through to the unknown result, and if a model were
        /// listed twice the earlier entry would win.
        /// </summary>
        static DeviceInfo[] DeviceInfos = new DeviceInfo[]
        {
            new DeviceInfo("SCH-M490", Telecom.SKT, DeviceNick.OMNIA),
            new DeviceInfo("SCH-M490SS", Telecom.SKT, DeviceNick.OMNIA),
            new DeviceInfo("SCH-M495", Telecom.SKT, DeviceNick.OMNIA),
            new DeviceInfo("SCH-M495SS", Telecom.SKT, DeviceNick.OMNIA),

            new DeviceInfo("SCH-M710", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SCH-M710SS", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SCH-M715", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SCH-M715SS", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SPH-M8400", Telecom.KTF, DeviceNick.SHOWOMNIA),
            new DeviceInfo("SPH-M7350", Telecom.LGT, DeviceNick.OZOMNIA)
        };
        
        /// <summary>
        /// Returns the model of the current device, or onError on failure.
        /// </summary>
        public static string GetOemInfo(string onError)
        {
            // The capacity of 50 is what gets reported to the native call as the buffer size.
            StringBuilder sb = new StringBuilder(50);
            // A zero return is treated as failure; any other return takes whatever text the buffer
            // now holds.
            if (SystemParametersInfo4Strings(
                (uint)SystemParametersInfoActions.SPI_GETOEMINFO, (uint)sb.Capacity, sb, 0) == 0)
            return onError;

            return sb.ToString();
        }

        public static string GetOemInfo()
        {
            // Null works as the failure sentinel because StringBuilder.ToString never returns
            // null, so a null here can only come from the failed native call.
            string ret = DeviceOemModel.GetOemInfo(null);

            if (ret == null) throw

            new System.Exception("Error getting OEM info.");

            return ret;
        }

        public static string GetPlatformType(string onError)
        {
            StringBuilder sb = new StringBuilder(50);
            if (SystemParametersInfo4Strings(
                (uint)SystemParametersInfoActions.SPI_GETPLATFORMTYPE, (uint)sb.Capacity, sb, 0) == 0)
            return onError;

            return sb.ToString();
        }

        public static string GetPlatformType()
        {
            string ret = DeviceOemModel.GetPlatformType(null);

            if (ret == null) throw
            new System.Exception("Error getting platform info.");

            return ret;
        }

        public static DeviceInfo getDeviceModel()
        {
            // A failed OEM read throws here rather than producing an unknown entry.
            string devModel = DeviceOemModel.GetOemInfo();
            for (int i = 0; i < DeviceInfos.Length; i++)
            {
                DeviceInfo di = DeviceInfos[i];
                if (di.DeviceModel == devModel) return di;
            }
            // For example "SCH-M999" yields a fresh DeviceInfo with Company UnKnow and Nick
            // UnknownDevice, created anew on every call.
            return new DeviceInfo(devModel, Telecom.UnKnow, DeviceNick.UnknownDevice);
        }

    }
}
