/*
 * Copies each user's Gesture struct out of a native gesture-data handle at construction and
 * destroys that native data in the finalizer, so the handle must stay valid until this object is
 * collected.
 */
using System;

namespace nuitrack
{
    public class GestureData
    {
        IntPtr ptr;
        private Gesture[] userGestures;

        public GestureData(IntPtr ptr)
        {
            this.ptr = ptr;

            int numUsers = NativeImporter.nuitrack_GetNumUserGestures(ptr);
            this.userGestures = new Gesture[numUsers];
            for (int i = 0; i < numUsers; ++i)
            {
                NativeImporter.nuitrack_GetUserGesture(ptr, i, out this.userGestures[i]);
            }
        }

        ~GestureData()
        {
            NativeImporter.nuitrack_DestroyGestureData(ptr);
        }
    }
}
