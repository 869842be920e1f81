/*
 * Per-user gesture state copied out of a native handle: for each user its UserState and its list
 * of GestureState entries, plus a timestamp. UserGesturesStateData's finalizer destroys the native
 * data, so its handle must stay valid until then.
 */
using System;

namespace nuitrack
{
    public struct UserGesturesState
    {
        private UserState userState;
        private GestureState[] gestureStates;

        public UserGesturesState(UserState userState, GestureState[] gestureStates)
        {
            this.userState = userState;
            this.gestureStates = gestureStates;
        }
    }

    public class UserGesturesStateData
    {
        private IntPtr ptr;
        private UInt64 timestamp;
        private UserGesturesState[] userGesturesStates;

        public UserGesturesStateData(IntPtr ptr)
        {
            this.ptr = ptr;

            // Each user's gesture count is read separately, so each array has its own length,
            // possibly zero.
            int numUsers = NativeImporter.nuitrack_GetNumUsersGestures(ptr);
            this.userGesturesStates = new UserGesturesState[numUsers];
            for (int i = 0; i < numUsers; ++i)
            {
                UserState us;
                NativeImporter.nuitrack_GetUserStateData(ptr, i, out us);
                int numGestureState = NativeImporter.nuitrack_GetNumUserGestureState(ptr, i);
                GestureState[] gestureStates = new GestureState[numGestureState];
                for (int j = 0; j < numGestureState; ++j)
                {
                    NativeImporter.nuitrack_GetUserGestureState(ptr, i, j, out gestureStates[j]);
                }

                this.userGesturesStates[i] = new UserGesturesState(us, gestureStates);
            }
            this.timestamp = NativeImporter.nuitrack_GetUsersGesturesStateTimestamp(ptr);
        }

        ~UserGesturesStateData()
        {
            NativeImporter.nuitrack_DestroyUsersStateData(ptr);
        }
    }
}
