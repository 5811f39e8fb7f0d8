/*
 * Checks that EvvavioDailyFileLogger writes each logged object as one compact JSON line, in
 * logging order, into a single file in a subfolder named after the entity type under the given
 * root. The file is looked for only after Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Calvora.Logger;
using Xunit;

namespace Program.Tests.Logger
{
    public class EvvavioDailyFileLoggerTests
    {
        public class Sample
        {
            public int Id { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void Writes_entities_as_json_lines_in_daily_file()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                var logger = new EvvavioDailyFileLogger<Sample>(dir);
                Assert.Empty(logger.GetFiles());
                logger.Log(new Sample { Id = 1, Name = "a" });
                logger.Log(new Sample { Id = 2, Name = "b" });
                logger.Dispose();

                var file = Assert.Single(logger.GetFiles());
                Assert.Equal(Path.Combine(dir, nameof(Sample)), Path.GetDirectoryName(file));
                Assert.Equal(new[] { "{\"Id\":1,\"Name\":\"a\"}", "{\"Id\":2,\"Name\":\"b\"}" }, File.ReadAllLines(file));
            }
            finally
            {
                // The random folder is removed even when an assertion fails; the Exists check
                // covers a run that failed before anything was written.
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
