/*
 * Builds managed skeletons from a native skeleton-data handle: for each user it reads the ID and
 * one joint per JointType value, and the finalizer destroys the native data.
 */
using System;

namespace nuitrack
{
    class NativeSkeletonData : SkeletonData
    {
        private IntPtr ptr;

        public NativeSkeletonData(IntPtr ptr)
        {
            this.ptr = ptr;

            this.numUsers = NativeImporter.nuitrack_GetNumUsers(ptr);
            this.skeletons = new Skeleton[this.numUsers];

            for (int i = 0; i < this.numUsers; ++i)
            {
                int id = NativeImporter.nuitrack_GetSkeletonID(ptr, i);
                // numJoints is the count of JointType names, so native joint j is stored at index
                // j.
                Joint[] joints = new Joint[numJoints];
                for (int j = 0; j < joints.Length; ++j)
                {
                    NativeImporter.nuitrack_GetSkeletonJoint(ptr, i, j, out joints[j]);
                }
                skeletons[i] = new Skeleton(id, joints);
            }
        }

        ~NativeSkeletonData()
        {
            NativeImporter.nuitrack_DestroySkeletonTrackerData(this.ptr);
        }
    }
}
