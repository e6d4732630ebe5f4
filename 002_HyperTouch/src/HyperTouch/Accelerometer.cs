/*
 * Declares the native entry points and the data layout used to read the tilt sensor through the
 * gsensor library. A caller opens the sensor with HTCSensorOpen to get a handle, passes that
 * handle to HTCSensorGetDataOutput to fill an HTCGSensorData, and releases it with HTCSensorClose.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;

namespace HyperTouch
{
    public class Accelerometer
    {
        public enum HTCSensor : uint
        {
            GSensor = 1U
        }
        
        [DllImport("gsensor", EntryPoint = "HTCSensorOpen")]
        public static extern IntPtr HTCSensorOpen(HTCSensor sensor);

        [DllImport("gsensor", EntryPoint = "HTCSensorClose")]
        public static extern void HTCSensorClose(IntPtr handle);

        [DllImport("gsensor", EntryPoint = "HTCSensorGetDataOutput")]
        public static extern IntPtr HTCSensorGetDataOutput(IntPtr handle, out HTCGSensorData sensorData);

        /// <summary>
        /// The struct is marshalled with the default sequential layout, so field order and sizes
        /// must match the native output: four shorts followed by three ints.
        /// </summary>
        public struct HTCGSensorData
        {
            public short TiltX;
            public short TiltY;
            public short TiltZ;
            public short Unknown1;
            public int AngleY;
            public int AngleX;
            public int Unknown2;
        }
    }
}
