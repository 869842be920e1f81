/*
 * Command-line demo that opens a recording or a sensor, prints skeleton and user-mask updates, and
 * exits. Main parses the mode, the source and an update count, then initializes the library. It
 * creates both trackers, hooks their events, runs, and pumps Update a fixed number of times with
 * 100 ms pauses before releasing. All output comes from the event handlers during Update, and the
 * tests match its exact text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using nuitrack;

namespace example
{
    public class Program
    {
        public static int Main(string[] args)
        {
            Nuitrack.NuitrackMode mode;
            int updates;
            // Exits with 2 on a wrong argument count, on a mode that Enum.TryParse rejects (it
            // matches names case-sensitively, or accepts a number), or on an update count that is
            // not an integer.
            if (args.Length != 3 || !Enum.TryParse(args[0], out mode) || !int.TryParse(args[2], out updates))
            {
                Console.WriteLine("usage: example AUTO|RELEASE|DEBUG <recording or sensor address> <updates>");
                return 2;
            }

            try
            {
                Nuitrack.Init(args[1], mode);
            }
            catch (Exception e)
            {
                // The message goes to stdout before exit code 1; for a missing recording, tests
                // look for CONFIG_NOT_FOUND_EXCEPTION in it.
                Console.WriteLine(e.Message);
                return 1;
            }

            SkeletonTracker skeletonTracker = SkeletonTracker.Create();
            UserTracker userTracker = UserTracker.Create();
            skeletonTracker.OnSkeletonUpdateEvent += printSkeletons;
            skeletonTracker.OnNewUserEvent += (tracker, userID) => Console.WriteLine("skeleton tracker: new user " + userID);
            skeletonTracker.OnLostUserEvent += (tracker, userID) => Console.WriteLine("skeleton tracker: lost user " + userID);
            userTracker.OnUpdateEvent += printUserFrame;
            userTracker.OnNewUserEvent += userID => Console.WriteLine("user tracker: new user " + userID);
            userTracker.OnLostUserEvent += userID => Console.WriteLine("user tracker: lost user " + userID);
            Nuitrack.onIssueUpdateEvent += issuesData => Console.WriteLine("issues updated");

            Nuitrack.Run();
            for (int i = 0; i < updates; ++i)
            {
                // Callbacks fire inside Update, so all printing happens here; an update count of
                // zero or less skips the loop.
                Nuitrack.Update();
                Thread.Sleep(100);
            }
            Nuitrack.Release();
            // Keeps both trackers reachable until after Release. Once their events are hooked,
            // nothing else in Main uses them, so the GC could otherwise collect them mid-loop.
            GC.KeepAlive(skeletonTracker);
            GC.KeepAlive(userTracker);
            return 0;
        }

        private static void printSkeletons(SkeletonData skeletonData)
        {
            Console.WriteLine("skeletons: " + skeletonData.NumUsers);
            // Prints every skeleton but only joints with positive confidence, with projected
            // values to three decimals and confidence to two.
            foreach (Skeleton skeleton in skeletonData.Skeletons)
            {
                Console.WriteLine("  user " + skeleton.ID);
                foreach (JointType type in Enum.GetValues(typeof(JointType)))
                {
                    Joint joint = skeleton.GetJoint(type);
                    if (joint.Confidence > 0)
                    {
                        Console.WriteLine("    {0}: real ({1}, {2}, {3}) proj ({4:0.###}, {5:0.###}) confidence {6:0.##}", type,
                            joint.Real.X, joint.Real.Y, joint.Real.Z, joint.Proj.X, joint.Proj.Y, joint.Confidence);
                    }
                }
            }
        }

        private static void printUserFrame(UserFrame frame)
        {
            // Counts mask pixels per user ID and skips ID 0; the sorted dictionary prints users in
            // ascending ID order.
            SortedDictionary<int, int> pixels = new SortedDictionary<int, int>();
            for (int row = 0; row < frame.Rows; ++row)
            {
                for (int col = 0; col < frame.Cols; ++col)
                {
                    int userID = frame[row, col];
                    if (userID != 0)
                    {
                        pixels[userID] = pixels.GetValueOrDefault(userID) + 1;
                    }
                }
            }
            Console.WriteLine("user frame {0}x{1}, floor ({2}, {3}, {4}) normal ({5}, {6}, {7})", frame.Cols, frame.Rows,
                frame.Floor.X, frame.Floor.Y, frame.Floor.Z, frame.FloorNormal.X, frame.FloorNormal.Y, frame.FloorNormal.Z);
            foreach (KeyValuePair<int, int> user in pixels)
            {
                Console.WriteLine("  user {0}: {1} pixels", user.Key, user.Value);
            }
        }
    }
}
