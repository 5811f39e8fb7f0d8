/*
 * Runs the built iwatcher on non-Windows systems, with a shell-script "iwatch" beside it that
 * appends its first argument to starts.txt and exits after 0.3 s. The test checks that iwatcher
 * relaunches it with "/watcher", starts nothing while an "update" file exists in that folder, and
 * starts it again once the file is gone. The line count of starts.txt is the launch counter, and
 * WaitFor polls it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Program.Tests.Iwatcher
{
    // The updater and the iwatcher test stop and start processes by name, so they never run at once.
    [Collection("Processes")]
    public class IwatcherTests
    {
        [Fact]
        public void RestartsIwatchAndPausesWhileUpdateMarkerExists()
        {
            // The fake iwatch is a shell script that needs a Unix execute bit, so on Windows the
            // test returns and passes without checking anything.
            if (OperatingSystem.IsWindows())
            {
                return;
            }
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "iwatcher-test-" + Guid.NewGuid().ToString("N"))).FullName;
            foreach (string file in new[] { "iwatcher", "iwatcher.dll", "iwatcher.runtimeconfig.json", "iwatcher.deps.json" })
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(dir, file));
            }
            // iwatcher runs "iwatch" from its own folder; this one logs its argument and exits soon.
            string starts = Path.Combine(dir, "starts.txt");
            File.WriteAllText(Path.Combine(dir, "iwatch"), "#!/bin/sh\necho \"$1\" >> starts.txt\nsleep 0.3\n");
            File.SetUnixFileMode(Path.Combine(dir, "iwatch"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            using var watcher = Process.Start(new ProcessStartInfo(Path.Combine(dir, "iwatcher")) { RedirectStandardOutput = true });
            try
            {
                // A second line can only appear after the first script exited, so it proves at
                // least one relaunch.
                Assert.True(WaitFor(() => Count(starts) >= 2), "iwatch was not restarted after it exited");
                Assert.Equal("/watcher", File.ReadAllLines(starts)[0]);

                // Create returns an open stream, and disposing it at once leaves only the marker
                // file.
                File.Create(Path.Combine(dir, "update")).Dispose();
                // The first second lets a launch already under way log its line; the count taken
                // after it must then stay fixed for one more second.
                Thread.Sleep(1000);
                int paused = Count(starts);
                Thread.Sleep(1000);
                Assert.Equal(paused, Count(starts));

                File.Delete(Path.Combine(dir, "update"));
                Assert.True(WaitFor(() => Count(starts) > paused), "iwatch was not started again after the marker was removed");
            }
            finally
            {
                // Kill(true) ends the whole process tree, so no running script is still appending
                // to starts.txt when the folder is deleted.
                watcher.Kill(true);
                watcher.WaitForExit();
                Thread.Sleep(500);
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// A missing file counts as zero starts, so polling before the first launch does not throw.
        /// </summary>
        private static int Count(string path) => File.Exists(path) ? File.ReadAllLines(path).Length : 0;

        /// <summary>
        /// Checks every 100 ms and returns false after 10 s, so a failure gives the assert's
        /// message and the test does not hang.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.Elapsed > TimeSpan.FromSeconds(10))
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
