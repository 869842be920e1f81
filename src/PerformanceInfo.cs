/*
 * Last, average and maximum spans between performance counter ticks.
 */
namespace nuitrack
{
    public class PerformanceInfo
    {
        public double lastTimespan;
        public double averageTimespan;
        public double maximumTimespan;
    }
}
