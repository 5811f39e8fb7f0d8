/*
 * Answers a "GetLogFile" command by zipping log and data files into a temporary archive, uploading
 * it through _ServerAccess, and recording result 0 on success or 1 on failure. Run subscribes the
 * handler to the dispatcher, and Dispose clears the shared dispatcher, scheduler, server and
 * logger references. Paths are relative to the working directory, and the temporary archive is
 * deleted whether the upload succeeds or fails.
 */
using Calvora.EvtaVel.Iwatch.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Plugins.LogFilesSender
{
    public class LogFilesSender : IWatchPlugin
    {
        private bool disposedValue;

        public override void Run()
        {
            AttachBaseEvents();
        }

        private void AttachBaseEvents()
        {
            // Routes IWatchCommand events named "GetLogFile" to SendLogFilesToServer.
            _EventsDispatcher.Subscribe(SendLogFilesToServer, IWatchCommand.EventType, "GetLogFile", 0);
        }

        private async Task SendLogFilesToServer(IWatchEvent e)
        {
            // Events that are not commands are ignored and get no result.
            if (e is IWatchCommand command)
            {
                // A random name keeps overlapping requests from sharing one archive file.
                string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
                try
                {
                    using var zipFile = new FileStream(tempFile, FileMode.Create);
                    // With leaveOpen, disposing the archive at the end of this block finishes the
                    // zip but leaves zipFile open so it can be rewound and uploaded.
                    using (var archive = new ZipArchive(zipFile, ZipArchiveMode.Create, leaveOpen: true))
                    {
                        // A missing "logs" or "data" directory makes GetFiles throw, which the
                        // outer catch turns into result 1.
                        foreach (var f in Directory.GetFiles("logs", "*.txt", SearchOption.AllDirectories))
                            await AddFileToArchiveAsync(f, "logs").ConfigureAwait(false);
                        foreach (var f in Directory.GetFiles("data", "*.json", SearchOption.AllDirectories))
                        {
                            try
                            {
                                await AddFileToArchiveAsync(f).ConfigureAwait(false);
                            }
#pragma warning disable CA1031 // Do not catch general exception types
                            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
                            {
                                logger.LogError(ex, "Failed to add file {file} to log file zip", f);
                            }
                        }
                        foreach (var f in Directory.GetFiles("data", "*.db", SearchOption.AllDirectories))
                        {
                            try
                            {
                                await AddFileToArchiveAsync(f).ConfigureAwait(false);
                            }
#pragma warning disable CA1031 // Do not catch general exception types
                            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
                            {
                                logger.LogError(ex, "Failed to add file {file} to log file zip", f);
                            }
                        }

                        // Writes entries one after another, and each entry stream is disposed
                        // before the next entry is created. A file that fails is logged and
                        // skipped, so the remaining files are still added.
                        async Task AddFileToArchiveAsync(string file, string basePath = "")
                        {
                            try
                            {
                                // Files whose names begin with an underscore are left out.
                                if (!Path.GetFileName(file).StartsWith('_'))
                                {
                                    // Log files are stored relative to "logs", so "logs/a/b.txt"
                                    // becomes "a/b.txt". Data files keep their full path, such as
                                    // "data/x.json".
                                    var entryName = !string.IsNullOrEmpty(basePath) ? Path.GetRelativePath(basePath, file) : file;
                                    var zipEntry = archive.CreateEntry(entryName);
                                    zipEntry.LastWriteTime = File.GetLastWriteTime(file);

                                    // FileShare.ReadWrite allows reading files that another writer
                                    // still has open.
                                    using var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                    using var stream = zipEntry.Open();
                                    await fs.CopyToAsync(stream).ConfigureAwait(false);
                                }
                            }
#pragma warning disable CA1031 // Do not catch general exception types
                            catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
                            {
                                logger.LogError(ex, "Failed to add file {file} to log file zip", file);
                            }
                        }
                    }
                    // Writing the archive leaves the position at the end, so the stream is rewound
                    // before it is sent.
                    zipFile.Seek(0, SeekOrigin.Begin);
                    await _ServerAccess.SendLogFilesAsync(zipFile).ConfigureAwait(false);
                    command.AddResult(0);
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
                {
                    // Any failure while building or sending the archive is reported to the command
                    // as 1.
                    command.AddResult(1);
                    logger.LogWarning(ex, "Failed to send logs to server");
                }
                finally
                {
                    // The temporary archive is deleted after both success and failure.
                    if (File.Exists(tempFile))
                        File.Delete(tempFile);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Later calls do nothing once disposedValue is set.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _EventsDispatcher = null;
                    _EventsScheduler = null;
                    _ServerAccess = null;
                    logger = null;
                }
                disposedValue = true;
            }
        }

        public override void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
