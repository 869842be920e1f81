/*
 * Binds the user tracker to native code: the constructor creates the native module and three
 * callback delegates, subscribeImpl registers them and keeps the returned handles, and
 * unsubscribeImpl disconnects with those handles. Native callbacks become the base class's
 * SignalOnUpdate, SignalOnNewUser and SignalOnLostUser.
 */
using System;

namespace nuitrack
{
    class NativeUserTracker : UserTracker
    {
        /// <summary>
        /// Delegates live in fields for the object's lifetime so the garbage collector cannot
        /// reclaim them while native code holds them.
        /// </summary>
        private NativeImporter.UserTrackerUpdateCallback onUserTrackerUpdate;
        private NativeImporter.UserTrackerUserCallback onNewUser;
        private NativeImporter.UserTrackerUserCallback onLostUser;

        /// <summary>
        /// Set by subscribeImpl and consumed by unsubscribeImpl, so disconnecting needs an earlier
        /// subscribe.
        /// </summary>
        protected UInt64 onUpdateCallbackHandle;
        protected UInt64 onNewUserCallbackHandle;
        protected UInt64 onLostUserCallbackHandle;

        public NativeUserTracker()
        {
            NativeImporter.ExceptionType exOutput = NativeImporter.nuitrack_CreateUserTracker(out ptr);
            NativeImporter.throwException(exOutput);

            this.onUserTrackerUpdate = new NativeImporter.UserTrackerUpdateCallback(OnUserTrackerUpdateCallback);
            this.onNewUser = new NativeImporter.UserTrackerUserCallback(OnNewUserCallback);
            this.onLostUser = new NativeImporter.UserTrackerUserCallback(OnLostUserCallback);
        }

        ~NativeUserTracker()
        {
            NativeImporter.nuitrack_DestroyUserTracker(ptr);
        }

        protected override void subscribeImpl()
        {
            this.onUpdateCallbackHandle = NativeImporter.nuitrack_OnUserTrackerUpdate(ptr, onUserTrackerUpdate);
            this.onNewUserCallbackHandle = NativeImporter.nuitrack_UserTrackerOnNewUser(ptr, onNewUser);
            this.onLostUserCallbackHandle = NativeImporter.nuitrack_UserTrackerOnLostUser(ptr, onLostUser);
        }

        protected override void unsubscribeImpl()
        {
            NativeImporter.nuitrack_OnUserTrackerUpdateDisconnect(this.ptr, this.onUpdateCallbackHandle);
            NativeImporter.nuitrack_UserTrackerOnNewUserDisconnect(this.ptr, this.onNewUserCallbackHandle);
            NativeImporter.nuitrack_UserTrackerOnLostUserDisconnect(this.ptr, this.onLostUserCallbackHandle);
        }

        private void OnUserTrackerUpdateCallback(IntPtr dataPtr)
        {
            // Each update wraps the pointer in a new NativeUserFrame, which copies the frame and
            // frees the native data when finalized; it also becomes the latest frame.
            frame = new NativeUserFrame(dataPtr);
            SignalOnUpdate(frame);
        }

        private void OnNewUserCallback(int userID)
        {
            SignalOnNewUser(userID);
        }

        private void OnLostUserCallback(int userID)
        {
            SignalOnLostUser(userID);
        }
    }
}
