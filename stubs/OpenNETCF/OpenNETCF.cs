// Stand-in for the parts of the OpenNETCF library that the device code calls: the radios of the
// device and its power-up notification. The radios' state is the device's: it is kept in the
// registry (HKLM System\State\Hardware, values WiFi, Bluetooth and Phone, 1 on and 0 off; a handset
// starts with the phone and Wi-Fi on and Bluetooth off), so it lasts from one start to the next.
// This machine never suspends, so PowerUp is never raised.
using System.Collections.Generic;
using Microsoft.Win32;

namespace OpenNETCF.WindowsMobile
{
    public enum RadioType { WiFi = 1, Phone = 2, Bluetooth = 3 }

    public enum RadioState { Off = 0, On = 1 }

    public interface IRadio
    {
        RadioType RadioType { get; }
        RadioState RadioState { get; set; }
    }

    public class Radios : List<IRadio>
    {
        const string StateKey = @"System\State\Hardware";

        class Radio : IRadio
        {
            readonly RadioState initial;

            public Radio(RadioType type, RadioState initial)
            {
                RadioType = type;
                this.initial = initial;
            }

            public RadioType RadioType { get; private set; }

            public RadioState RadioState
            {
                get
                {
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(StateKey))
                    {
                        object value = key == null ? null : key.GetValue(RadioType.ToString());
                        return value == null ? initial : (RadioState)(int)value;
                    }
                }
                set
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(StateKey))
                        key.SetValue(RadioType.ToString(), (int)value);
                }
            }
        }

        public static Radios GetRadios()
        {
            return new Radios
            {
                new Radio(RadioType.Phone, RadioState.On),
                new Radio(RadioType.WiFi, RadioState.On),
                new Radio(RadioType.Bluetooth, RadioState.Off)
            };
        }
    }
}

namespace OpenNETCF.WindowsCE
{
    public delegate void DeviceNotification();

    public static class PowerManagement
    {
        public static event DeviceNotification PowerUp;
    }
}
