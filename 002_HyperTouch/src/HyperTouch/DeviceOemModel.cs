/*
 * Identifies the handset by asking the Windows CE SystemParametersInfoW API for its OEM string,
 * then looking that string up in a fixed table of known models, each tagged with a carrier and a
 * nickname. GetOemInfo and GetPlatformType follow the same pattern. Each passes a 50-character
 * StringBuilder as the output buffer and turns a zero return into the caller's fallback value.
 * Their parameterless overloads pass null as that fallback and throw when they get it back.
 * getDeviceModel builds on the throwing GetOemInfo, so a failed query surfaces as an exception
 * rather than as an unknown device.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace HyperTouch
{
    public class DeviceOemModel
    {
        /// <summary>
        /// Plain holder for one table row. Its fields are public and mutable, and getDeviceModel
        /// returns table rows themselves, so a caller that changes a returned row changes the
        /// shared entry.
        /// </summary>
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

        public enum Telecom
        {
            UnKnow,
            SKT,
            KTF,
            LGT
        }

        public enum DeviceNick
        {
            UnknownDevice,
            OMNIA,
            OMNIA2
        }

        /// <summary>
        /// Matching is an exact, case-sensitive string comparison, so suffixed variants such as
        /// SCH-M490SS need their own rows.
        /// </summary>
        static DeviceInfo[] DeviceInfos = 
        {
            new DeviceInfo("SCH-M490", Telecom.SKT, DeviceNick.OMNIA),
            new DeviceInfo("SCH-M490SS", Telecom.SKT, DeviceNick.OMNIA),
            new DeviceInfo("SCH-M495", Telecom.SKT, DeviceNick.OMNIA),
            new DeviceInfo("SCH-M495SS", Telecom.SKT, DeviceNick.OMNIA),

            new DeviceInfo("SCH-M710", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SCH-M710SS", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SCH-M715", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SCH-M715SS", Telecom.SKT, DeviceNick.OMNIA2),
            new DeviceInfo("SPH-M8400", Telecom.KTF, DeviceNick.OMNIA2),
            new DeviceInfo("SPH-M7350", Telecom.LGT, DeviceNick.OMNIA2)
        };

        public enum SystemParametersInfoActions : uint
        {
            SPI_GETPLATFORMTYPE = 257,
            SPI_GETOEMINFO = 258,
        }

        [DllImport("Coredll.dll", EntryPoint = "SystemParametersInfoW", CharSet = CharSet.Unicode)]
        static extern int SystemParametersInfo4Strings(
            uint uiAction,
            uint uiParam,
            StringBuilder pvParam,
            uint fWinIni);


        public static string GetOemInfo(string onError)
        {
            StringBuilder sb = new StringBuilder(50);

            // The buffer's capacity is passed as the size argument, and a zero result means the
            // call failed.
            if (0 == SystemParametersInfo4Strings(
                (uint)SystemParametersInfoActions.SPI_GETOEMINFO,
                (uint)sb.Capacity,
                sb,
                0))
            {
                return onError;
            }

            return sb.ToString();
        }
        public static string GetOemInfo()
        {
            string str = GetOemInfo(null);
            if (str == null)
                throw new Exception("Error getting OEM info.");
            return str;
        }

        public static string GetPlatformType(string onError)
        {
            StringBuilder sb = new StringBuilder(50);

            if (0 == SystemParametersInfo4Strings(
                (uint)SystemParametersInfoActions.SPI_GETPLATFORMTYPE,
                (uint)sb.Capacity,
                sb,
                0))
            {
                return onError;
            }

            return sb.ToString();
        }

        public static string GetPlatformType()
        {
            string str = GetPlatformType(null);
            if (str == null)
                throw new Exception("Error getting platform info.");
            return str;
        }

        public static DeviceInfo getDeviceModel()
        {
            string model = GetOemInfo();

            // A linear scan returns the first row whose model equals the OEM string; for example,
            // "SPH-M8400" yields KTF and OMNIA2.
            for (int i = 0; i < DeviceInfos.Length; i++)
            {
                DeviceInfo di = DeviceInfos[i];
                if (di.DeviceModel == model)
                    return di;
            }

            // Unlisted models keep the raw OEM string but get the UnKnow carrier and the
            // UnknownDevice nickname, and each such call builds a new object.
            return new DeviceInfo(model, Telecom.UnKnow, DeviceNick.UnknownDevice);   
        }
    }
}
