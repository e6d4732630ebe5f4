// Stand-in for the device's state as Windows Mobile's Microsoft.WindowsMobile.Status assembly
// reads it (SystemState). The state is held in memory with the values a handset has (on Wi-Fi,
// not roaming); SetDeviceState, which the real assembly does not have, changes it as the
// device would (a test does this).
using System.Collections.Generic;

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
        static readonly Dictionary<SystemProperty, object> device = new Dictionary<SystemProperty, object>
        {
            { SystemProperty.PhoneRoaming, false },
            { SystemProperty.WiFiStateConnected, true }
        };

        /// <summary>Stand-in only: sets a property of the device's state.</summary>
        public static void SetDeviceState(SystemProperty property, object value)
        {
            lock (device) device[property] = value;
            Notify(property, value);
        }

        static object Get(SystemProperty property)
        {
            lock (device) return device[property];
        }

        /// <summary>Whether the phone is roaming.</summary>
        public static bool PhoneRoaming
        {
            get { return (bool)Get(SystemProperty.PhoneRoaming); }
        }

        /// <summary>Whether Wi-Fi is connected to a network.</summary>
        public static bool WiFiStateConnected
        {
            get { return (bool)Get(SystemProperty.WiFiStateConnected); }
        }
    }
}
