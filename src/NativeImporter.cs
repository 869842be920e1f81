/*
 * Binds the native libnuitrack entry points and turns their status codes into .NET exceptions.
 * Calls that can fail return an ExceptionType, which throwException maps to an exception. Create
 * functions return a module handle through an out pointer. On... functions register a delegate and
 * return a 64-bit handle, which the matching ...Disconnect function takes to remove it. Callback
 * data arrives as an opaque pointer that is read with the Get functions and paired with a Destroy
 * function.
 */
using System;
using System.Runtime.InteropServices;

namespace nuitrack
{
    static class NativeImporter
    {
        private const string dllName = "libnuitrack";

        /// <summary>
        /// The native return value is marshaled straight into this enum, so these numbers must stay
        /// in step with the native codes.
        /// </summary>
        public enum ExceptionType
        {
            SUCCESS = 0,
            EXCEPTION = 1,
            TERMINATE_EXCEPTION = 2,
            MODULE_NOT_INITIALIZED_EXCEPTION = 3,
            CONFIG_NOT_FOUND_EXCEPTION = 4
        }

        /// <summary>
        /// SUCCESS returns quietly, and TERMINATE and MODULE_NOT_INITIALIZED get their own
        /// exception types. Every other code, CONFIG_NOT_FOUND_EXCEPTION included, becomes a plain
        /// Exception such as "Nuitrack error: CONFIG_NOT_FOUND_EXCEPTION"; the tests match on that
        /// code name.
        /// </summary>
        public static void throwException(ExceptionType type)
        {
            if (type == ExceptionType.SUCCESS)
            {
                return;
            }
            if (type == ExceptionType.TERMINATE_EXCEPTION)
            {
                throw new TerminateException();
            }
            if (type == ExceptionType.MODULE_NOT_INITIALIZED_EXCEPTION)
            {
                throw new ModuleNotInitializedException();
            }
            // A code outside the enum also ends up here, and its message shows the bare number.
            throw new Exception("Nuitrack error: " + type);
        }

        /// <summary>
        /// Update callbacks get a pointer to that update's data; skeleton-tracker user callbacks
        /// also get the module handle, while user-tracker ones get only the user ID. A delegate
        /// handed to native code must stay reachable while it is registered, or the GC may collect
        /// it.
        /// </summary>
        public delegate void OnIssueTrackerUpdateCallback(IntPtr data);
        public delegate void SkeletonTrackerUpdateCallback(IntPtr data);
        public delegate void UserCallback(IntPtr modulePtr, int userID);
        public delegate void UserTrackerUpdateCallback(IntPtr data);
        public delegate void UserTrackerUserCallback(int userID);

        [DllImport(dllName)]
        public static extern ExceptionType nuitrack_InitializeFromConfig(string config);
        /// <summary>
        /// Run, Update and Release report a status; at the Nuitrack level, tests expect Update
        /// after Release to fail as module-not-initialized.
        /// </summary>
        [DllImport(dllName)]
        public static extern ExceptionType nuitrack_Run();
        [DllImport(dllName)]
        public static extern ExceptionType nuitrack_Update();
        [DllImport(dllName)]
        public static extern ExceptionType nuitrack_Release();
        [DllImport(dllName)]
        public static extern void nuitrack_OnIssueTrackerUpdate(OnIssueTrackerUpdateCallback callback);

        /// <summary>
        /// Skeleton tracker lifetime and events: Create fills ptr, each On... call returns the
        /// handle that its Disconnect counterpart takes, and Destroy ends the handle.
        /// </summary>
        [DllImport(dllName)]
        public static extern ExceptionType nuitrack_CreateSkeletonTracker(out IntPtr ptr);
        [DllImport(dllName)]
        public static extern void nuitrack_DestroySkeletonTracker(IntPtr ptr);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_OnNewUser(IntPtr ptr, UserCallback callback);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_OnLostUser(IntPtr ptr, UserCallback callback);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_OnSkeletonUpdate(IntPtr ptr, SkeletonTrackerUpdateCallback callback);
        [DllImport(dllName)]
        public static extern void nuitrack_OnNewUserDisconnect(IntPtr ptr, UInt64 handle);
        [DllImport(dllName)]
        public static extern void nuitrack_OnLostUserDisconnect(IntPtr ptr, UInt64 handle);
        [DllImport(dllName)]
        public static extern void nuitrack_OnSkeletonUpdateDisconnect(IntPtr ptr, UInt64 handle);

        /// <summary>
        /// Reads a skeleton update by index next to the user count, giving each user ID and each
        /// joint by its JointType code.
        /// </summary>
        [DllImport(dllName)]
        public static extern int nuitrack_GetNumUsers(IntPtr data);
        [DllImport(dllName)]
        public static extern int nuitrack_GetSkeletonID(IntPtr data, int index);
        [DllImport(dllName)]
        public static extern void nuitrack_GetSkeletonJoint(IntPtr data, int index, int jointType, out Joint joint);
        [DllImport(dllName)]
        public static extern void nuitrack_DestroySkeletonTrackerData(IntPtr data);

        [DllImport(dllName)]
        public static extern ExceptionType nuitrack_CreateUserTracker(out IntPtr ptr);
        [DllImport(dllName)]
        public static extern void nuitrack_DestroyUserTracker(IntPtr ptr);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_OnUserTrackerUpdate(IntPtr ptr, UserTrackerUpdateCallback callback);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_UserTrackerOnNewUser(IntPtr ptr, UserTrackerUserCallback callback);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_UserTrackerOnLostUser(IntPtr ptr, UserTrackerUserCallback callback);
        [DllImport(dllName)]
        public static extern void nuitrack_OnUserTrackerUpdateDisconnect(IntPtr ptr, UInt64 handle);
        [DllImport(dllName)]
        public static extern void nuitrack_UserTrackerOnNewUserDisconnect(IntPtr ptr, UInt64 handle);
        [DllImport(dllName)]
        public static extern void nuitrack_UserTrackerOnLostUserDisconnect(IntPtr ptr, UInt64 handle);

        /// <summary>
        /// Reads a user frame: dimensions, ID, timestamp, a pointer to the mask data, the floor
        /// point and normal, and the listed users.
        /// </summary>
        [DllImport(dllName)]
        public static extern int nuitrack_GetUserFrameRows(IntPtr data);
        [DllImport(dllName)]
        public static extern int nuitrack_GetUserFrameCols(IntPtr data);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_GetUserFrameID(IntPtr data);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_GetUserFrameTimestamp(IntPtr data);
        [DllImport(dllName)]
        public static extern IntPtr nuitrack_GetUserFrameData(IntPtr data);
        [DllImport(dllName)]
        public static extern void nuitrack_GetUserFrameFloor(IntPtr data, out Vector3 floor);
        [DllImport(dllName)]
        public static extern void nuitrack_GetUserFrameFloorNormal(IntPtr data, out Vector3 floorNormal);
        [DllImport(dllName)]
        public static extern int nuitrack_GetUserFrameNumUsers(IntPtr data);
        [DllImport(dllName)]
        public static extern void nuitrack_GetUserFrameUser(IntPtr data, int index, out User user);
        [DllImport(dllName)]
        public static extern void nuitrack_DestroyUserTrackerData(IntPtr data);

        /// <summary>
        /// Gesture and user-state data follow the same pattern of a count, indexed getters and
        /// Destroy.
        /// </summary>
        [DllImport(dllName)]
        public static extern int nuitrack_GetNumUserGestures(IntPtr data);
        [DllImport(dllName)]
        public static extern void nuitrack_GetUserGesture(IntPtr data, int index, out Gesture gesture);
        [DllImport(dllName)]
        public static extern void nuitrack_DestroyGestureData(IntPtr data);

        [DllImport(dllName)]
        public static extern int nuitrack_GetNumUsersStateChanges(IntPtr data);
        [DllImport(dllName)]
        public static extern void nuitrack_GetUserStateChange(IntPtr data, int index, out UserState userState);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_GetUsersStateChangesTimestamp(IntPtr data);
        [DllImport(dllName)]
        public static extern void nuitrack_DestroyUsersStateChanges(IntPtr data);

        [DllImport(dllName)]
        public static extern int nuitrack_GetNumUsersGestures(IntPtr data);
        [DllImport(dllName)]
        public static extern void nuitrack_GetUserStateData(IntPtr data, int index, out UserState userState);
        [DllImport(dllName)]
        public static extern int nuitrack_GetNumUserGestureState(IntPtr data, int index);
        [DllImport(dllName)]
        public static extern void nuitrack_GetUserGestureState(IntPtr data, int index, int gestureIndex, out GestureState gestureState);
        [DllImport(dllName)]
        public static extern UInt64 nuitrack_GetUsersGesturesStateTimestamp(IntPtr data);
        [DllImport(dllName)]
        public static extern void nuitrack_DestroyUsersStateData(IntPtr data);
    }
}
