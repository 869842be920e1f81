/*
 * Measures the interval between successive Tick calls and reports the last, mean and maximum over
 * a ring buffer of the most recent windowSize intervals.
 */
using System;
using System.Linq;

namespace nuitrack
{
    class PerformanceCounter
    {
        private int currentIndex = 0;
        private int filled = 0;
        private double[] timings = null;
        private DateTime? previousTick = null;

        public PerformanceCounter(int windowSize = 30)
        {
            if (windowSize <= 0)
            {
                throw new ArgumentException("Window size must be positive");
            }
            this.timings = new double[windowSize];
        }

        public PerformanceInfo Tick()
        {
            DateTime now = DateTime.UtcNow;

            PerformanceInfo ret = new PerformanceInfo();
            
            // The first Tick only records the time and returns a PerformanceInfo with no fields
            // set.
            if (this.previousTick != null)
            {
                double timespan = (now - previousTick.Value).TotalMilliseconds;

                this.timings[currentIndex] = timespan;
                this.filled = Math.Min(this.filled + 1, this.timings.Length);
                currentIndex++;
                if (currentIndex == this.timings.Length)
                {
                    currentIndex = 0;
                }

                double max = 0;
                double average = 0;
                // Unfilled slots are still zero, so summing the whole array and dividing by filled
                // gives the mean of recorded intervals: window 3 with ticks at 0, 10 and 30 ms
                // stores [10, 20, 0], filled 2, mean 15, max 20.
                for (int i = 0; i < this.timings.Length; ++i)
                {
                    max = Math.Max(max, this.timings[i]);
                    average += this.timings[i];
                }

                ret.lastTimespan = timespan;
                ret.averageTimespan = average / this.filled;
                ret.maximumTimespan = max;
            }

            this.previousTick = now;

            return ret;
        }
    }
}
