// Stand-in for the device's state as Windows Mobile's Microsoft.WindowsMobile.Status assembly
// reads it (SystemState): from the registry, where the device keeps it.
// - WiFiStateConnected: HKLM System\State\Hardware, WiFi (1 on, 0 off): the value the OpenNETCF
//   radio stand-in switches, so one Wi-Fi serves every part; on when absent, as there.
// - PhoneRoaming: HKLM System\State\Phone, Status, bit 0x200 (absent: not roaming).
// - PhoneMissedCalls: HKCU System\State\Phone, "Missed Call Count"; MessagingSmsUnread,
//   MessagingMmsUnread, MessagingTotalEmailUnread: HKLM System\State\Messages\SMS\Unread,
//   ...\MMS\Unread, ...\EmailClient\Unread, Count (absent: 0). See SystemStateChanges.cs.
// SetDeviceState, which the real assembly does not have, raises Changed for a property as the
// device does when it changes (a test does this).
using Microsoft.Win32;

namespace Microsoft.WindowsMobile.Status
{
    /// <summary>The device-wide properties SystemState reads.</summary>
    public enum SystemProperty
    {
        PhoneRoaming,
        WiFiStateConnected,
        PhoneMissedCalls,
        PhoneSignalStrength,
        PhoneIncomingCall,
        PhoneIncomingCallerNumber,
        MessagingSmsUnread,
        MessagingSmsUnreadCount,
        MessagingMmsUnread,
        MessagingTotalEmailUnread,
        MessageUnread,
        CommSmsReceivedInbox
    }

    public sealed partial class SystemState
    {
        /// <summary>Stand-in only: raises Changed for a property of the device's state.</summary>
        public static void SetDeviceState(SystemProperty property, object value)
        {
            Notify(property, value);
        }

        /// <summary>A DWORD of the device's state, or absent when it is not there.</summary>
        static int Read(RegistryKey root, string key, string name, int absent)
        {
            using (RegistryKey k = root.OpenSubKey(key))
            {
                object value = k == null ? null : k.GetValue(name);
                return value == null ? absent : (int)value;
            }
        }

        /// <summary>Whether the phone is roaming.</summary>
        public static bool PhoneRoaming
        {
            get { return (Read(Registry.LocalMachine, @"System\State\Phone", "Status", 0) & 0x200) != 0; }
        }

        /// <summary>Whether Wi-Fi is connected to a network.</summary>
        public static bool WiFiStateConnected
        {
            get { return Read(Registry.LocalMachine, @"System\State\Hardware", "WiFi", 1) != 0; }
        }
    }
}
