/*
 * Finds a radio by type in the list from Radios.GetRadios, and then reads or switches its state.
 * If no radio of that type exists, IsOn returns false and SetStatus does nothing.
 */
using OpenNETCF.WindowsMobile;

namespace HyperTouch
{
    /// <summary>
    /// Reads and switches the device's radios (Wi-Fi, Bluetooth, phone).
    /// </summary>
    public static class RadioDeviceHelper
    {
        private static IRadio Find(RadioType type)
        {
            // The list is fetched again on every call, and the first radio of the given type is
            // used.
            foreach (IRadio radio in Radios.GetRadios())
            {
                if (radio.RadioType == type)
                    return radio;
            }
            return null;
        }

        public static bool IsOn(RadioType type)
        {
            IRadio radio = Find(type);
            return radio != null && radio.RadioState == RadioState.On;
        }

        public static void SetStatus(RadioType type, bool on)
        {
            IRadio radio = Find(type);
            if (radio != null)
                radio.RadioState = on ? RadioState.On : RadioState.Off;
        }
    }
}
