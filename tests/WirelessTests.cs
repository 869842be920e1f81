/*
 * Tests DEBUG mode, where skeletons come from a sensor process on the loopback address that plays
 * a one-frame recording with users 3 and 4. Each test inits first and then starts the sensor;
 * Dispose stops the sensor before Release. waitUntil calls Update every 50 ms for up to 20 s until
 * its condition holds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace nuitrack.Tests
{
    public class WirelessTests : IDisposable
    {
        private const string TwoUsers = @"frame 42
user 3
joint 1 100 -200 2000 0.25 0.75 0.5 0 0.7071068 0 0.7071068
joint 3 110 -500 2050 0.3 0.9 1 0 0 0 1
user 4
joint 2 -300 100 3000 0.6 0.4 0.8 0 0 0 1
";

        private string recording = Recording.Write(TwoUsers);
        private Process sensor;

        public WirelessTests()
        {
            Nuitrack.Init("127.0.0.1", Nuitrack.NuitrackMode.DEBUG);
            this.sensor = Recording.StartSensor(this.recording);
        }

        public void Dispose()
        {
            Recording.StopSensor(this.sensor);
            Nuitrack.Release();
            File.Delete(this.recording);
        }

        private static bool waitUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(20))
            {
                Nuitrack.Update();
                Thread.Sleep(50);
            }
            // Checks once more after the loop, so a condition that turns true on the last Update
            // still passes.
            return condition();
        }

        [Fact]
        public void SkeletonTrackerHandsOnTheSensorsSkeletons()
        {
            SkeletonTracker tracker = SkeletonTracker.Create();
            SkeletonData received = null;
            tracker.OnSkeletonUpdateEvent += data => received = data;

            // Also waits for PerfInfo to show a nonzero maximum, so timing is recorded for sensor
            // data.
            Assert.True(waitUntil(() => received != null && tracker.PerfInfo != null && tracker.PerfInfo.maximumTimespan > 0));
            Assert.Equal(new[] { 3, 4 }, received.Skeletons.Select(skeleton => skeleton.ID));
            Skeleton skeleton = received.GetSkeletonByID(3);
            Joint head = skeleton.GetJoint(JointType.Head);
            Assert.Equal(new Vector3(100, -200, 2000), head.Real);
            // Projection and confidence are compared with small tolerances, while real positions
            // must match exactly.
            Assert.Equal(0.25, head.Proj.X, 0.0002);
            Assert.Equal(0.75, head.Proj.Y, 0.0002);
            Assert.Equal(0.5, head.Confidence, 0.002);
            Recording.AssertMatrix(Recording.QuarterTurnAboutY, head.Orient.Matrix);
            Assert.Equal(new Vector3(110, -500, 2050), skeleton.GetJoint(JointType.Torso).Real);
            Assert.Equal(new Vector3(-300, 100, 3000), received.GetSkeletonByID(4).GetJoint(JointType.Neck).Real);
        }

        [Fact]
        public void SkeletonTrackerReconnectsWhenTheSensorComesBack()
        {
            SkeletonTracker tracker = SkeletonTracker.Create();
            int frames = 0;
            tracker.OnSkeletonUpdateEvent += data => frames++;
            Assert.True(waitUntil(() => frames > 0));

            // An Update runs during the 1.5 s outage before a new sensor starts; resetting frames
            // makes only the new sensor's data count.
            Recording.StopSensor(this.sensor);
            Thread.Sleep(1500);
            Nuitrack.Update();
            frames = 0;
            this.sensor = Recording.StartSensor(this.recording);
            Assert.True(waitUntil(() => frames > 0));
        }

        [Fact]
        public void ReleaseStopsADroppedSkeletonTracker()
        {
            // The tracker is created and dropped in a method that cannot be inlined, so no local
            // here keeps it alive; after Release, repeated collections must reclaim it within 10
            // s.
            WeakReference tracker = createAndDrop();
            Nuitrack.Release();

            Stopwatch watch = Stopwatch.StartNew();
            while (tracker.IsAlive && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                Thread.Sleep(100);
            }
            Assert.False(tracker.IsAlive);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference createAndDrop()
        {
            SkeletonTracker tracker = SkeletonTracker.Create();
            int frames = 0;
            tracker.OnSkeletonUpdateEvent += data => frames++;
            Assert.True(waitUntil(() => frames > 0));
            return new WeakReference(tracker);
        }
    }
}
