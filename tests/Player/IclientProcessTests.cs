using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Program.Tests.Player
{
    [Collection("Player")]
    public class IclientProcessTests
    {
        [Fact]
        public void Second_instance_exits_with_code_2()
        {
            // The first instance: any process named iclient (a copy of sleep), as the check goes by
            // process name. The second exits before opening any window, so no display is needed.
            var first = Path.Combine(Directory.CreateTempSubdirectory("iclient-first").FullName, "iclient");
            File.Copy("/bin/sleep", first);
            File.SetUnixFileMode(first, UnixFileMode.UserRead | UnixFileMode.UserExecute);
            using var running = Process.Start(first, "60");
            try
            {
                using var second = Process.Start(Path.Combine(AppContext.BaseDirectory, "iclient"));

                Assert.True(second.WaitForExit(60000));
                Assert.Equal(2, second.ExitCode);
            }
            finally
            {
                running.Kill();
            }
        }
    }
}
