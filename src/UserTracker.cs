/*
 * Abstract user tracker built like SkeletonTracker: public events whose accessors count usage
 * around private handler lists, the latest UserFrame, and Signal methods that subclasses call on
 * updates. GetUserFrame stamps lastCall and subscribes, and an update arriving more than 5000 ms
 * later with usageCount 0 unsubscribes. Create picks the native or wireless subclass from
 * Nuitrack.IsNative.
 */
using System;

namespace nuitrack
{
    public abstract class UserTracker : Module
    {
        public delegate void OnUpdate(UserFrame frame);
        public delegate void OnNewUser(int userID);
        public delegate void OnLostUser(int userID);

        /// <summary>
        /// Adding also calls addUsage; removal detaches only when removeUsage returns true. The
        /// new-user and lost-user events work the same way.
        /// </summary>
        public event OnUpdate OnUpdateEvent
        {
            add
            {
                this.OnUpdateEventImpl += value;
                addUsage();
            }
            remove
            {
                if (removeUsage())
                {
                    this.OnUpdateEventImpl -= value;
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

        private event OnUpdate OnUpdateEventImpl = null;
        private OnNewUser OnNewUserEventImpl = null;
        private OnLostUser OnLostUserEventImpl = null;

        protected UserFrame frame = null;

        protected UserTracker()
        {
        }

        /// <summary>
        /// Returns null until the first update has stored a frame.
        /// </summary>
        public UserFrame GetUserFrame()
        {
            this.lastCall = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            subscribe();
            return this.frame;
        }

        protected void SignalOnNewUser(int userID)
        {
            if (OnNewUserEventImpl != null)
            {
                OnNewUserEventImpl(userID);
            }
        }

        protected void SignalOnLostUser(int userID)
        {
            if (OnLostUserEventImpl != null)
            {
                OnLostUserEventImpl(userID);
            }
        }

        protected void SignalOnUpdate(UserFrame userFrame)
        {
            long currentTimestamp = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            // A last call at 2000 ms and an update at 7500 ms with usageCount 0 unsubscribes; this
            // update is still delivered.
            if (lastCall != 0 && currentTimestamp - lastCall > 5000 && usageCount == 0)
            {
                unsubscribe();
            }
            if (this.OnUpdateEventImpl != null)
            {
                this.OnUpdateEventImpl(userFrame);
            }
        }

        /// <summary>
        /// Nuitrack.Init must run first so IsNative reflects the chosen mode.
        /// </summary>
        public static UserTracker Create()
        {
            if (Nuitrack.IsNative)
            {
                return new NativeUserTracker();
            }
            else
            {
                return new WirelessUserTracker();
            }
        }
    }
}
