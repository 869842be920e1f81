/*
 * Shared test helpers: the TwoUsers recording text, the expected quarter-turn matrix, temp-file
 * writing, starting and stopping the python3 sensor process, and a tolerant matrix check. Parallel
 * tests are off for the assembly because the test classes all drive the static Nuitrack state.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace nuitrack.Tests
{
    static class Recording
    {
        public const string TwoUsers = @"# user 2 leaves in the third frame
size 8 6
frame 100
floor 0 -900 2000 0 1 0
user 1
joint 1 100 200 2000 0.25 0.25 1 0 0 0 1
joint 3 120 -100 2100 0.5 0.5 0.75 0 0.7071068 0 0.7071068
user 2
joint 1 -300 200 2500 0.75 0.25 0.5 0 0 0 1
frame 200
user 1
joint 1 110 200 2000 0.25 0.25 1 0 0 0 1
user 2
joint 1 -300 200 2500 0.75 0.25 0.5 0 0 0 1
frame 300
user 1
joint 1 120 200 2000 0.25 0.25 1 0 0 0 1
";

        public static readonly float[] QuarterTurnAboutY = { 0, 0, 1, 0, 1, 0, -1, 0, 0 };

        public static string Write(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Blocks until the sensor prints its first line, which is taken as the sign that it is
        /// ready.
        /// </summary>
        public static Process StartSensor(string recording)
        {
            ProcessStartInfo info = new ProcessStartInfo("python3");
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "sensor.py"));
            info.ArgumentList.Add(recording);
            info.ArgumentList.Add("127.0.0.1");
            info.RedirectStandardOutput = true;
            Process sensor = Process.Start(info);
            sensor.StandardOutput.ReadLine();
            return sensor;
        }

        public static void StopSensor(Process sensor)
        {
            sensor.Kill();
            sensor.WaitForExit();
        }

        /// <summary>
        /// Requires nine entries and matches each one within 0.02.
        /// </summary>
        public static void AssertMatrix(float[] expected, float[] actual)
        {
            Assert.Equal(9, actual.Length);
            for (int i = 0; i < expected.Length; ++i)
            {
                Assert.Equal(expected[i], actual[i], 0.02);
            }
        }
    }
}
