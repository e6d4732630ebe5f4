// Stand-in for the device's Microsoft.WindowsCE.Forms assembly. The soft input panel has no
// keyboard here and only keeps whether it is shown. Window messages reach the message windows of
// this process (a MessageWindow gets its own Hwnd); a message to any other window goes nowhere,
// as one sent to a window that is gone.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        public bool Enabled { get; set; }
    }

    public struct Message
    {
        public IntPtr HWnd;
        public int Msg;
        public IntPtr WParam;
        public IntPtr LParam;
        public IntPtr Result;
    }

    public class MessageWindow : IDisposable
    {
        static readonly Dictionary<IntPtr, MessageWindow> windows = new Dictionary<IntPtr, MessageWindow>();
        static int lastHwnd = 0x10000;

        public IntPtr Hwnd { get; private set; }

        public MessageWindow()
        {
            lock (windows)
            {
                Hwnd = (IntPtr)(++lastHwnd);
                windows[Hwnd] = this;
            }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public static void SendMessage(ref Message m)
        {
            MessageWindow target;
            lock (windows)
            {
                if (!windows.TryGetValue(m.HWnd, out target)) return;
            }
            target.WndProc(ref m);
        }

        public void Dispose()
        {
            lock (windows) windows.Remove(Hwnd);
        }
    }
}
