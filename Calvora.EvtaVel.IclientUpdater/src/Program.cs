using System.Diagnostics;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace Calvora.EvtaVel.IclientUpdater
{
	/// <summary>
	/// Main class.
	/// </summary>
	internal static class Program
	{
        /// <summary>
        /// Binary suffix based on OS.
        /// </summary>
        private static string BINARY_SUFFIX = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ".exe" : string.Empty;

        /// <summary>
        /// iWatcher exe file name.
        /// </summary>
        private static string IWATCHER_EXE_FILE = "iwatcher" + BINARY_SUFFIX;

        /// <summary>
        /// iWatcher dll file name.
        /// </summary>
        private static string IWATCHER_DLL_FILE = "iwatcher.dll";

        /// <summary>
        /// iWatcher deps file name.
        /// </summary>
        private static string IWATCHER_DEPS_FILE = "iwatcher.deps.json";

        /// <summary>
        /// iWatcher runtime file name.
        /// </summary>
        private static string IWATCHER_RUNTIME_FILE = "iwatcher.runtimeconfig.json";
        
        /// <summary>
        /// iWatcher update file name, in supporting file directory.
        /// </summary>
        private const string IWATCHER_UPDATE_FILE = "update";

        /// <summary>
        /// Success file name, in supporting file directory.
        /// </summary>
        private const string SUCCESS_UPDATE_FILE = "data/update_success";

        /// <summary>
        /// iWatch exe name.
        /// </summary>
        private static string IWATCH_EXE_FILE = "iwatch" + BINARY_SUFFIX;
        
        /// <summary>
        /// iClient exe name.
        /// </summary>
        private static string ICLIENT_EXE_FILE = "iclient" + BINARY_SUFFIX;

        /// <summary>
        /// Update zip file name.
        /// </summary>
        private const string UPDATE_ZIP_FILE = "iclient.zip";

        /// <summary>
        /// List of directories to move.
        /// </summary>
        private static readonly List<string> directoriesToMove = new List<string>()
		{
			"iWatchPlugins",
			"iplayer",
			"locales",
			"Extensions",
			"libs"
		};

        /// <summary>
        /// List of filed to move.
        /// </summary>
        private static readonly List<string> filesToMove = new List<string>()
		{
			// Updater
			"updater"+BINARY_SUFFIX,
			"updater.dll",
			"updater.deps.json",
			"updater.runtimeconfig.json",

            // iWatch
            IWATCH_EXE_FILE,
			"iwatch.dll",
			"iwatch.dll.config",
			"iwatch.deps.json",
			"iwatch.runtimeconfig.json",

			// iClient
			ICLIENT_EXE_FILE,
			"iclient.dll",
			"iclient.dll.config",
			"iclient.deps.json",
			"iclient.runtimeconfig.json",

			// Shared
			"Shared.config",

            // iWatcher
            IWATCHER_EXE_FILE,
			IWATCHER_DLL_FILE,
			IWATCHER_DEPS_FILE,
			IWATCHER_RUNTIME_FILE,

			// Nebula
			"nbloader.dll",

			// Dotnet
			"clrjit.dll",
			"coreclr.dll",
			"hostfxr.dll",
			"hostpolicy.dll",
			"System.Collections.dll",
			"System.IO.FileSystem.dll",
			"System.IO.Packaging.dll",
			"System.Memory.dll",
			"System.Private.CoreLib.dll",
			"System.Runtime.dll",
			"System.Runtime.Extensions.dll",
			"System.Runtime.InteropServices.dll",
			"System.Runtime.InteropServices.RuntimeInformation.dll",
			"System.Runtime.Loader.dll",
		};

        /// <summary>
        /// File to delete.
        /// </summary>
        private static readonly List<string> filesToDelete = new List<string>()
        {
            "data/update_schedule",
            "data/update_force"
        };

        /// <summary>
        /// Local iClient directory.
        /// </summary>
        private static readonly string iClientDirectory = Path.GetFullPath(Directory.GetCurrentDirectory()).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        /// <summary>
        /// Backup directory containging old version of iClient.
        /// </summary>
        private static readonly string backupPath = Path.Combine(iClientDirectory, "backup_" + DateTime.UtcNow.Ticks.ToString());
        
        /// <summary>
        /// Logger.
        /// </summary>
        private static StreamWriter logger;

        /// <summary>
        /// Program entry point.
        /// </summary>
        /// <param name="args">Application arguments.</param>
        static async Task Main(string[] args)
		{
			// Declared outside the try so the finally block can see it. It stays null when no
			// argument is given, and then temp cleanup is skipped.
			string tempPath = null;

			// iClientDirectory always ends with a separator, so a UNC root shows up as a leading
			// double backslash.
			if (iClientDirectory.StartsWith("\\\\"))
			{
                // Don't use UNC paths. This can cause moving issues with logging.
                throw new InvalidOperationException("UNC path are not accepted for iclientDirectory: " + iClientDirectory);
            }

            // Prevent logs directory from going outside of iClient directory.
            string logsDirectory = Path.Combine(iClientDirectory, "logs");
            // Because iClientDirectory ends with a separator, a sibling folder that shares its
            // name as a prefix does not pass this check.
            if (!Path.GetFullPath(logsDirectory).StartsWith(iClientDirectory, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException("Logs directory is outside of iClient directory: " + logsDirectory);
			}
			Directory.CreateDirectory(logsDirectory);

			// Check if we are using iWatcher to manage updates.
			bool usingIWatcher = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(IWATCHER_EXE_FILE)).Any();

			// Open logging file.
			using (FileStream fileStream = File.Open(Path.Combine(logsDirectory, "updater_log.txt"), FileMode.Append))
			using (logger = new StreamWriter(fileStream))
			{
				try
				{
					// Grab the temp path that was given during the launch of the application.
					tempPath = args.First();

					Log(2, "Using temporary path " + tempPath);

					// Deduce other paths.
                    string tempExtractPath = Path.Combine(tempPath, "extract");

                    // Create pause file to signify to watcher the update is in progress.
                    File.Create(Path.Combine(iClientDirectory, IWATCHER_UPDATE_FILE)).Dispose();

					// Wait 500ms for pause to be acknowledged (if running under iwatcher).
					await Task.Delay(500);

					// Kill the processes, retry for 5 times before failing.
					for (int retry = 1; retry <= 5; retry++)
					{
						try
						{
							KillProcesses();

                            // Break out of the retry loop.
                            break;
						}
						catch (Exception exception)
						{
							// The fifth failure is rethrown, which sends the update straight to
							// the rollback catch.
							if (retry == 5)
							{
								throw;
							}
							Log(3, "Failed to stop processes", exception);
						}
						finally
						{
							// Runs after the successful attempt too, so there is always at least
							// 500ms between the kill and the extraction. Process.Kill does not
							// wait for the process to exit, and this gap lets file handles close.
							await Task.Delay(500);
						}
					}

					// Extract zip.
					Log(2, "Extracting zip " + UPDATE_ZIP_FILE + " to temp path " + tempExtractPath);
					// Extraction happens before the backup directory exists. If the archive is
					// missing or bad, the catch finds no backup and the installed files are left
					// untouched.
					ZipFile.ExtractToDirectory(Path.Combine(tempPath, UPDATE_ZIP_FILE), tempExtractPath);

					// Create backup directory.
					Directory.CreateDirectory(backupPath);

					// Backup current folder.
					await MoveFilesAndDirectory(iClientDirectory, backupPath);

					// If using iwatcher, the executable is running to prevent restarting while were doing an update.
					if (usingIWatcher)
					{
						// Kill it after backup, we dont want to lose the file in iClientDirectory if we are doing a rollback later on.
						KillProcess(IWATCHER_EXE_FILE);
					}

                    // Move new files.
                    await MoveFilesAndDirectory(tempExtractPath, iClientDirectory);
					
					// Write file to tell iClient update schedule successed. We don't actually verifiy after the move.
					Log(2, "Writting success file");
					// SUCCESS_UPDATE_FILE lies under "data". If that directory is missing,
					// File.Create throws and the catch rolls the update back.
					File.Create(Path.Combine(iClientDirectory, SUCCESS_UPDATE_FILE)).Dispose();
				}
				catch (Exception exception)
				{
					Log(4, "Failed to upgrade version", exception);

					// The backup directory exists as soon as it is created, even if no move into
					// it has finished. Restore moves back only what reached it, and anything never
					// moved stays in place.
					if (Directory.Exists(backupPath))
					{
						// Restore backup.
						Log(3, "Restoring previous version");
						// If the restore throws, the finally block still runs and the exception
						// then leaves Main.
						await MoveFilesAndDirectory(backupPath, iClientDirectory);
					}
				}
				finally
				{
					// Put the old iwatcher back if it is missing, so it can still be started.
                    if (usingIWatcher && !File.Exists(IWATCHER_EXE_FILE))
					{
						Log(3, "Moving back old iwatcher");
						// These relative paths resolve against the current directory, which is
						// where iClientDirectory came from. File.Move throws here if the backup
						// has no iwatcher executable.
						File.Move(Path.Combine(backupPath, IWATCHER_EXE_FILE), IWATCHER_EXE_FILE);
						if (File.Exists(Path.Combine(backupPath, IWATCHER_DEPS_FILE)) && !File.Exists(IWATCHER_DEPS_FILE))
						{
							File.Move(Path.Combine(backupPath, IWATCHER_DEPS_FILE), IWATCHER_DEPS_FILE);
						}
						if (File.Exists(Path.Combine(backupPath, IWATCHER_DLL_FILE)) && !File.Exists(IWATCHER_DLL_FILE))
						{
							File.Move(Path.Combine(backupPath, IWATCHER_DLL_FILE), IWATCHER_DLL_FILE);
						}
						if (File.Exists(Path.Combine(backupPath, IWATCHER_RUNTIME_FILE)) && !File.Exists(IWATCHER_RUNTIME_FILE))
						{
							File.Move(Path.Combine(backupPath, IWATCHER_RUNTIME_FILE), IWATCHER_RUNTIME_FILE);
						}
					}

                    // Delete unwanted old files.
					DeleteFiles(iClientDirectory);
                    
                    // Delete temporary folder.
					try
					{
						// NOTE. On Windows, we can't delete updater.exe here because it is running and doesn't get renamed during backup.
						if (!string.IsNullOrEmpty(tempPath) && Directory.Exists(tempPath))
						{
							Log(2, "Deleting temporary path");
							// This is recursive and removes the extract directory together with
							// the downloaded archive.
							Directory.Delete(tempPath, true);
						}
					}
					catch (Exception exception)
					{
						Log(4, "Failed to delete temporary path", exception);
					}
                    
					// Delete the whole backup folder from a separate process after a few seconds instead of in this process,
                    // since the running updater could otherwise keep it locked.
					try
					{
						if (Directory.Exists(backupPath))
						{
                            // The Windows branch uses ping to wait, since six echoes one second
                            // apart take about 5 seconds. Only Windows and Linux start a deletion,
                            // so on any other OS the backup directory stays on disk.
                            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                            {
                                // Only needed on Windows.
                                // This is because otherwise the update process would lock the whole parent folder, which need to be renamed later...
                                Process.Start(new ProcessStartInfo
                                {
                                    Arguments = "/C ping 127.0.0.1 -n 6 > nul && rmdir /Q /S \"" + backupPath + "\"",
                                    WindowStyle = ProcessWindowStyle.Hidden,
                                    CreateNoWindow = true,
                                    FileName = "cmd.exe"
                                });
                            }
                            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                            {
                                // backupPath is passed as $0 rather than spliced into the script
                                // text, so spaces or quotes in the path cannot change the command.
                                Process.Start(new ProcessStartInfo
                                {
                                    ArgumentList = { "-c", "sleep 5 && rm -rf -- \"$0\"", backupPath },
                                    WindowStyle = ProcessWindowStyle.Hidden,
                                    CreateNoWindow = true,
                                    FileName = "/bin/sh"
                                });
                            }
                        }
					}
					catch (Exception exception)
					{
						Log(4, "Failed to delete backup folder", exception);
					}

					// Unpause the iwatch for update.
					if (File.Exists(IWATCHER_UPDATE_FILE))
					{
						Log(2, "Unpausing iwatcher");
						// The path is relative, like the one checked above, so this removes the
						// pause file created in iClientDirectory.
						File.Delete(IWATCHER_UPDATE_FILE);
					}

					// If originally using iwatcher, start using it.
					if (usingIWatcher)
					{
						Log(2, "Starting iwatcher");
						// usingIWatcher was read before any process was killed, so the restarted
						// program matches what was running when the updater began.
						Process.Start(new ProcessStartInfo
						{
							FileName = Path.Combine(iClientDirectory, IWATCHER_EXE_FILE),
							WorkingDirectory = iClientDirectory
						});
					}
					else // Start iwatch.
					{
						Log(2, "Starting iwatch");
						Process.Start(new ProcessStartInfo
						{
							FileName = Path.Combine(iClientDirectory, IWATCH_EXE_FILE),
							WorkingDirectory = iClientDirectory
						});
					}
				}
			}
		}
		
		/// <summary>
		/// Log messages.
		/// </summary>
		/// <param name="level">Message level (1 Debug: full details, 2 Information: better summary, 3 Warning: warnings and errors, 4 Error: errors only).</param>
		/// <param name="message">Message to log.</param>
		/// <param name="exception">Exception to log.</param>
		private static void Log(int level, string message, Exception exception = null)
		{
			// Levels outside 1 to 4 are logged as "Debug".
			string strLevel = "Debug";
			switch (level)
			{
				case 1:
					strLevel = "Debug";
					break;
				case 2:
					strLevel = "Information";
					break;
				case 3:
					strLevel = "Warning";
					break;
				case 4:
					strLevel = "Error";
					break;
			}
			if (exception != null)
			{
				message += Environment.NewLine + exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace;
			}
			logger.WriteLine($"{DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.fff K")} [{strLevel}] {message}");
		}

		/// <summary>
		/// Kill all the running watcher and clients.
		/// </summary>
		private static void KillProcesses()
		{
			KillProcess(IWATCH_EXE_FILE);
			KillProcess(ICLIENT_EXE_FILE);
		}

		/// <summary>
		/// Kill all the running processes with the given name.
		/// </summary>
		private static void KillProcess(string name)
		{
			// GetProcessesByName wants the name without extension, so ".exe" is removed on
			// Windows.
			foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(name)))
			{
				Log(2, $"Killing {process.Id}:{process.ProcessName}");
				process.Kill();
			}
		}

		/// <summary>
		/// Move files and directory from source to destination.
		/// </summary>
		/// <param name="from">From directory.</param>
		/// <param name="to">To directory.</param>
		private static async Task MoveFilesAndDirectory(string from, string to)
		{
			// Each destination directory is deleted before the move because Directory.Move fails
			// when the target exists. The delete and the move are retried separately, so a retried
			// move never deletes again.
			foreach (string directory in directoriesToMove)
			{
				string fromFullPath = Path.Combine(from, directory);
				string toFullPath = Path.Combine(to, directory);
				if (Directory.Exists(fromFullPath))
				{
                    Log(2, "Moving files from " + fromFullPath + " to " + toFullPath);
				
					await RetryOnIO(() =>
					{
						// Make sure the destination doesn't already exist.
						if (Directory.Exists(toFullPath))
						{
							Directory.Delete(toFullPath, true);
						}
					});

					// Move temporary folder to destination.
					await RetryOnIO(() =>
					{
						Directory.Move(fromFullPath, toFullPath);
					});
				}
			}
			// Entries missing from the source are skipped. During install, an old file that the
			// new package lacks ends up only in the backup, which is then deleted.
			foreach (string file in filesToMove)
			{
				string fromFullPath = Path.Combine(from, file);
				string toFullPath = Path.Combine(to, file);

				// File.Move is called without overwrite, so the existing destination is deleted
				// first. The check and the delete are inside the retry, so a locked destination is
				// retried too.
				await RetryOnIO(() =>
				{
					if (File.Exists(fromFullPath))
					{
						Log(2, "Moving file from " + fromFullPath + " to " + toFullPath);

						// Make sure the destination doesn't already exist.
						if (File.Exists(toFullPath))
						{
							File.Delete(toFullPath);
						}

						// Move the file.
						File.Move(fromFullPath, toFullPath);
					}
				});
			}
		}

        /// <summary>
        /// Delete file in a directory.
        /// </summary>
        /// <param name="from">From directory.</param>
        private static void DeleteFiles(string from)
		{
			// These entries are relative to from, so with iClientDirectory they point inside its
			// data directory.
			foreach (string file in filesToDelete)
			{
				string fromFullPath = Path.Combine(from, file);
				if (File.Exists(fromFullPath))
				{
					Log(2, "Deleting " + fromFullPath);
					File.Delete(fromFullPath);
				}
			}
		}

        /// <summary>
        /// Retry operation that can fail on IO.
        /// </summary>
        /// <param name="operation">Operation to perform.</param>
        /// <returns></returns>
        internal static async Task RetryOnIO(Action operation)
		{
			// Three attempts with a 2,000ms wait between them, so one operation can wait up to 4
			// seconds before failing. Only IOException and its subclasses and
			// UnauthorizedAccessException are retried; anything else propagates immediately.
			const int maxRetries = 3;

			for (int attempt = 1; attempt <= maxRetries; attempt++)
			{
				try
				{
					operation.Invoke();
					break; // Success.
				}
				catch (IOException io)
				{
					// The last failure is logged as an error and rethrown with no further delay.
					if (attempt == maxRetries)
					{
						Log(4, "Failed to complete operation", io);
						throw;
					}
                    await OnIOException(io);
				}
				catch (UnauthorizedAccessException uae)
				{
					if (attempt == maxRetries)
					{
						Log(4, "Failed to complete operation", uae);
						throw;
					}
                    await OnIOException(uae);
				}
			}
		}

        /// <summary>
        /// Action to do on IO exception.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        internal static async Task OnIOException(Exception e)
        {
            Log(3, "Failed to complete operation", e);
            await Task.Delay(2_000);
        }
    }
}
