/*
 * Drives the device's notification LEDs through coredll's NLed calls and treats the
 * highest-numbered LED as the vibrator. Vibrate asks for the LED count, switches the last LED on
 * through Set, and blocks the calling thread for the given time. It then switches that LED off
 * again. Set fills only the LED number and the on/off value of the settings record.
 */
using System.Runtime.InteropServices;
using System.Threading;

namespace Util
{
    /// <summary>
    /// The device's notification LEDs (coredll NLed calls); the last one is the vibrator.
    /// </summary>
    public class LED
    {
        private const int NLED_COUNT_INFO_ID = 0;
        private const int NLED_SETTINGS_INFO_ID = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct NLED_SETTINGS_INFO
        {
            public int LedNum;
            public int OffOnBlink;
            public int TotalCycleTime;
            public int OnTime;
            public int OffTime;
            public int MetaCycleOn;
            public int MetaCycleOff;
        }

        [DllImport("coredll.dll")]
        private static extern bool NLedGetDeviceInfo(int nInfoId, ref int count);

        [DllImport("coredll.dll")]
        private static extern bool NLedSetDevice(int nDeviceId, ref NLED_SETTINGS_INFO info);

        private static void Set(int led, int offOnBlink)
        {
            NLED_SETTINGS_INFO info = new NLED_SETTINGS_INFO();
            info.LedNum = led;
            info.OffOnBlink = offOnBlink;
            NLedSetDevice(NLED_SETTINGS_INFO_ID, ref info);
        }

        /// <summary>Runs the vibrator for ms milliseconds.</summary>
        public void Vibrate(int ms)
        {
            int count = 0;
            // If the count query fails or reports no LEDs, there is nothing to drive. With a count
            // of 3, the vibrator is LED 2.
            if (!NLedGetDeviceInfo(NLED_COUNT_INFO_ID, ref count) || count == 0) return;
            Set(count - 1, 1);
            Thread.Sleep(ms);
            Set(count - 1, 0);
        }
    }
}
