// The device's state that HyperTouch reads and watches: counts of missed calls and unread
// messages from the registry (SystemState.cs says where), and SystemState instances that raise
// Changed when the property they watch is set, until they are disposed.
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Microsoft.WindowsMobile.Status
{
    public class ChangeEventArgs : EventArgs
    {
        public ChangeEventArgs(object newValue) { NewValue = newValue; }

        public object NewValue { get; private set; }
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public sealed partial class SystemState : IDisposable
    {
        static readonly List<WeakReference> watchers = new List<WeakReference>();
        readonly SystemProperty property;

        /// <summary>Watches one property of the device's state.</summary>
        public SystemState(SystemProperty property)
        {
            this.property = property;
            lock (watchers) watchers.Add(new WeakReference(this));
        }

        public event ChangeEventHandler Changed;

        /// <summary>Stops watching: Changed is raised no more.</summary>
        public void Dispose()
        {
            lock (watchers) watchers.RemoveAll(w => w.Target == this);
        }

        static void Notify(SystemProperty property, object value)
        {
            var changed = new List<SystemState>();
            lock (watchers)
            {
                watchers.RemoveAll(w => !w.IsAlive);
                foreach (WeakReference w in watchers)
                {
                    var state = (SystemState)w.Target;
                    if (state != null && state.property == property) changed.Add(state);
                }
            }
            foreach (SystemState state in changed)
            {
                ChangeEventHandler handler = state.Changed;
                if (handler != null) handler(state, new ChangeEventArgs(value));
            }
        }

        static int Count(string messages)
        {
            return Read(Registry.LocalMachine, @"System\State\Messages\" + messages + @"\Unread", "Count", 0);
        }

        public static int PhoneMissedCalls { get { return Read(Registry.CurrentUser, @"System\State\Phone", "Missed Call Count", 0); } }
        public static int MessagingSmsUnread { get { return Count("SMS"); } }
        public static int MessagingMmsUnread { get { return Count("MMS"); } }
        public static int MessagingTotalEmailUnread { get { return Count("EmailClient"); } }
    }
}
