/*
 * Keeps the running client up to date by scheduling, checking, downloading and handing off new
 * versions. An update starts in one of two ways: ScheduleUdateAsync picks a random time and saves
 * it in a schedule file so a restart reuses it, or a force-update file that exists or is created
 * starts one at once. DoUpgradeAsync then reads a JSON manifest and picks a release by channel, OS
 * version and platform. It downloads the package into a temp directory named from its hash, with
 * resumable retries, checks the SHA-256, and starts an external updater process on that directory.
 * The upgradeScheduled and upgradeInProgress flags are checked under lock(this) so a pending
 * schedule or a running upgrade is not started twice. StartAsync must run first to set the logger,
 * clear finished schedules and begin watching for the force file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Iclient.Common;
using Calvora.EvtaVel.Iclient.Core.Helper;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using DriveInfo = System.IO.DriveInfo;

namespace Calvora.EvtaVel.Iclient.Core
{
    /// <summary>
    /// Every file path it uses is built in the constructor from one normalised client directory, so
    /// the marker files, updater executable and temp packages all sit under that directory.
    /// </summary>
    public class VersionUpdater : IVersionUpdater, IDisposable
    {
        /// <summary>
        /// Paths relative to the client directory. The schedule file holds an invariant-culture
        /// timestamp, the success file makes StartAsync clear the schedule, and the force file
        /// triggers an immediate upgrade.
        /// </summary>
        private const string UPDATER_SCHEDULE_FILE = "data/update_schedule";
        private const string SUCCESS_UPDATE_FILE = "data/update_success";
        private const string FORCE_UPDATE_FILE = "data/update_force";
        /// <summary>
        /// On Windows ".exe" is appended, giving "updater.exe"; on other systems the name stays
        /// "updater".
        /// </summary>
        private const string UPDATER_EXE_BASE_FILENAME = "updater";
        /// <summary>
        /// File in the client directory holding the product version seen at the last start.
        /// </summary>
        private const string LAST_KNOWN_VERSION = "version";
        private const string TEMP_DIRECTORY = "temp";
        /// <summary>
        /// Each package gets its own temp subdirectory named with this prefix plus the base64 form
        /// of its hash; CancellUpgrade deletes every directory matching the prefix.
        /// </summary>
        private const string DIRECTORY_PREFIX = "pkg_";

        private readonly HttpClient httpClient;
        private readonly string updateUrl;
        private ICalvoraLogger logger;
        private readonly System.TimeProvider timeProvider;

        private readonly string currentVersion;
        private readonly string iClientDirectory;
        private readonly string updaterScheduleFile;
        private readonly string updaterSuccessFile;
        private readonly string updaterForceUpdateFile;
        private readonly string tempDirectoryPath;
        /// <summary>
        /// One-shot timer created lazily by StartTimer and cleared by CancellUpgrade; IsScheduled
        /// reports whether it exists.
        /// </summary>
        private ITimer timerToUpdate = null;
        /// <summary>
        /// Set once a delayed upgrade is planned, so later calls on the scheduled path return
        /// without picking a new time.
        /// </summary>
        private bool upgradeScheduled = false;
        /// <summary>
        /// Set before DoUpgradeAsync runs and reset only when an upgrade is cancelled or fails, so
        /// a successful launch of the updater blocks any further upgrade in this process.
        /// </summary>
        private bool upgradeInProgress = false;
        private bool disposedValue;
        private FileSystemWatcher fileSystemWatcher;
        /// <summary>
        /// Makes the setup in StartAsync run at most once, although the logger is replaced on every
        /// call.
        /// </summary>
        private bool started = false;

        /// <summary>
        /// An empty or null manifest URL turns the whole upgrade path off.
        /// </summary>
        public bool AutoUpgradingEnabled => !string.IsNullOrEmpty(updateUrl);

        /// <summary>
        /// Raised before each wait of the retry-forever manifest policy, with the exception,
        /// attempt count and delay.
        /// </summary>
        public event EventHandler OnValidateManifestRetry;
        /// <summary>
        /// Raised before each wait of the download retry policy inside DownloadAsync.
        /// </summary>
        public event EventHandler OnDownloadRetry;

        public string UpdaterExeFilename { get; protected set; }

        // Cancelled in Dispose to stop pending retries, downloads and HTTP requests.
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// The current version comes from the entry assembly's ProductVersion unless an override is
        /// given. The directory defaults to the application base directory, and GetFullPath
        /// resolves "..", so "C:\app\..\client" becomes "C:\client\".
        /// </summary>
        public VersionUpdater(HttpClient httpClient, string updateUrl, System.TimeProvider timeprovider, string iClientDirectory = null, string overrideCurrentVersion = null)
        {
            FileVersionInfo versionInfo;
            if (string.IsNullOrEmpty(overrideCurrentVersion))
            {
                versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                currentVersion = versionInfo.ProductVersion;
            }
            else
            {
                currentVersion = overrideCurrentVersion;
            }

            this.httpClient = httpClient;
            this.updateUrl = updateUrl;
            timeProvider = timeprovider;
            iClientDirectory = string.IsNullOrWhiteSpace(iClientDirectory) ? AppDomain.CurrentDomain.BaseDirectory : iClientDirectory;
            // Ensure the path is always rooted, has a directory separator at the end, and does not contain parent directory references ("..")
            iClientDirectory = Path.GetFullPath(iClientDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // After GetFullPath the path is already rooted, so in practice this check rejects UNC
            // paths that begin with two backslashes.
            if (!Path.IsPathRooted(iClientDirectory) || iClientDirectory.StartsWith("\\\\"))
            {
                throw new InvalidOperationException("IclientDirectory is invalid: " + iClientDirectory);
            }

            this.iClientDirectory = iClientDirectory;

            updaterScheduleFile = Path.Combine(this.iClientDirectory, UPDATER_SCHEDULE_FILE);
            updaterSuccessFile = Path.Combine(this.iClientDirectory, SUCCESS_UPDATE_FILE);
            updaterForceUpdateFile = Path.Combine(this.iClientDirectory, FORCE_UPDATE_FILE);

            tempDirectoryPath = Path.Combine(this.iClientDirectory, TEMP_DIRECTORY);
            // IsWindows is virtual and is read here during construction.
            UpdaterExeFilename = UPDATER_EXE_BASE_FILENAME + (IsWindows ? ".exe" : string.Empty);
        }

        public bool IsScheduled => timerToUpdate != null;

        public Task StartAsync(ICalvoraLogger logger, IInternalCommunicationClient communicationClient)
        {
            this.logger = logger;
            if (started)
            {
                return Task.CompletedTask;
            }

            started = true;
            // Check if we have a running version that has been updated
            string lastKnownVersionFile = Path.Combine(iClientDirectory, LAST_KNOWN_VERSION);
            // Rewrites the version file only when it is missing or holds a different version.
            if (!File.Exists(lastKnownVersionFile) || File.ReadAllText(lastKnownVersionFile) != currentVersion)
            {
                File.WriteAllText(lastKnownVersionFile, currentVersion);
            }
            // A success marker means an update completed, so the stale schedule file is deleted as
            // well and the next ScheduleUpdate picks a fresh time.
            if (File.Exists(updaterSuccessFile))
            {
                File.Delete(updaterSuccessFile);
                if (File.Exists(updaterScheduleFile))
                {
                    File.Delete(updaterScheduleFile);
                }
            }

            // Watches only the data directory for the force file's name. FileSystemWatcher throws
            // if that directory does not exist.
            fileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(updaterForceUpdateFile), Path.GetFileName(updaterForceUpdateFile))
            {
                EnableRaisingEvents = true
            };
            fileSystemWatcher.Created += FileSystemWatcher_Created;

            // Covers a force file that was created before the watcher started, which raises no
            // Created event.
            if (File.Exists(updaterForceUpdateFile))
            {
                // A zero maxWaitTime takes the forced path in ScheduleUpdate and starts the
                // upgrade immediately.
                ScheduleUpdate(default, 0);
            }

            return Task.CompletedTask;
        }

        private void FileSystemWatcher_Created(object sender, FileSystemEventArgs e)
        {
            ScheduleUpdate(default, 0);
        }

        /// <summary>
        /// Runs the whole upgrade. Callers set upgradeInProgress under the lock before calling; on
        /// any failure the outer catch resets the flags through CancellUpgrade.
        /// </summary>
        private async Task DoUpgradeAsync()
        {
            upgradeInProgress = true;
            try
            {
                logger?.Log(LogLevel.Information, "Starting upgrade validation");

                string updaterExeFile = Path.Combine(iClientDirectory, UpdaterExeFilename);
                // The updater executable is checked before anything else; its absence goes to the
                // outer catch, which logs it and cancels the upgrade.
                if (!File.Exists(updaterExeFile))
                {
                    throw new InvalidOperationException("Updater not available");
                }

                if (!AutoUpgradingEnabled)
                {
                    upgradeScheduled = false;
                    upgradeInProgress = false;
                    logger?.Log(LogLevel.Information, "Tried to upgrade but auto upgrading is not enabled");
                    return;
                }

                DriveInfo driveInfo = new DriveInfo(iClientDirectory);
                // Requires at least 1,073,741,824 bytes (1 GiB) free on the drive of the client
                // directory.
                if (driveInfo.AvailableFreeSpace < (1024 * 1024 * 1024)) // Cancell upgrade if there is less than 1Gb available
                {
                    upgradeScheduled = false;
                    upgradeInProgress = false;
                    logger?.Log(LogLevel.Information, "Upgrade cancelled because there is less than 1Gb of available disk space");
                    return;
                }

                logger?.Log(LogLevel.Information, "Starting validation of new software version");

                // Retries without limit. The wait is min(attempt × 10, 120) seconds: 10 s, 20 s,
                // and 120 s from the 12th attempt on. Only Dispose cancelling the token stops it.
                AsyncRetryPolicy retryPolicy = Policy.Handle<Exception>().WaitAndRetryForeverAsync(
                    retryAttempt => TimeSpan.FromSeconds(Math.Min(retryAttempt * 10, 120)), // Retry att most once every 120 seconds
                    (exception, retryCount, duration) => OnValidateManifestRetry?.Invoke(this, new RetryEventArgs(exception, retryCount, duration)));

                string tempPath = null;

                try
                {
                    (string, string)? versionInfo = (await retryPolicy.ExecuteAsync(async (token) => await ValidateManifestAsync(), cancellationTokenSource.Token));
                    // Null means ValidateManifestAsync has already called CancellUpgrade, so the
                    // flags are reset and nothing else is needed here.
                    if (versionInfo == null)
                    {
                        logger?.Log(LogLevel.Information, "Upgrade is not necessary");
                        return;
                    }

                    // Item1 is the package URL and Item2 its expected SHA-256 hex string.
                    // DownloadAsync returns the temp directory holding the verified zip.
                    tempPath = (await retryPolicy.ExecuteAsync(async (token) => await DownloadAsync(versionInfo.Value.Item1, versionInfo.Value.Item2), cancellationTokenSource.Token));

                    logger?.Log(LogLevel.Information, "Launching updater");
                    // Delay a little, so that any recurring calls to this function can stop before the updater proceeds
                    await Task.Delay(1000, cancellationTokenSource.Token);

                    // The updater receives the package directory as one quoted argument, so spaces
                    // in the path stay intact.
                    if (!ProcessHelper.StartProcess(updaterExeFile, $"\"{tempPath}\""))
                    {
                        throw new InvalidOperationException("Failed to start update");
                    }
                }
                catch (Exception)
                {
                    // Deletes only this run's package directory, then rethrows so the outer catch
                    // can log the error and cancel.
                    try
                    {
                        // Clean up temp directory in case of any errors
                        if (!string.IsNullOrEmpty(tempPath) && Directory.Exists(tempPath))
                        {
                            Directory.Delete(tempPath, true);
                        }
                    }
                    catch (Exception de)
                    {
                        logger?.Log(LogLevel.Warning, de, "Failed to delete temp directory");
                    }

                    throw;
                }
            }
            catch (Exception e)
            {
                // Failures end here instead of propagating, because the method runs
                // fire-and-forget from Task.Run or the timer.
                logger?.Log(LogLevel.Error, e, "Failed to upgrade version");
                CancellUpgrade();
                if (File.Exists(updaterScheduleFile))
                {
                    File.Delete(updaterScheduleFile);
                }
            }
        }

        /// <summary>
        /// Only the sign of maxWaitTime matters. A value of 0 or less forces an immediate run even
        /// when an upgrade is already scheduled. A positive value takes the scheduled path, whose
        /// random delay is always between 1 second and 1 hour.
        /// </summary>
        private void ScheduleUpdate(DateTimeOffset? notBefore = default, int maxWaitTime = 3600000)
        {
            lock (this)
            {
                if (upgradeInProgress)
                {
                    return;
                }
                if (maxWaitTime <= 0)
                {
                    // Force update now
                    logger?.Log(LogLevel.Information, "Forcing version update");
                    upgradeInProgress = true;
                    _ = Task.Run(DoUpgradeAsync);
                    return;
                }
                else
                {
                    if (upgradeScheduled)
                    {
                        return;
                    }
                    upgradeScheduled = true;

                    // A saved time is reused so restarts keep the same slot. If the text fails to
                    // parse, TryParse leaves MinValue and a new time is picked.
                    DateTimeOffset scheduledDateTime = DateTimeOffset.MinValue;
                    if (File.Exists(updaterScheduleFile))
                    {
                        DateTimeOffset.TryParse(File.ReadAllText(updaterScheduleFile, Encoding.UTF8), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out scheduledDateTime);
                    }

                    double timeToWait = 0;
                    if (scheduledDateTime == DateTimeOffset.MinValue)
                    {
                        // Example: no notBefore at 10:00 and a random 1,800,000 ms gives 10:30,
                        // which is written to the schedule file. Next(1000, 3600000) excludes the
                        // upper bound, so the delay is just under one hour at most.
                        scheduledDateTime = notBefore ?? timeProvider.GetLocalNow();

                        Random random = new Random();
                        scheduledDateTime = scheduledDateTime.AddMilliseconds(random.Next(1000, 3600000));

                        File.WriteAllText(updaterScheduleFile, scheduledDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture), Encoding.UTF8);
                    }

                    timeToWait = scheduledDateTime.Subtract(timeProvider.GetLocalNow()).TotalMilliseconds;
                    logger?.Log(LogLevel.Information, "Scheduling upgrade validation at {0}", scheduledDateTime);

                    // A saved time already in the past, for example one that passed while the
                    // process was stopped, starts the upgrade at once.
                    if (timeToWait <= 0)
                    {
                        upgradeInProgress = true;
                        _ = Task.Run(DoUpgradeAsync);
                    }
                    else
                    {
                        StartTimer(timeToWait);
                    }
                }
            }
        }

        /// <summary>
        /// Arms a one-shot timer, or moves an existing one with Change. When it fires, the callback
        /// rechecks upgradeInProgress under the lock so it cannot start a second run alongside a
        /// forced one.
        /// </summary>
        private void StartTimer(double timeToWait)
        {
            if (timerToUpdate == null)
            {
                timerToUpdate = timeProvider.CreateTimer(async (state) =>
                {
                    lock (this)
                    {
                        if (upgradeInProgress)
                        {
                            return;
                        }
                        upgradeInProgress = true;
                    }
                    await DoUpgradeAsync();
                }, null, TimeSpan.FromMilliseconds(timeToWait), Timeout.InfiniteTimeSpan);
            }
            else
            {
                timerToUpdate.Change(TimeSpan.FromMilliseconds(timeToWait), Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Appends to any partial zip by opening it exclusively, seeking to its end and asking for
        /// the remaining bytes with a Range header. A 416 response whose total length equals the
        /// local length means the file is already complete. Any other 416 deletes the partial file
        /// and then fails in EnsureSuccessStatusCode, so the next retry starts from zero.
        /// </summary>
        private async Task DownloadFileWithRetryAndResume(string tempZipPath, string url)
        {
            FileStream tempZipStream = File.Open(tempZipPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            tempZipStream.Seek(0, SeekOrigin.End);
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
                if (tempZipStream.Length > 0)
                {
                    logger?.Log(LogLevel.Information, "Trying to resume download of new version from byte {0}", tempZipStream.Length);
                    request.Headers.Range = new RangeHeaderValue(tempZipStream.Length, null);
                }
                using HttpResponseMessage zipRequest = await httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationTokenSource.Token);
                if (zipRequest.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable && zipRequest.Content.Headers.ContentRange.HasLength && zipRequest.Content.Headers.ContentRange.Length == tempZipStream.Length)
                {
                    logger?.Log(LogLevel.Information, "Skipping download of new version because file is already downloaded");
                    return;
                }
                else if (zipRequest.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
                {
                    logger?.Log(LogLevel.Information, "Failed to resume download of new version, deleting partial file");
                    tempZipStream.Dispose();
                    File.Delete(tempZipPath);
                }

                zipRequest.EnsureSuccessStatusCode();
                // A 200 response to a range request carries the whole file, so the partial file is
                // truncated with FileMode.Create before copying.
                if (zipRequest.StatusCode != HttpStatusCode.PartialContent && tempZipStream.Length > 0)
                {
                    // We requested a partial resource, but got the full resource. We need to start over
                    logger?.Log(LogLevel.Information, "Failed to resume download of new version, restarting from beginning");
                    tempZipStream.Dispose();
                    tempZipStream = File.Open(tempZipPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                }
                using Stream zipStream = await zipRequest.Content.ReadAsStreamAsync(cancellationTokenSource.Token);
                await zipStream.CopyToAsync(tempZipStream, cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                logger?.Log(LogLevel.Warning, e, "Failed to download new version");
                throw;
            }
            finally
            {
                // Also runs after the early disposals above; disposing the FileStream a second
                // time has no effect.
                tempZipStream.Dispose();
            }
        }

        /// <summary>
        /// Converts pairs of hex characters to bytes and then to base64. For example, "0aff"
        /// becomes bytes 0x0A and 0xFF, which encode as "Cv8=". A 64-character hash gives 32 bytes
        /// and a 44-character string.
        /// </summary>
        private static string HexStringToBase64(string hexString)
        {
            int hexLength = hexString.Length;

            var sha256Digest = new byte[hexLength / 2];
            for (int i = 0; i < hexLength; i += 2) // Loop with 2 steps for using two chars each time
            {
                sha256Digest[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }

            return Convert.ToBase64String(sha256Digest);
        }

        /// <summary>
        /// Returns the release channel configured for this player.
        /// If it fails to resolve a value, null is returned.
        /// </summary>
        protected virtual async Task<string> GetReleaseChannelAsync()
        {
            // A player id of zero or less means no player definition to look up, so the manifest
            // is read on the "main" channel.
            if (IclientCore.PlayerId <= 0)
            {
                return null;
            }

            using IServiceScope scope = IclientCore.Container.CreateScope();
            PlayerDefinition playerDefinition = await scope.ServiceProvider.GetRequiredService<IRepository<PlayerDefinition>>().GetAsync(IclientCore.PlayerId, default).ConfigureAwait(false) as PlayerDefinition;
            return playerDefinition?.ReleaseChannel;
        }

        /// <summary>
        /// Returns (package URL, SHA-256) or null when no upgrade applies, and calls CancellUpgrade
        /// on every null result. The release is picked in order: the configured channel, then
        /// "main", then the first entry. For example, "beta" missing from the manifest falls back
        /// to the "main" entry.
        /// </summary>
        private async Task<(string, string)?> ValidateManifestAsync()
        {
            var channel = await GetReleaseChannelAsync().ConfigureAwait(false) ?? "main";
            logger?.Log(LogLevel.Information, "Validating new software version on channel {Channel}", channel);

            using HttpResponseMessage infoRequest = await httpClient.GetAsync(updateUrl, cancellationTokenSource.Token);
            infoRequest.EnsureSuccessStatusCode();
            using Stream infoStream = await infoRequest.Content.ReadAsStreamAsync(cancellationTokenSource.Token);
            using StreamReader infoStreamReader = new StreamReader(infoStream);
            using var jsonTextReader = new JsonTextReader(infoStreamReader);
            var releaseList = new JsonSerializer().Deserialize<List<VersionInfo>>(jsonTextReader);

            VersionInfo release = releaseList.FirstOrDefault(c => c.Channel.Equals(channel, StringComparison.OrdinalIgnoreCase))
                ?? releaseList.FirstOrDefault(c => c.Channel.Equals("main", StringComparison.OrdinalIgnoreCase))
                ?? releaseList.FirstOrDefault();

            // Only on Windows, and only when the release names a parseable minimum version: an OS
            // version lower than that cancels the upgrade.
            if (release != null && IsWindows && release.MinimumWindowsVersion != null && Version.TryParse(release.MinimumWindowsVersion, out Version minwinversion) && GetCurrentOSVersion().CompareTo(minwinversion) < 0)
            {
                logger?.Log(LogLevel.Information, "Upgrade cancelled because the operating system is not supported");

                CancellUpgrade();
                return null;
            }

            // Versions are compared only as strings, ignoring case, so any different version,
            // older or newer, counts as an upgrade.
            if (release != null && string.Equals(currentVersion, release.Version, StringComparison.OrdinalIgnoreCase))
            {
                logger?.Log(LogLevel.Information, "Upgrade cancelled because the version is the same");

                CancellUpgrade();
                return null;
            }
            else if (release == null)
            {
                CancellUpgrade();
                return null;
            }

            logger?.Log(LogLevel.Information, "Found new version {Version}", release.Version);

            // Per-platform packages are used when a BaseUrl or any package exists. The platform
            // key is os-arch such as "win-x64" or "linux-arm64"; an unknown OS or architecture
            // adds an empty part, such as "-x64", which matches no package.
            if (!string.IsNullOrEmpty(release.BaseUrl) || release.Packages.Count > 0)
            {
                string os = IsWindows ? "win" : (IsLinux ? "linux" : null);
                string arch = IsX64 ? "x64" : (IsArm64 ? "arm64" : null);
                string packagePlatform = os + "-" + arch;
                var info = release.Packages.FirstOrDefault(p => p.Platform == packagePlatform);
                if (info == null)
                {
                    logger?.Log(LogLevel.Information, "Upgrade cancelled because there are no package for the running system type");
                    CancellUpgrade();
                    return null;
                }
                // A trailing slash on BaseUrl is trimmed so the URL gets exactly one slash before
                // the file name.
                return (release.BaseUrl?.TrimEnd('/') + "/" + info.Filename, info.Sha256sum);
            }
            else if (IsLinux)
            {
                logger?.Log(LogLevel.Information, "Upgrade cancelled because there are no package for the running system type");
                CancellUpgrade();
                return null;
            }
            else
            {
                // On other systems the release-level Url and Sha256sum are used.
                return (release.Url, release.Sha256sum);
            }
        }

        /// <summary>
        /// Resets both flags, disposes the timer, deletes the schedule file and removes every pkg_
        /// directory. Delete errors are ignored, including a temp directory that does not exist,
        /// which makes GetDirectories throw.
        /// </summary>
        private void CancellUpgrade()
        {
            upgradeScheduled = false;
            upgradeInProgress = false;

            if (timerToUpdate != null)
            {
                timerToUpdate.Dispose();
                timerToUpdate = null;
            }

            if (File.Exists(updaterScheduleFile))
            {
                File.Delete(updaterScheduleFile);
            }

            try
            {
                // Clean up temp directory in case of any errors
                foreach (string directory in Directory.GetDirectories(tempDirectoryPath, DIRECTORY_PREFIX + "*"))
                {
                    try
                    {
                        Directory.Delete(directory, true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Exceptions here reach the retry-forever policy in DoUpgradeAsync, so a failed download
        /// or hash check repeats the whole call, including this inner retry loop.
        /// </summary>
        private async Task<string> DownloadAsync(string packageUrl, string sha256sum)
        {
            try
            {
                logger?.Log(LogLevel.Information, "Downloading new version");

                // The wait is min(attempt × 5, 30) seconds: 5 s, 10 s, and 30 s from the 6th
                // attempt on.
                AsyncRetryPolicy retryPolicy = Policy.Handle<Exception>().WaitAndRetryForeverAsync(
                    retryAttempt => TimeSpan.FromSeconds(Math.Min(retryAttempt * 5, 30)), // Retry att most once every 30 seconds
                    (exception, retryCount, duration) => OnDownloadRetry?.Invoke(this, new RetryEventArgs(exception, retryCount, duration)));

                // Exactly 64 hex characters are required before the hash is used to build a
                // directory name.
                if (!Regex.IsMatch(sha256sum, "^[A-Fa-f0-9]{64}$"))
                {
                    throw new InvalidOperationException("Invalid sha256 hash: " + sha256sum);
                }
                // The directory name depends only on the hash, so a retry for the same package
                // resumes the same iclient.zip.
                string tempDirectory = Path.Combine(tempDirectoryPath, (DIRECTORY_PREFIX + HexStringToBase64(sha256sum)));
                string tempZipPath = Path.Combine(tempDirectory, "iclient.zip");

                Directory.CreateDirectory(tempDirectory);

                await (retryPolicy.ExecuteAsync(async (token) => await DownloadFileWithRetryAndResume(tempZipPath, packageUrl), cancellationTokenSource.Token));

                logger?.Log(LogLevel.Information, "Finished downloading new version");

                logger?.Log(LogLevel.Debug, "Validating new version checksum");

                using BufferedStream sourceStream = new BufferedStream(File.OpenRead(tempZipPath), 1200000);
                using SHA256 mySHA256 = SHA256.Create();

                // produces the sha256 hash
                string fileHashString = BitConverter.ToString(mySHA256.ComputeHash(sourceStream)).Replace("-", string.Empty);
                if (!string.Equals(fileHashString, sha256sum, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("Zip file hash does not match");
                }

                // Returns the directory, not the zip path; that directory is the argument
                // DoUpgradeAsync passes to the updater.
                return tempDirectory;
            }
            catch (Exception e)
            {
                logger?.Log(LogLevel.Warning, e, "Failed to download new version");
                throw;
            }
        }

        /// <summary>
        /// Overridable platform checks used by the constructor and by ValidateManifestAsync.
        /// </summary>
        protected virtual bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        protected virtual bool IsLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        protected virtual bool IsX64 => RuntimeInformation.ProcessArchitecture == Architecture.X64;

        protected virtual bool IsArm64 => RuntimeInformation.ProcessArchitecture == Architecture.Arm64;

        /// <summary>
        /// Cancelling the token ends pending retry waits, HTTP requests and the delay before the
        /// updater starts. The timer and watcher are then released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    cancellationTokenSource.Cancel();
                    timerToUpdate?.Dispose();
                    fileSystemWatcher?.Dispose();
                    timerToUpdate?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Without a manifest URL nothing is scheduled. Otherwise the default positive maxWaitTime
        /// takes the scheduled path. The work runs synchronously and a completed task is returned.
        /// </summary>
        public Task ScheduleUdateAsync(DateTimeOffset? notBefore = null)
        {
            if (string.IsNullOrEmpty(updateUrl))
            {
                logger?.Log(LogLevel.Information, "Upgrade cancelled because no url was provided");
                return Task.CompletedTask;
            }

            ScheduleUpdate(notBefore);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Compared against a release's MinimumWindowsVersion; overridable so the OS version can be
        /// supplied another way.
        /// </summary>
        protected virtual Version GetCurrentOSVersion()
        {
            return Environment.OSVersion.Version;
        }

        /// <summary>
        /// A single release entry in the update manifest, identified by its release channel.
        /// </summary>
        public class VersionInfo
        {
            public string Channel { get; set; }
            public string Version { get; set; }
            public string Sha256sum { get; set; }
            public string MinimumWindowsVersion { get; set; }
            public string Url { get; set; }
            public string BaseUrl { get; set; }
            /// <summary>
            /// Starts as an empty list, so an entry without packages and without BaseUrl uses Url
            /// and Sha256sum in ValidateManifestAsync.
            /// </summary>
            public List<PackageInfo> Packages { get; set; } = new List<PackageInfo>();
        }

        /// <summary>
        /// One downloadable package; Platform is matched exactly against keys such as "win-x64",
        /// and Filename is appended to the release BaseUrl.
        /// </summary>
        public class PackageInfo
        {
            public string Platform { get; set; }
            public string Sha256sum { get; set; }
            public string Filename { get; set; }
        }
    }
}
