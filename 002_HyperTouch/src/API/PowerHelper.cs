/*
 * Reads the battery and AC-line status through coredll's GetSystemPowerStatusEx, and can watch the
 * AC line for changes. GetStatus fills a new struct on each call, and both getBatteryPercent and
 * the nested PowerManager read through it. After EnableNotifications, PowerManager's background
 * thread polls once a second. It queues each AC-line change and raises PowerNotify.
 * GetNextPowerInfo drains that queue under the same lock and falls back to a live reading when the
 * queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace API
{
    /// <summary>
    /// Battery and power state of the device (coredll).
    /// </summary>
    public static class PowerHelper
    {
        /// <summary>
        /// Sequential layout keeps the fields in declared order for the native call, and the
        /// reserved bytes hold the following uint fields at their native offsets, so no field may
        /// be added, removed or reordered.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_POWER_STATUS_EX
        {
            public byte ACLineStatus;
            public byte BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
            public byte Reserved2;
            public byte BackupBatteryFlag;
            public byte BackupBatteryLifePercent;
            public byte Reserved3;
            public uint BackupBatteryLifeTime;
            public uint BackupBatteryFullLifeTime;
        }

        [DllImport("coredll.dll")]
        private static extern bool GetSystemPowerStatusEx(ref SYSTEM_POWER_STATUS_EX status, bool update);

        [DllImport("coredll.dll", CharSet = CharSet.Unicode)]
        private static extern uint GetSystemPowerState(StringBuilder name, uint length, out uint flags);

        private static SYSTEM_POWER_STATUS_EX GetStatus()
        {
            SYSTEM_POWER_STATUS_EX status = new SYSTEM_POWER_STATUS_EX();
            // Passing true asks the system to refresh the values instead of returning cached ones.
            GetSystemPowerStatusEx(ref status, true);
            return status;
        }

        /// <summary>The main battery's charge in percent, as text.</summary>
        public static string getBatteryPercent()
        {
            // The raw byte is formatted as it is, so the value 255, which the system uses for an
            // unknown charge, comes back as "255".
            return GetStatus().BatteryLifePercent.ToString();
        }

        /// <summary>
        /// Watches the power state: after EnableNotifications, a change of the AC line raises
        /// PowerNotify, and GetNextPowerInfo returns what changed.
        /// </summary>
        public class PowerManager
        {
            /// <summary>
            /// Flags lets one state combine several bits, and GetSystemPowerState casts the raw
            /// flags straight to this type, so bits not listed here stay in the value unnamed.
            /// </summary>
            [Flags]
            public enum SystemPowerStates : uint
            {
                On = 0x00010000,
                Off = 0x00020000,
                Critical = 0x00040000,
                Boot = 0x00080000,
                Idle = 0x00100000,
                Suspend = 0x00200000,
                Reset = 0x00800000
            }

            public enum MessageTypes { Transition = 1, Resume = 2, Change = 4, Status = 8 }

            /// <summary>
            /// The enum is byte-backed so that Watch and GetNextPowerInfo can cast the status byte
            /// directly, and a byte with no member here still casts without an error.
            /// </summary>
            public enum ACLineStatus : byte { Offline = 0, OnLine = 1, Unknown = 255 }

            public class PowerInfo
            {
                public MessageTypes Message;
                public ACLineStatus ACLineStatus;
            }

            public event EventHandler PowerNotify;

            /// <summary>
            /// The watcher thread enqueues and callers of GetNextPowerInfo dequeue, so every access
            /// takes a lock on this queue.
            /// </summary>
            private readonly Queue<PowerInfo> _infos = new Queue<PowerInfo>();
            private Thread _watcher;

            public void EnableNotifications()
            {
                // At most one watcher runs per instance, and a second call does nothing.
                if (_watcher != null) return;
                _watcher = new Thread(Watch);
                // A background thread does not keep the process alive when the application exits.
                _watcher.IsBackground = true;
                _watcher.Start();
            }

            private void Watch()
            {
                // The baseline is read before the first sleep, so only changes after enabling are
                // reported and the starting state is not.
                byte last = GetStatus().ACLineStatus;
                while (true)
                {
                    Thread.Sleep(1000);
                    byte now = GetStatus().ACLineStatus;
                    if (now == last) continue;
                    last = now;
                    lock (_infos) _infos.Enqueue(new PowerInfo { Message = MessageTypes.Status, ACLineStatus = (ACLineStatus)now });
                    // Copying the delegate to a local keeps a handler that unsubscribes between
                    // the null check and the call from being missed. Handlers run on this
                    // background thread, not on the UI thread.
                    EventHandler notify = PowerNotify;
                    if (notify != null) notify(this, EventArgs.Empty);
                }
            }

            /// <summary>The oldest change not read yet, or the present status when there is none.</summary>
            public PowerInfo GetNextPowerInfo()
            {
                lock (_infos)
                {
                    // Only the dequeue needs the lock, and the live reading below does not touch
                    // the queue.
                    if (_infos.Count > 0) return _infos.Dequeue();
                }
                return new PowerInfo { Message = MessageTypes.Status, ACLineStatus = (ACLineStatus)GetStatus().ACLineStatus };
            }

            public void GetSystemPowerState(StringBuilder name, out SystemPowerStates state)
            {
                uint flags;
                // name must not be null. Its Capacity is passed as the buffer length in
                // characters.
                PowerHelper.GetSystemPowerState(name, (uint)name.Capacity, out flags);
                state = (SystemPowerStates)flags;
            }
        }
    }
}
