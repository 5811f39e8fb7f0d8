using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatcher
{
    /// <summary>
    /// Runs "iwatch" with the "/watcher" argument as a child process, restarting it whenever it
    /// exits; creating an "update" file in the base directory stops it, and deleting that file
    /// starts it again.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Shared by the watcher event threads and the restart loop; Reset cancels it and sets it
        /// to null, and StartProcess makes a new one for each loop.
        /// </summary>
        static CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// The child currently launched by the loop, so Reset can kill it from another thread.
        /// </summary>
        static Process Process = null;

        static string processName => "iwatch" + (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ".exe" : "");
        const string updateFile = "update";
        const string processParameters = "/watcher";

        [STAThread]
        static async Task Main()
        {
            // Relative paths such as the update file and the child's name are resolved against the
            // application's own directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            if (IsActuallyRunning()) return;

            Console.WriteLine("Iwatcher started");


            // Removes a leftover update marker so the first loop does not stop at once, then kills
            // any copies already running before starting a fresh one.
            File.Delete(updateFile);
            var processes = Process.GetProcessesByName(processName);
            foreach (var proc in processes)
            {
                proc.Kill();
            }

            Console.WriteLine("Setting current directory to " + AppDomain.CurrentDomain.BaseDirectory);
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Console.WriteLine("Starting file system watcher");

            var fileSystemWatcher = new FileSystemWatcher(AppDomain.CurrentDomain.BaseDirectory, updateFile)
            {
                EnableRaisingEvents = true,
            };
            fileSystemWatcher.Created += fileSystemWatcher_Created;
            fileSystemWatcher.Deleted += fileSystemWatcher_Deleted;
            StartProcess();

            // Task.Delay(-1) never completes, keeping the program alive while watcher events run
            // on pool threads.
            await Task.Delay(-1).ConfigureAwait(false);
        }

        private static void fileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            StartProcess();
        }

        private static void fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            Reset();
        }

        static void Reset()
        {
            Console.WriteLine("Resetting");
            cancellationTokenSource?.Cancel();
            if (Process != null && !Process.HasExited)
            {
                Process.Kill();
            }
            cancellationTokenSource = null;
            Process = null;
        }

        static void StartProcess()
        {
            Reset();
            cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            // Relaunches the child each time it exits, until the token is cancelled or the update
            // file exists.
            Task.Run(() =>
            {
                do
                {
                    if (File.Exists(updateFile))
                    {
                        Reset();
                        return;
                    }
                    
                    Console.WriteLine("Starting iwatch");

                    // Checked again between steps so that a Reset from a watcher event stops the
                    // loop before a new child is launched.
                    if (token.IsCancellationRequested)
                        return;
                    
                    
                    var process = new Process()
                    {
                        StartInfo = new ProcessStartInfo(processName, processParameters)
                    };
                    Process = process;
                    
                    if (token.IsCancellationRequested)
                        return;
                    
                    process.Start();
                    // Blocks until the child exits; a Kill from Reset ends the wait, and the
                    // cancelled token then ends the loop.
                    process.WaitForExit();
                } while (!token.IsCancellationRequested);
            }, token);
        }

        static bool IsActuallyRunning()
        {
            try
            {
                var processes =  Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
                // The list includes this process, so any count other than one is treated as
                // another copy running; if the lookup throws, this returns false.
                if(processes.Length != 1) return true;
            }
            catch
            {

            }

            return false;
        }
    }
}
