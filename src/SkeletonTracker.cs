/*
 * Defines the public skeleton model and the abstract skeleton tracker. Skeleton keeps joints
 * indexed by JointType, and SkeletonData holds one Skeleton per user. SkeletonTracker hides three
 * private handler lists behind public events whose accessors also count usage, stores the latest
 * skeletonData, and offers Signal methods that subclasses call on native or wireless updates.
 * Create picks the subclass from Nuitrack.IsNative, so Nuitrack.Init has to run first.
 */
using System;
using System.Runtime.InteropServices;

namespace nuitrack
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Gesture
    {
        private Int32 userID;
        private GestureType type;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct GestureState
    {
        private GestureType type;
        private int progress;
    }

    public class Skeleton
    {
        private Int32 id;
        private Joint[] joints;

        public int ID
        {
            get { return id; }
        }

        public Skeleton(int id, Joint[] joints)
        {
            this.id = id;
            this.joints = joints;
        }

        /// <summary>
        /// The joints array needs a slot for every JointType value cast to int; a shorter array
        /// throws.
        /// </summary>
        public Joint GetJoint(JointType jointType)
        {
            return joints[(int)jointType];
        }
    }

    public class SkeletonData
    {
        protected int numJoints = Enum.GetNames(typeof(JointType)).Length;
        protected int numUsers;
        protected Skeleton[] skeletons;

        public SkeletonData()
        {
        }

        public int NumUsers
        {
            get { return this.numUsers; }
            set { this.numUsers = value; }
        }

        /// <summary>
        /// Linear search; returns null when no skeleton has the ID, and needs Skeletons to be set.
        /// </summary>
        public Skeleton GetSkeletonByID(int id)
        {
            foreach (Skeleton skeleton in this.skeletons)
            {
                if (skeleton.ID == id)
                {
                    return skeleton;
                }
            }
            return null;
        }

        public Skeleton[] Skeletons
        {
            get { return this.skeletons; }
            set { this.skeletons = value; }
        }
    }

    public abstract class SkeletonTracker : Module
    {
        public delegate void OnSkeletonUpdate(SkeletonData skeletonData);
        public delegate void OnNewUser(SkeletonTracker skeletonTracker, int userID);
        public delegate void OnLostUser(SkeletonTracker skeletonTracker, int userID);

        /// <summary>
        /// Adding a handler also calls addUsage; removing calls removeUsage first and detaches the
        /// handler only when it returns true. The new-user and lost-user events follow the same
        /// pattern.
        /// </summary>
        public event OnSkeletonUpdate OnSkeletonUpdateEvent
        {
            add
            {
                this.OnSkeletonUpdateEventImpl += value;
                addUsage();
            }
            remove
            {
                if (removeUsage())
                {
                    this.OnSkeletonUpdateEventImpl -= value;
                }
            }
        }

        public event OnNewUser OnNewUserEvent
        {
            add
            {
                this.OnNewUserEventImpl += value;
                addUsage();
            }
            remove
            {
                if (removeUsage())
                {
                    this.OnNewUserEventImpl -= value;
                }
            }
        }

        public event OnLostUser OnLostUserEvent
        {
            add
            {
                this.OnLostUserEventImpl += value;
                addUsage();
            }
            remove
            {
                if (removeUsage())
                {
                    this.OnLostUserEventImpl -= value;
                }
            }
        }

        private event OnSkeletonUpdate OnSkeletonUpdateEventImpl = null;
        private OnNewUser OnNewUserEventImpl = null;
        private OnLostUser OnLostUserEventImpl = null;

        protected SkeletonData skeletonData = null;

        protected SkeletonTracker()
        {
        }

        /// <summary>
        /// Stamps lastCall in milliseconds and calls subscribe before returning skeletonData, which
        /// is null until the first update.
        /// </summary>
        public SkeletonData GetSkeletonData()
        {
            this.lastCall = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            subscribe();
            return this.skeletonData;
        }

        protected void SignalOnNewUser(int userID)
        {
            if (OnNewUserEventImpl != null)
            {
                OnNewUserEventImpl(this, userID);
            }
        }

        protected void SignalOnLostUser(int userID)
        {
            if (OnLostUserEventImpl != null)
            {
                OnLostUserEventImpl(this, userID);
            }
        }

        /// <summary>
        /// Unsubscribes when lastCall is set, more than 5000 ms have passed since it and usageCount
        /// is 0; a last call at 1000 ms and an update at 6500 ms qualifies. Handlers still get this
        /// update.
        /// </summary>
        protected void SignalOnUpdate(SkeletonData skeletonData)
        {
            long currentTimestamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (lastCall != 0 && currentTimestamp - lastCall > 5000 && usageCount == 0)
            {
                unsubscribe();
            }
            if (this.OnSkeletonUpdateEventImpl != null)
            {
                this.OnSkeletonUpdateEventImpl(skeletonData);
            }
        }

        /// <summary>
        /// The wireless tracker casts Nuitrack.impl, so Init must have chosen the wireless backend.
        /// </summary>
        public static SkeletonTracker Create()
        {
            if (Nuitrack.IsNative)
            {
                return new NativeSkeletonTracker();
            }
            else
            {
                return new WirelessSkeletonTracker();
            }
        }
    }
}
