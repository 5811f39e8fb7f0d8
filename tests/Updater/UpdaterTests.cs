/*
 * Runs the built updater executable against a throwaway install folder and checks the files and
 * log it leaves behind. The constructor gives each test an install folder holding an old
 * iclient.dll and an iwatch script, plus a temp folder holding iclient.zip with the new versions.
 * RunUpdater starts the updater with install as its working directory and temp as its argument,
 * waits for it to exit, and returns its log. Dispose deletes the whole tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Program.Tests.Updater
{
    // The updater and the iwatcher test stop and start processes by name, so they never run at once.
    [Collection("Processes")]
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named tree.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
        private readonly string install;
        private readonly string temp;

        public UpdaterTests()
        {
            install = Directory.CreateDirectory(Path.Combine(root, "install")).FullName;
            temp = Directory.CreateDirectory(Path.Combine(root, "temp")).FullName;
            // The rollback test compares the installed file against this "old" text.
            File.WriteAllText(Path.Combine(install, "iclient.dll"), "old");
            WriteScript(Path.Combine(install, "iwatch"));

            // The package holds a new iclient.dll and an iwatch the updater starts at the end.
            string package = Directory.CreateDirectory(Path.Combine(root, "package")).FullName;
            File.WriteAllText(Path.Combine(package, "iclient.dll"), "new");
            WriteScript(Path.Combine(package, "iwatch"));
            // CreateFromDirectory places the files at the root of the zip, without the package
            // folder name.
            ZipFile.CreateFromDirectory(package, Path.Combine(temp, "iclient.zip"));
        }

        /// <summary>
        /// Writes a shell script that exits 0 and, outside Windows, gives its owner read, write and
        /// execute rights so it can be started; Windows has no Unix file modes, so that step is
        /// skipped there.
        /// </summary>
        private static void WriteScript(string path)
        {
            File.WriteAllText(path, "#!/bin/sh\nexit 0\n");
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }
        }

        private string RunUpdater()
        {
            // The updater executable is expected next to the test assembly, with the name suffix
            // depending on the OS.
            string exe = Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "updater.exe" : "updater");
            var startInfo = new ProcessStartInfo(exe) { WorkingDirectory = install };
            // ArgumentList passes the path as one argument even if it contains spaces.
            startInfo.ArgumentList.Add(temp);
            using (var process = Process.Start(startInfo))
            {
                // Waits at most 60 seconds; the assert fails if the updater is still running.
                Assert.True(process.WaitForExit(60_000));
            }
            return File.ReadAllText(Path.Combine(install, "logs", "updater_log.txt"));
        }

        [Fact]
        public void InstallsPackageAndBacksUpOldFiles()
        {
            // With a data folder present, the success marker can be written, unlike in the
            // rollback test.
            Directory.CreateDirectory(Path.Combine(install, "data"));

            string log = RunUpdater();

            Assert.Equal("new", File.ReadAllText(Path.Combine(install, "iclient.dll")));
            Assert.True(File.Exists(Path.Combine(install, "data", "update_success")));
            // Only the backup_ prefix of the backup folder under install is checked, not the rest
            // of its name.
            Assert.Contains("to " + Path.Combine(install, "backup_"), log);
            Assert.False(File.Exists(Path.Combine(install, "update")));
            Assert.False(Directory.Exists(temp));
            Assert.Contains("Starting iwatch", log);
        }

        [Fact]
        public void RollsBackWhenSuccessFileCannotBeWritten()
        {
            // Without a data folder the success file cannot be created, which fails the update
            // after the new files were moved in.
            string log = RunUpdater();

            Assert.Equal("old", File.ReadAllText(Path.Combine(install, "iclient.dll")));
            Assert.Contains("Restoring previous version", log);
            Assert.False(File.Exists(Path.Combine(install, "update")));
        }

        public void Dispose()
        {
            // An IOException during the delete is ignored, so cleanup cannot fail a test.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
