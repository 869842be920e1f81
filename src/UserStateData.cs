/*
 * Copies the batch of user state changes and its timestamp from a native handle at construction,
 * and destroys that native data in the finalizer, so the handle must stay valid until this object
 * is collected.
 */
using System;

namespace nuitrack
{
    public class UserStateData
    {
        private IntPtr ptr;
        private UInt64 timestamp;
        private UserState[] usersStateChanges;

        public UserStateData(IntPtr ptr)
        {
            this.ptr = ptr;

            int numUsers = NativeImporter.nuitrack_GetNumUsersStateChanges(ptr);
            this.usersStateChanges = new UserState[numUsers];
            for (int i = 0; i < numUsers; ++i)
            {
                NativeImporter.nuitrack_GetUserStateChange(ptr, i, out this.usersStateChanges[i]);
            }
            this.timestamp = NativeImporter.nuitrack_GetUsersStateChangesTimestamp(ptr);
        }

        ~UserStateData()
        {
            NativeImporter.nuitrack_DestroyUsersStateChanges(ptr);
        }
    }
}
