/*
 * Binds the skeleton tracker to native code: the constructor creates the native module and three
 * callback delegates, subscribeImpl registers them and keeps the returned handles, and
 * unsubscribeImpl disconnects with those handles. Native callbacks become the base class's
 * SignalOnNewUser, SignalOnLostUser and SignalOnUpdate.
 */
using System;

namespace nuitrack
{
    class NativeSkeletonTracker : SkeletonTracker
    {
        /// <summary>
        /// Delegates live in fields for the object's lifetime so the garbage collector cannot
        /// reclaim them while native code holds them.
        /// </summary>
        private NativeImporter.SkeletonTrackerUpdateCallback onSkeletonUpdate;
        private NativeImporter.UserCallback onNewUser;
        private NativeImporter.UserCallback onLostUser;

        /// <summary>
        /// Set by subscribeImpl and consumed by unsubscribeImpl, so disconnecting needs an earlier
        /// subscribe.
        /// </summary>
        protected UInt64 onSkeletonUpdateCallbackHandle;
        protected UInt64 onNewUserCallbackHandle;
        protected UInt64 onLostUserCallbackHandle;

        public NativeSkeletonTracker()
        {
            NativeImporter.ExceptionType exOutput = NativeImporter.nuitrack_CreateSkeletonTracker(out ptr);
            NativeImporter.throwException(exOutput);

            this.onNewUser = new NativeImporter.UserCallback(OnNewUserCallback);
            this.onLostUser = new NativeImporter.UserCallback(OnLostUserCallback);
            this.onSkeletonUpdate = new NativeImporter.SkeletonTrackerUpdateCallback(OnSkeletonUpdateCallback);
        }

        ~NativeSkeletonTracker()
        {
            NativeImporter.nuitrack_DestroySkeletonTracker(ptr);
        }

        protected override void subscribeImpl()
        {
            this.onNewUserCallbackHandle = NativeImporter.nuitrack_OnNewUser(ptr, this.onNewUser);
            this.onLostUserCallbackHandle = NativeImporter.nuitrack_OnLostUser(ptr, this.onLostUser);
            this.onSkeletonUpdateCallbackHandle = NativeImporter.nuitrack_OnSkeletonUpdate(ptr, this.onSkeletonUpdate);
        }

        protected override void unsubscribeImpl()
        {
            NativeImporter.nuitrack_OnNewUserDisconnect(this.ptr, this.onNewUserCallbackHandle);
            NativeImporter.nuitrack_OnLostUserDisconnect(this.ptr, this.onLostUserCallbackHandle);
            NativeImporter.nuitrack_OnSkeletonUpdateDisconnect(this.ptr, this.onSkeletonUpdateCallbackHandle);
        }

        private void OnNewUserCallback(IntPtr modulePtr, int userID)
        {
            SignalOnNewUser(userID);
        }

        private void OnLostUserCallback(IntPtr modulePtr, int userID)
        {
            SignalOnLostUser(userID);
        }

        private void OnSkeletonUpdateCallback(IntPtr dataPtr)
        {
            // Each update wraps the pointer in a new NativeSkeletonData, which copies the
            // skeletons and frees the native data when finalized; it also becomes the latest
            // skeletonData.
            skeletonData = new NativeSkeletonData(dataPtr);
            SignalOnUpdate(skeletonData);
        }
    }
}
