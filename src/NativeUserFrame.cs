/*
 * Copies a native user frame into managed fields: size, ID, timestamp, floor point and normal,
 * per-user records, and the pixel data as raw bytes. The finalizer destroys the native frame.
 */
using System;
using System.Runtime.InteropServices;

namespace nuitrack
{
    class NativeUserFrame : UserFrame
    {
        protected IntPtr buffer;
        protected IntPtr ptr;

        public NativeUserFrame(IntPtr ptr)
        {
            this.ptr = ptr;

            this.rows = NativeImporter.nuitrack_GetUserFrameRows(ptr);
            this.cols = NativeImporter.nuitrack_GetUserFrameCols(ptr);
            this.id = NativeImporter.nuitrack_GetUserFrameID(ptr);
            this.timestamp = NativeImporter.nuitrack_GetUserFrameTimestamp(ptr);
            this.buffer = NativeImporter.nuitrack_GetUserFrameData(ptr);

            // Two bytes per pixel, so a 160 by 120 frame copies 38400 bytes; UserFrame.GetValue
            // reads this copy.
            this.data = new byte[rows * cols * Marshal.SizeOf(typeof(ushort))];
            Marshal.Copy(buffer, data, 0, data.Length);

            NativeImporter.nuitrack_GetUserFrameFloor(ptr, out this.floor);
            NativeImporter.nuitrack_GetUserFrameFloorNormal(ptr, out this.floorNormal);

            this.numUsers = NativeImporter.nuitrack_GetUserFrameNumUsers(ptr);
            this.users = new User[this.numUsers];

            for (int i = 0; i < this.numUsers; ++i)
            {
                NativeImporter.nuitrack_GetUserFrameUser(ptr, i, out this.users[i]);
            }
        }

        ~NativeUserFrame()
        {
            NativeImporter.nuitrack_DestroyUserTrackerData(ptr);
        }
    }
}
