/*
 * End-to-end tests that run the built example as a child process and check its printed output and
 * exit code. One test runs it on a recording file, the other in DEBUG mode against a sensor
 * process fed by the same recording.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace nuitrack.Tests
{
    public class ExampleTests
    {
        /// <summary>
        /// Runs example.dll from the test output folder with dotnet and collects stdout line by
        /// line. A run over 60 s is killed and fails the test. The second WaitForExit lets the
        /// asynchronous output handler finish before the text is returned.
        /// </summary>
        private static string runExample(out int exitCode, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet");
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.RedirectStandardOutput = true;
            StringBuilder output = new StringBuilder();
            using (Process example = Process.Start(info))
            {
                example.OutputDataReceived += (sender, line) => output.AppendLine(line.Data);
                example.BeginOutputReadLine();
                bool exited = example.WaitForExit(60000);
                if (!exited)
                {
                    example.Kill();
                }
                Assert.True(exited, "the example did not exit on its own");
                example.WaitForExit();
                exitCode = example.ExitCode;
            }
            return output.ToString();
        }

        [Fact]
        public void ReleaseCommandPrintsTheRecordingAndFailsOnAMissingOne()
        {
            string recording = Recording.Write(Recording.TwoUsers);
            int exitCode;
            int missingExitCode;
            string output = runExample(out exitCode, "RELEASE", recording, "3");
            // The suffix makes a path that names no existing file; that run must exit with 1 and
            // print the config-not-found code.
            string missingOutput = runExample(out missingExitCode, "RELEASE", recording + ".missing", "1");
            File.Delete(recording);

            Assert.Equal(0, exitCode);
            Assert.Contains("skeleton tracker: new user 2", output);
            // Expected lines follow TwoUsers: user 1's Torso and an 8x6 mask with 9 pixels for
            // user 1.
            Assert.Contains("    Torso: real (120, -100, 2100) proj (0.5, 0.5) confidence 0.75", output);
            Assert.Contains("user frame 8x6, floor (0, -900, 2000) normal (0, 1, 0)", output);
            Assert.Contains("  user 1: 9 pixels", output);
            Assert.Contains("user tracker: lost user 2", output);
            Assert.Equal(1, missingExitCode);
            Assert.Contains("CONFIG_NOT_FOUND_EXCEPTION", missingOutput);
        }

        [Fact]
        public void DebugCommandPrintsTheSensorsSkeletonsAndExits()
        {
            string recording = Recording.Write(Recording.TwoUsers);
            Process sensor = Recording.StartSensor(recording);
            int exitCode;
            string output;
            try
            {
                // DEBUG with a loopback address reads from the sensor process; 20 updates about
                // 100 ms apart give it roughly 2 s to deliver.
                output = runExample(out exitCode, "DEBUG", "127.0.0.1", "20");
            }
            finally
            {
                Recording.StopSensor(sensor);
                File.Delete(recording);
            }

            Assert.Equal(0, exitCode);
            Assert.Contains("skeletons: 1", output);
            Assert.Contains("    Head: real (120, 200, 2000) proj (0.25, 0.25) confidence 1", output);
        }
    }
}
