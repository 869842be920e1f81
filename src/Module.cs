/*
 * Base for tracking modules: it keeps a native handle, a performance counter and a usage count
 * that drives native subscription. The first addUsage subscribes, and the removeUsage that brings
 * the count back to zero unsubscribes. A flag guards subscribe and unsubscribe, so a subclass's
 * Impl hook runs once per transition.
 */
using System;

namespace nuitrack
{
    public abstract class Module
    {
        protected IntPtr ptr = IntPtr.Zero;
        protected int usageCount = 0;
        protected long lastCall = 0;
        private protected PerformanceCounter perf = new PerformanceCounter();
        protected PerformanceInfo perfInfo = null;
        private bool subscribed = false;

        public PerformanceInfo PerfInfo
        {
            get { return this.perfInfo; }
        }

        protected void addUsage()
        {
            if (this.usageCount == 0)
            {
                subscribe();
            }
            this.usageCount++;
        }

        /// <summary>
        /// Returns false and changes nothing when no usage is held, so extra calls cannot push the
        /// count below zero.
        /// </summary>
        protected bool removeUsage()
        {
            if (this.usageCount == 0)
            {
                return false;
            }
            this.usageCount--;
            if (this.usageCount == 0)
            {
                unsubscribe();
            }
            return true;
        }

        protected void subscribe()
        {
            if (!this.subscribed)
            {
                this.subscribed = true;
                subscribeImpl();
            }
        }

        protected void unsubscribe()
        {
            if (this.subscribed)
            {
                this.subscribed = false;
                unsubscribeImpl();
            }
        }

        protected abstract void subscribeImpl();

        protected abstract void unsubscribeImpl();
    }
}
