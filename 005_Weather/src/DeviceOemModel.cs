/*
 * Identifies the device by reading the OEM info string through the native SystemParametersInfoW
 * call in Coredll.dll and matching it against a fixed table of model codes, each tied to a carrier
 * and a device nickname. The string getters come in pairs. The overload taking onError returns
 * that value when the native call reports failure. The parameterless overload passes null and
 * throws if null comes back. getDeviceModel uses the throwing overload, so a failed native read
 * surfaces as an exception rather than as an unknown device.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace Weather 
{
    public class DeviceOemModel
    {
        public enum Telecom
        {
            UnKnow,
            SKT,
            KTF,
            LGT
        }

        public enum DeviceNick
        {
            UnknownDevice,      //알수 없는
            OMNIA,              //옴니아
            OMNIA2              //옴니아2
        }

        /// <summary>
        /// 단말기의 정보
        /// </summary>
        /// 
        /// 상수리스트
        /// SCH-M490		:	옴니아(SKT)
        /// SCH-M490SS	:	옴니아(SKT)
        /// SCH-M495		:	옴니아(SKT)
        /// SCH-M495SS	:	옴니아(SKT)
        /// 
        /// SCH-M710		:	옴니아2(SKT)
        /// SCH-M710SS	:	옴니아2(SKT)
        /// SCH-M715		:	옴니아2(SKT)
        /// SCH-M715SS	:	옴니아2(SKT)
        /// 
        /// SPH-M8400		:	옴니아2(KTF)
        /// 
        /// SPH-M7350		:	옴니아2(LGT)
        /// 
        public class DeviceInfo
        {
            public String DeviceModel = "";
            public Telecom Company = Telecom.UnKnow;
            public DeviceNick Nick = DeviceNick.UnknownDevice;

            public DeviceInfo(String dev, Telecom telecom, DeviceNick nick)
            {
                DeviceModel = dev;
                Company = telecom;
                Nick = nick;
            }
        }
        /// <summary>
        /// SPI means system
        /// parameters info.
        /// </summary>
        public enum SystemParametersInfoActions : uint
        {
            SPI_GETPLATFORMTYPE = 0x0101,
            SPI_GETOEMINFO = 0x0102
        }

        /// <summary>
        /// Binds SystemParametersInfoW under a separate managed name so that pvParam can be a
        /// StringBuilder. With the Unicode charset, the native side writes a wide string into that
        /// buffer.
        /// </summary>
        [DllImport("Coredll.dll", EntryPoint = "SystemParametersInfoW", CharSet = CharSet.Unicode)]
        private static extern int SystemParametersInfo4Strings(uint uiAction, uint
          uiParam, StringBuilder pvParam, uint fWinIni);

        // Returns OEM info of the device
        public static string GetOemInfo(string onError)
        {
            StringBuilder oemInfo = new StringBuilder(50);

            // The buffer's capacity of 50 goes in as uiParam to tell the native call how much room
            // it has. A return value of zero means the call failed, and then the caller's fallback
            // is returned in place of the buffer contents.
            if (SystemParametersInfo4Strings((uint)SystemParametersInfoActions.SPI_GETOEMINFO,
                (uint)oemInfo.Capacity, oemInfo, 0) == 0)
                return onError;

            return oemInfo.ToString();
        }

        public static string GetOemInfo()
        {
            // Null serves as the failure marker here, so a null result can only mean the native
            // call failed.
            string oemInfo = GetOemInfo(null);

            if (oemInfo == null)
                throw new Exception("Error getting OEM info.");

            return oemInfo;
        }


        public static string GetPlatformType(string onError)
        {
            StringBuilder platformType = new StringBuilder(50);

            // Follows the same pattern as GetOemInfo, but asks for the platform type instead of
            // the OEM info.
            if (SystemParametersInfo4Strings((uint)SystemParametersInfoActions.SPI_GETPLATFORMTYPE,
                (uint)platformType.Capacity, platformType, 0) == 0)
                return onError;

            return platformType.ToString();
        }

        public static string GetPlatformType()
        {
            string platformType = GetPlatformType(null);

            if (platformType == null)
                throw new Exception("Error getting platform info.");

            return platformType;
        }

        /// <summary>
        /// 단말기의 모델정보를 가져와서 DeviceInfo타입으로 리턴해줌
        /// </summary>
        public static DeviceInfo getDeviceModel()
        {
            // Any failure in GetOemInfo throws here, before the table is searched.
            String model = DeviceOemModel.GetOemInfo();

            foreach (DeviceInfo info in DeviceInfos)
            {
                // The match is an exact, case-sensitive string comparison. For example, "SCH-M710"
                // returns the SKT/OMNIA2 entry, but "sch-m710" or "SCH-M710 " falls through to the
                // unknown case. The matched array element itself is returned, and its fields are
                // public, so changing them alters every later lookup.
                if (info.DeviceModel == model)
                    return info;
            }
            // Unmatched models get a new object that keeps the raw OEM string but has the unknown
            // carrier and nickname.
            return new DeviceInfo(model, Telecom.UnKnow, DeviceNick.UnknownDevice);
        }

        //상수리스트
        //SCH-M490		:	옴니아(SKT)
        //SCH-M490SS	:	옴니아(SKT)
        //SCH-M495		:	옴니아(SKT)
        //SCH-M495SS	:	옴니아(SKT)
        //
        //SCH-M710		:	옴니아2(SKT)
        //SCH-M710SS	:	옴니아2(SKT)
        //SCH-M715		:	옴니아2(SKT)
        //SCH-M715SS	:	옴니아2(SKT)
        //
        //SPH-M8400		:	옴니아2(KTF)
        //
        //SPH-M7350		:	옴니아2(LGT)
        private static DeviceInfo[] DeviceInfos = {
             //옴니아
             new DeviceInfo( "SCH-M490", Telecom.SKT, DeviceNick.OMNIA),
             new DeviceInfo( "SCH-M490SS",Telecom.SKT, DeviceNick.OMNIA),
             new DeviceInfo( "SCH-M495",Telecom.SKT, DeviceNick.OMNIA),
             new DeviceInfo( "SCH-M495SS",Telecom.SKT, DeviceNick.OMNIA),
            //옴니아2
             new DeviceInfo( "SCH-M710",Telecom.SKT,DeviceNick.OMNIA2),
             new DeviceInfo( "SCH-M710SS",Telecom.SKT,DeviceNick.OMNIA2),
             new DeviceInfo( "SCH-M715",Telecom.SKT,DeviceNick.OMNIA2),
             new DeviceInfo( "SCH-M715SS",Telecom.SKT,DeviceNick.OMNIA2),

             new DeviceInfo("SPH-M8400",Telecom.KTF,DeviceNick.OMNIA2),

             new DeviceInfo("SPH-M7350",Telecom.LGT,DeviceNick.OMNIA2)
         };
    }
}
