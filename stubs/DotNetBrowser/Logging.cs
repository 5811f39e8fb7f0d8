// Stand-in for DotNetBrowser's logging (namespace DotNetBrowser.Logging): the engine's own messages
// (failed page loads) are appended to OutputFile when file logging is on and the level lets them through.
using System;
using System.Diagnostics;
using System.IO;

namespace DotNetBrowser.Logging
{
    public class LoggerProvider
    {
        public static LoggerProvider Instance { get; } = new LoggerProvider();

        public SourceLevels Level { get; set; } = SourceLevels.Off;
        public bool FileLoggingEnabled { get; set; }
        public string OutputFile { get; set; }

        internal void Write(SourceLevels level, string message)
        {
            if (!FileLoggingEnabled || string.IsNullOrEmpty(OutputFile) || (Level & level) != level)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(OutputFile)));
                File.AppendAllText(OutputFile, $"{DateTimeOffset.Now:O} {level}: {message}{Environment.NewLine}");
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>Named by the UI part's files; the stand-in traces nothing through it.</summary>
    public static class BrowserTrace
    {
    }
}
