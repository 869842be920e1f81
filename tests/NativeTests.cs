/*
 * Integration tests against the native library. Each test starts with Init on a fresh TwoUsers
 * recording in RELEASE mode, and ends by releasing and deleting that recording. The tests create
 * trackers, pump Update, and check the recorded skeletons, mask, floor, user events and issue
 * callback, plus the lapse of the latest-data getters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using nuitrack.issues;
using Xunit;

namespace nuitrack.Tests
{
    public class NativeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own recording and its own
        /// Init.
        /// </summary>
        private string recording = Recording.Write(Recording.TwoUsers);

        public NativeTests()
        {
            Nuitrack.Init(this.recording, Nuitrack.NuitrackMode.RELEASE);
        }

        public void Dispose()
        {
            Nuitrack.Release();
            File.Delete(this.recording);
        }

        [Fact]
        public void InitRunUpdateReleaseAndAMissingRecordingThrows()
        {
            Nuitrack.Run();
            Nuitrack.Update();
            // Dispose calls Release once more later, so a repeated Release must not throw.
            Nuitrack.Release();
            Assert.Throws<ModuleNotInitializedException>(() => Nuitrack.Update());

            Exception exception = Assert.Throws<Exception>(
                () => Nuitrack.Init(this.recording + ".missing", Nuitrack.NuitrackMode.RELEASE));
            Assert.Contains("CONFIG_NOT_FOUND", exception.Message);
        }

        [Fact]
        public void SkeletonTrackerHandsOnTheRecordedSkeletons()
        {
            SkeletonTracker tracker = SkeletonTracker.Create();
            SkeletonData received = null;
            tracker.OnSkeletonUpdateEvent += data => received = data;
            Nuitrack.Run();
            Nuitrack.Update();

            // Run and one Update deliver the first recorded frame: both users, user 1's Torso with
            // a quarter turn, and no user 3.
            Assert.Equal(2, received.NumUsers);
            Assert.Equal(new[] { 1, 2 }, received.Skeletons.Select(skeleton => skeleton.ID));
            Joint torso = received.GetSkeletonByID(1).GetJoint(JointType.Torso);
            Assert.Equal(JointType.Torso, torso.Type);
            Assert.Equal(new Vector3(120, -100, 2100), torso.Real);
            Assert.Equal(new Vector3(0.5f, 0.5f, 2100), torso.Proj);
            Assert.Equal(0.75f, torso.Confidence);
            Recording.AssertMatrix(Recording.QuarterTurnAboutY, torso.Orient.Matrix);
            Assert.Equal(new Vector3(-300, 200, 2500), received.GetSkeletonByID(2).GetJoint(JointType.Head).Real);
            Assert.Null(received.GetSkeletonByID(3));
        }

        [Fact]
        public void BothTrackersReportNewAndLostUsers()
        {
            SkeletonTracker skeletonTracker = SkeletonTracker.Create();
            UserTracker userTracker = UserTracker.Create();
            List<string> events = new List<string>();
            skeletonTracker.OnNewUserEvent += (tracker, userID) => events.Add("skeleton new " + userID);
            skeletonTracker.OnLostUserEvent += (tracker, userID) => events.Add("skeleton lost " + userID);
            userTracker.OnNewUserEvent += userID => events.Add("user new " + userID);
            userTracker.OnLostUserEvent += userID => events.Add("user lost " + userID);
            // No Run here; four Updates pass all three frames. User 2 is absent from the third, so
            // both trackers report it lost. Sorting removes any dependence on the order in which
            // the trackers fire.
            for (int i = 0; i < 4; ++i)
            {
                Nuitrack.Update();
            }

            events.Sort();
            Assert.Equal(new[] { "skeleton lost 2", "skeleton new 1", "skeleton new 2", "user lost 2", "user new 1", "user new 2" }, events);
        }

        [Fact]
        public void UserTrackerHandsOnTheUserMaskAndFloor()
        {
            UserTracker tracker = UserTracker.Create();
            UserFrame frame = null;
            tracker.OnUpdateEvent += userFrame => frame = userFrame;
            Nuitrack.Update();

            Assert.Equal(6, frame.Rows);
            Assert.Equal(8, frame.Cols);
            // The indexer takes the row first: (2,3) is user 1, (1,6) is user 2 and (5,0) is 0.
            Assert.Equal((ushort)1, frame[2, 3]);
            Assert.Equal((ushort)2, frame[1, 6]);
            Assert.Equal((ushort)0, frame[5, 0]);
            Assert.Equal(new Vector3(0, -900, 2000), frame.Floor);
            Assert.Equal(new Vector3(0, 1, 0), frame.FloorNormal);
        }

        [Fact]
        public void IssueEventFiresOnUpdate()
        {
            IssuesData received = null;
            Nuitrack.OnIssueUpdate handler = issuesData => received = issuesData;
            // Unsubscribing in finally keeps this handler from outliving the test on the static
            // event.
            Nuitrack.onIssueUpdateEvent += handler;
            try
            {
                Nuitrack.Update();
            }
            finally
            {
                Nuitrack.onIssueUpdateEvent -= handler;
            }
            Assert.NotNull(received);
        }

        [Fact]
        public void LatestDataGettersSubscribeOnceAndLapseAfterFiveSeconds()
        {
            SkeletonTracker skeletonTracker = SkeletonTracker.Create();
            UserTracker userTracker = UserTracker.Create();
            // Both getters return null before any update; the single counted update shows they add
            // no extra firing of the event.
            Assert.Null(skeletonTracker.GetSkeletonData());
            Assert.Null(userTracker.GetUserFrame());
            int updates = 0;
            skeletonTracker.OnSkeletonUpdateEvent += data => updates++;
            Nuitrack.Update();

            Assert.Equal(1, updates);
            Assert.Equal(2, skeletonTracker.GetSkeletonData().NumUsers);
            Assert.Equal(8, userTracker.GetUserFrame().Cols);

            // After 5 s, the skeleton tracker still has its event subscriber and reaches the third
            // frame with 1 user. The user tracker had only the getter's subscription, which has
            // lapsed, so it still holds a frame with user 2.
            Thread.Sleep(5100);
            Nuitrack.Update();
            Nuitrack.Update();
            Assert.Equal(1, skeletonTracker.GetSkeletonData().NumUsers);
            Assert.Equal((ushort)2, userTracker.GetUserFrame()[1, 6]);
        }
    }
}
