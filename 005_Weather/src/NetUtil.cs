using System;
using Microsoft.WindowsMobile.Status;

namespace Weather
{
    /// <summary>
    /// 단말기의 네트워크 상태
    /// </summary>
    public class NetUtil
    {
        /// <summary>
        /// 해외로밍 중인지
        /// </summary>
        public static bool IsRoaming
        {
            get { return SystemState.PhoneRoaming; }
        }

        /// <summary>
        /// WIFI가 연결되어 있는지
        /// </summary>
        public static bool IsWiFiConnected
        {
            get { return SystemState.WiFiStateConnected; }
        }
    }
}
