/*
 * Declares structs marshalled from native calls in sequential layout: OutputMode exposes XRes,
 * YRes and a read-only HFOV, and Orientation holds its matrix as an inline array of exactly 9
 * floats, the row-major layout Quaternion.fillOrient fills.
 */
using System;
using System.Runtime.InteropServices;

namespace nuitrack
{
    [StructLayout(LayoutKind.Sequential)]
    public struct OutputMode
    {
        private Int32 fps;
        private Int32 xres;
        private Int32 yres;
        private float hfov;

        public Int32 XRes
        {
            get { return this.xres; }
            set { this.xres = value; }
        }

        public Int32 YRes
        {
            get { return this.yres; }
            set { this.yres = value; }
        }

        public float HFOV
        {
            get { return this.hfov; }
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Orientation
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        private float[] matrix;

        public float[] Matrix
        {
            get { return matrix; }
            set { matrix = value; }
        }
    }
}
