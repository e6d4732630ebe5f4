/*
 * Starts the app. On devices whose model reports one particular telecom, it first runs the native
 * license check. It then looks in the registry for a native handle, which decides how the main
 * form is constructed before it runs.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using ArmHelper;
using KTDrm;

namespace HyperTouch
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            if (DeviceOemModel.getDeviceModel().Company == DeviceOemModel.Telecom.SKT)
            {
                // The check's return value is not used, and with verbose false no error dialogs
                // appear, so startup continues whatever the outcome.
                ArmHelperClass.checkLicense(false);
            }

            IntPtr hHandle = FindNativeHandle();

            HyperTouchMain p;
            if (hHandle == IntPtr.Zero)
                p = new HyperTouchMain();
            else
                p = new HyperTouchMain(hHandle);
            
            Application.Run(p);
        }

        static IntPtr FindNativeHandle()
        {
            // Returns zero unless the Today item key exists, its Enabled value is non-zero and a
            // NativeHandle value is present. The stored value is cast to int and then widened to a
            // pointer.
            RegistryKey reg = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Today\\Items\\HyperTouch");
            if (reg == null) return IntPtr.Zero;

            object value = reg.GetValue("Enabled");
            if (value == null || (int)value == 0)
            {
                reg.Close();
                return IntPtr.Zero;
            }
            value = reg.GetValue("NativeHandle");
            reg.Close();
            if (value == null) return IntPtr.Zero;

            return (IntPtr)(int)value;
        }
    }
}
