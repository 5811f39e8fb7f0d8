/*
 * Runs the ffmpeg and ffprobe command-line tools through CliWrap to render video thumbnails, read
 * media metadata as JSON and convert one source into several image or video versions in a single
 * process run. All members share static state: an optional binary directory that decides which
 * executables are launched, and one in-flight download task. On Windows, DownloadBinaryAsync
 * fetches a release archive and extracts both executables when the remote version text differs
 * from the one stored beside them. Every other operation first awaits that task if one is running.
 * The conversion methods group outputs by target size and build one filter graph that splits the
 * decoded input into labelled branches, each mapped to its own output file.
 */
using CliWrap;
using CliWrap.Buffered;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.Files;
using System.IO.Compression;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;
using File = System.IO.File;

namespace Calvora.EvtaVel.BusinessLayer.FFmpeg
{
    /// <summary>
    /// Thumbnail generation is the only instance member; everything else is static and needs no
    /// instance.
    /// </summary>
    public class FFmpegWrapper : IVideoThumbnailProvider
    {
        private const string LINK_RELEASE_NUMBER = "https://www.gyan.dev/ffmpeg/builds/release-version";
        private const string LINK_RELEASE_BIN = "https://www.gyan.dev/ffmpeg/builds/ffmpeg-release-essentials.zip";

        public const string BIN_NAME = "ffmpeg";
        public const string BIN_FFPROBE_NAME = "ffprobe";

        /// <summary>
        /// Kept absolute with a single trailing separator; null means the executables are launched
        /// by bare name.
        /// </summary>
        private static string? _localBinDirectory;

        public static string? LocalBinDirectory
        {
            get => _localBinDirectory;
            // Blank or whitespace clears the directory. Otherwise the value is made absolute and
            // given exactly one trailing separator, so "C:\tools" and "C:\tools\" both become
            // "C:\tools\". Paths starting with two backslashes (network shares) are rejected with
            // an exception.
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    _localBinDirectory = null;
                    return;
                }

                var path = Path.GetFullPath(value).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!Path.IsPathRooted(path) || path.StartsWith(@"\\"))
                {
                    throw new InvalidOperationException("Invalid Local bin directory path: " + path);
                }

                _localBinDirectory = path;
            }
        }

        /// <summary>
        /// With no directory set this is just "ffmpeg", left to the process launcher to locate;
        /// otherwise it is, for example, "C:\tools\ffmpeg.exe" on Windows or "/opt/bin/ffmpeg"
        /// elsewhere.
        /// </summary>
        private static string FFmpegPath => _localBinDirectory == null ? BIN_NAME : Path.Combine(_localBinDirectory ?? "", $"{BIN_NAME}{(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ".exe" : "")}");
        private static string FFprobePath => _localBinDirectory == null ? BIN_FFPROBE_NAME : Path.Combine(_localBinDirectory ?? "", $"{BIN_FFPROBE_NAME}{(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ".exe" : "")}");
        /// <summary>
        /// Shared by every caller while a download runs; it is set under downloadLock and cleared
        /// once it finishes.
        /// </summary>
        private static Task? downloadTask;
        private static readonly object downloadLock = new object();

        /// <summary>
        /// On other platforms this completes immediately without touching the network.
        /// </summary>
        public static async Task DownloadBinaryAsync(HttpClient httpClient)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                await DownloadWindowsBinaryAsync(httpClient).ConfigureAwait(false);
            }
        }

        private static async Task DownloadWindowsBinaryAsync(HttpClient httpClient)
        {
            // The lock only guards creating or reading the task. Awaiting happens outside it, so
            // concurrent callers share one download instead of each starting their own.
            Task task;
            lock (downloadLock)
            {
            if (downloadTask == null)
            {
                downloadTask = Task.Run(async () =>
                {
                    try
                    {
                        // The version text is compared verbatim with the stored copy. A failed
                        // request ends the task without error and leaves existing binaries
                        // untouched.
                        using var requestBuildNumber = await httpClient.GetAsync(LINK_RELEASE_NUMBER).ConfigureAwait(false);
                        if (!requestBuildNumber.IsSuccessStatusCode) return;
                        var remoteVersion = await requestBuildNumber.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // The version marker sits beside the ffmpeg executable, for example
                        // "C:\tools\ffmpeg.exe.version.txt".
                        var localVersionPath = FFmpegPath + ".version.txt";
                        var localVersion = "";
                        if (File.Exists(localVersionPath)) localVersion = File.ReadAllText(localVersionPath);
                        if (remoteVersion == localVersion && File.Exists(FFmpegPath))
                        {
                            return;
                        }

                        // GetTempFileName creates an empty file, which is why it is opened with
                        // FileMode.Open. The finally block removes it whether extraction succeeds
                        // or throws.
                        var tempFile = Path.GetTempFileName();
                        try
                        {
                            using (var localFile = File.Open(tempFile, FileMode.Open, FileAccess.Write, FileShare.None))
                            {
                                // ResponseHeadersRead lets the archive body stream straight to
                                // disk instead of being buffered in memory first.
                                using var request = await httpClient.GetAsync(LINK_RELEASE_BIN, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
                                if (!request.IsSuccessStatusCode) return;
                                var stream = await request.Content.ReadAsStreamAsync().ConfigureAwait(false);
                                await stream.CopyToAsync(localFile).ConfigureAwait(false);
                            }
                            using (var zipStream = ZipFile.OpenRead(tempFile))
                            {
                                // Entries are matched by file name alone, so the folder layout
                                // inside the archive does not matter. First throws if either
                                // executable is absent, which fails the download task.
                                var zipFileEntry = zipStream.Entries.First(e => e.Name == "ffmpeg.exe");
                                if (File.Exists(FFmpegPath)) File.Delete(FFmpegPath);
                                using var zipEntryStream = zipFileEntry.Open();
                                using var localFile = File.Open(FFmpegPath, FileMode.Create, FileAccess.Write, FileShare.None);
                                await zipEntryStream.CopyToAsync(localFile).ConfigureAwait(false);
                                zipFileEntry = zipStream.Entries.First(e => e.Name == "ffprobe.exe");
                                if (File.Exists(FFprobePath)) File.Delete(FFprobePath);
                                using var zipEntryStream2 = zipFileEntry.Open();
                                using var localFile2 = File.Open(FFprobePath, FileMode.Create, FileAccess.Write, FileShare.None);
                                await zipEntryStream2.CopyToAsync(localFile2).ConfigureAwait(false);
                                // Written only after both executables are extracted, so an
                                // interrupted run leaves the old marker and the next call
                                // downloads again.
                                File.WriteAllText(localVersionPath, remoteVersion);
                            }
                        }
                        finally
                        {
                            File.Delete(tempFile);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                });
            }
            task = downloadTask;
            }
            try
            {
                // Exceptions from the HTTP requests or the extraction surface here for every
                // caller awaiting the shared task.
                await task.ConfigureAwait(false);
            }
            finally
            {
                // Clears the shared task only if it is still the one awaited here. A later call
                // therefore re-checks the remote version, and a failed download can be retried; a
                // newer task set meanwhile is left intact.
                Interlocked.CompareExchange(ref downloadTask, null, task);
            }
        }

        /// <summary>
        /// The returned stream holds the PNG bytes, rewound to position 0, and is owned by the
        /// caller. On failure it is disposed and the exception is rethrown.
        /// </summary>
        public async Task<Stream> GetThumbnailAsync(string pathOrUrl, TimeSpan timestamp, int maxWidth, int maxHeight, CancellationToken cancellationToken = default)
        {
            // Waits for a running download so ffmpeg is not started while its executable is being
            // replaced.
            if (downloadTask != null)
            {
                await (downloadTask ?? Task.CompletedTask).ConfigureAwait(false);
            }
            var stream = new MemoryStream();
            try
            {
                await Cli.Wrap(FFmpegPath)
                    .WithArguments(a =>
                    {
                        // Placing -ss before -i seeks the input before decoding. The hh\:mm\:ss
                        // format drops fractions and days, so 1:02:03.7 becomes "01:02:03" and a
                        // 26-hour timestamp becomes "02:00:00".
                        a.Add("-loglevel").Add("error").Add("-hide_banner")
                             .Add("-ss").Add(timestamp.ToString(@"hh\:mm\:ss"))
                             .Add("-i");
                        a.Add(pathOrUrl);
                        a.Add("-vframes").Add("1");
                        // Scaling applies only when both limits are positive.
                        // force_original_aspect_ratio=decrease fits the frame inside the box, so a
                        // 1920x1080 frame with 320x320 limits becomes 320x180.
                        if (maxHeight > 0 && maxWidth > 0)
                        {
                            a.Add("-vf").Add($"scale=w={maxWidth}:h={maxHeight}:force_original_aspect_ratio=decrease");
                        }
                        // Encodes one PNG frame and writes it to standard output ("-"), which is
                        // piped into the memory stream.
                        a.Add("-c:v").Add("png").Add("-f").Add("image2").Add("-");
                    })
                    .WithStandardOutputPipe(PipeTarget.ToStream(stream))
                    .WithValidation(CommandResultValidation.ZeroExitCode)
                    .ExecuteAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                stream.Dispose();
                throw;
            }
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Reads container and stream metadata as JSON; a nonzero ffprobe exit throws through
        /// CliWrap's validation. With includeFrames, -count_frames makes ffprobe decode every frame
        /// to count them, so the run takes longer for longer media.
        /// </summary>
        public static async Task<FFprobeInfo> GetInfo(string path, bool includeFrames = false, CancellationToken cancellationToken = default)
        {
            if (downloadTask != null)
            {
                await (downloadTask ?? Task.CompletedTask).ConfigureAwait(false);
            }
            var result = await Cli.Wrap(FFprobePath)
                    .WithArguments(a =>
                    {
                        a.Add("-v").Add("quiet").Add("-print_format").Add("json").Add("-show_format").Add("-show_streams");
                        if (includeFrames) a.Add("-count_frames");
                        a.Add(path);
                    })
                    .WithValidation(CommandResultValidation.ZeroExitCode)
                    .ExecuteBufferedAsync(cancellationToken).ConfigureAwait(false);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<FFprobeInfo>(result.StandardOutput)!;
        }
        /// <summary>
        /// The stream must support Length and Position. It is piped to ffprobe's standard input and
        /// rewound after its header is sniffed, so ffprobe receives it from the start.
        /// </summary>
        public static async Task<FFprobeInfo> GetInfo(Stream stream, bool includeFrames = false, CancellationToken cancellationToken = default)
        {
            if (downloadTask != null)
            {
                await (downloadTask ?? Task.CompletedTask).ConfigureAwait(false);
            }

            string? format = null;
            // Streams shorter than four bytes skip sniffing. The gif_pipe test needs only four
            // bytes, while the jpeg_pipe test needs eight and runs only when the stream is longer
            // than seven.
            if (stream.Length >= 4)
            {
                var b = new byte[stream.Length > 7 ? 8 : 4];
                await stream.ReadAsync(b).ConfigureAwait(false);
                // When a signature matches, the matching pipe demuxer is forced with -f; otherwise
                // ffprobe detects the format itself from the piped data.
                if (b[0] == 0x47 && b[1] == 0x49 && b[2] == 0x46 && b[3] == 0x38)
                {
                    format = "gif_pipe";
                }
                else if (b.Length > 7 && b[0] == 0xff && b[1] == 0xd8 && b[2] == 0xff && b[3] == 0xe0 && b[6] == 0x4a && b[7] == 0x46)
                {
                    format = "jpeg_pipe";
                }
                stream.Position = 0;
            }
            var result = await Cli.Wrap(FFprobePath)
                    .WithArguments(a =>
                    {
                        a.Add("-v").Add("quiet").Add("-print_format").Add("json").Add("-show_format").Add("-show_streams");
                        if (includeFrames) a.Add("-count_frames");
                        if (format != null)
                        {
                            a.Add("-f");
                            a.Add(format);
                        }
                        a.Add("-");
                    })
                    .WithStandardInputPipe(PipeSource.FromStream(stream))
                    .WithValidation(CommandResultValidation.None)
                    .ExecuteBufferedAsync(cancellationToken).ConfigureAwait(false);
            // Validation is turned off above so the exit code can be checked here and both output
            // texts carried in the exception.
            if (result.ExitCode != 0)
            {
                throw new InvalidOperationException($"FFprobe has exited with code {result.ExitCode}. Standard output: ${result.StandardOutput}. Standard error: {result.StandardError}");
            }
            return Newtonsoft.Json.JsonConvert.DeserializeObject<FFprobeInfo>(result.StandardOutput)!;
        }

        /// <summary>
        /// Writes every requested image version in one ffmpeg run. Each key of outputs is an output
        /// path, and its value supplies size, MIME type, frame rate and the lossless flag; -y
        /// overwrites existing files.
        /// </summary>
        public static async Task ConvertImagesVersionsAsync(string pathOrUrl, FileGroupVersion sourceVersion, Dictionary<string, FileGroupVersion> outputs, CancellationToken cancellationToken = default)
        {
            if (downloadTask != null)
            {
                await (downloadTask ?? Task.CompletedTask).ConfigureAwait(false);
            }

            await Cli.Wrap(FFmpegPath)
                .WithArguments(a =>
                {
                    a.Add("-loglevel").Add("error").Add("-hide_banner").Add("-y").Add("-i");
                    a.Add(pathOrUrl);
                    a.Add("-filter_complex");
                    // Outputs are grouped by target size so each distinct size is scaled once and
                    // then split among the outputs sharing it. The labels g0, g1 and so on name
                    // the groups in enumeration order.
                    var entryByCrop = new Dictionary<string, IGrouping<(int? Width, int? Height), KeyValuePair<string, FileGroupVersion>>>();
                    var ni = 0;
                    foreach (var o in outputs.GroupBy(o => (o.Value.Width, o.Value.Height)))
                    {
                        entryByCrop.Add($"g{ni}", o);
                        ni++;
                    }
                    // For example, with outputs a and b at 100x100 and c at 50x50 from a 200x200
                    // source, the graph becomes
                    // "split=2[g0][g1];[g0]scale=100:100,split=2[g0_0][g0_1];[g1]scale=50:50,split=1[g1_0]".
                    var graphInput = new StringBuilder($"split={entryByCrop.Count}");
                    foreach (var entry in entryByCrop.Keys)
                    {
                        graphInput.Append($"[{entry}]");
                    }
                    graphInput.Append(';');
                    foreach (var entry in entryByCrop)
                    {
                        graphInput.Append($"[{entry.Key}]");
                        // A group at the source size skips scaling. For pal8 sources the scaled
                        // frames are converted back to pal8 before splitting.
                        if (entry.Value.Key.Width != sourceVersion.Width || entry.Value.Key.Height != sourceVersion.Height)
                        {
                            graphInput.Append($"scale={entry.Value.Key.Width}:{entry.Value.Key.Height}");
                            if (sourceVersion.PixelFormat == "pal8")
                            {
                                graphInput.Append(",format=pal8");
                            }
                            graphInput.Append(',');
                        }
                        graphInput.Append($"split={entry.Value.Count()}");
                        for (var i = 0; i < entry.Value.Count(); i++)
                        {
                            graphInput.Append($"[{entry.Key}_{i}]");
                        }
                        graphInput.Append(';');
                    }
                    // Strips the trailing separator left by the last group.
                    a.Add(graphInput.ToString().TrimEnd(';'));
                    foreach (var entry in entryByCrop)
                    {
                        // Count() and ElementAt(i) enumerate the group in the same order, so
                        // output i of group gN is mapped from label gN_i.
                        for (var i = 0; i < entry.Value.Count(); i++)
                        {
                            var output = entry.Value.ElementAt(i);
                            a
                                .Add("-map").Add($"[{entry.Key}_{i}]");
                            // Outputs with a frame rate are animated. APNG uses -plays 0 and the
                            // other formats use -loop 0, both meaning repeat forever; outputs
                            // without a frame rate keep a single frame.
                            if (output.Value.Framerate.HasValue && output.Value.MimeType == "image/apng")
                            {
                                a.Add("-plays").Add("0");
                            }
                            else if (output.Value.Framerate.HasValue)
                            {

                                a.Add("-loop").Add("0");
                            }
                            else
                            {
                                a.Add("-frames").Add("1");
                            }
                            // Encoder options depend on type: WebP is lossless or quality 90,
                            // lossless JPEG XL uses distance 0, and PNG and APNG use mixed
                            // prediction. Other combinations keep encoder defaults.
                            if (output.Value.MimeType == "image/webp" && output.Value.IsLossless)
                            {
                                a.Add("-lossless").Add("1");
                            }
                            else if (output.Value.MimeType == "image/webp" && !output.Value.IsLossless)
                            {
                                a.Add("-quality").Add("90");
                            }
                            else if (output.Value.MimeType == "image/jxl" && output.Value.IsLossless)
                            {
                                a.Add("-distance").Add("0");
                            }
                            else if (output.Value.MimeType == "image/png" || output.Value.MimeType == "image/apng")
                            {
                                a.Add("-pred").Add("mixed");
                            }
                            // -update 1 lets the image2 muxer write a single file to the given
                            // name instead of expecting a numbered sequence pattern.
                            a
                                .Add("-update").Add("1");

                            // A MIME type outside these cases adds no -f, so ffmpeg picks the
                            // muxer from the output file name.
                            switch (output.Value.MimeType)
                            {
                                case "image/apng":
                                    a.Add("-f").Add($"apng");
                                    break;
                                case "image/png":
                                    a.Add("-f").Add("image2").Add("-c").Add("png");
                                    break;
                                case "image/webp":
                                    a.Add("-f").Add("webp");
                                    break;
                                case "image/jpeg":
                                    a.Add("-f").Add("mjpeg");
                                    break;
                                case "image/jxl":
                                    a.Add("-f").Add($"image2").Add("-c").Add("libjxl");
                                    break;
                            }
                            a.Add(output.Key);
                        }
                    }
                })
                .WithValidation(CommandResultValidation.ZeroExitCode)
                .ExecuteBufferedAsync(cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// Produces video versions, optional PNG stills and their audio in one ffmpeg run limited
        /// to six threads. duration, in seconds, is used only to place still frames. Validation is
        /// off so a nonzero exit can be reported with both outputs.
        /// </summary>
        public static async Task ConvertVideosVersionsAsync(string pathOrUrl, FileGroupVersion sourceVersion, Dictionary<string, FileGroupVersion> outputs, double? duration = null, CancellationToken cancellationToken = default)
        {
            if (downloadTask != null)
            {
                await (downloadTask ?? Task.CompletedTask).ConfigureAwait(false);
            }

            var result = await Cli.Wrap(FFmpegPath)
                .WithArguments(a =>
                {
                    // Still positions are fractions of the duration and must lie strictly between
                    // 0 and this value.
                    var endPosition = 1;
                    a.Add("-loglevel").Add("error").Add("-hide_banner").Add("-y")
                        .Add("-threads").Add("6")
                        .Add("-i");
                    a.Add(pathOrUrl);
                    a.Add("-filter_complex");
                    var entryByCrop = new Dictionary<string, IGrouping<(int? Width, int? Height), KeyValuePair<string, FileGroupVersion>>>();
                    var ni = 0;
                    foreach (var o in outputs.GroupBy(o => (o.Value.Width, o.Value.Height)))
                    {
                        entryByCrop.Add($"g{ni}", o);
                        ni++;
                    }
                    var cnt = 0;
                    var graphInput = new StringBuilder($"split={entryByCrop.Count}");
                    foreach (var entry in entryByCrop.Keys)
                    {
                        graphInput.Append($"[{entry}]");
                    }
                    graphInput.Append(';');
                    // Audio is split once for each output that has channels, producing a_0, a_1
                    // and so on. The asplit has no input label, so ffmpeg feeds it from the
                    // input's audio. It is added only when the source reports audio channels.
                    if ((sourceVersion.AudioChannels ?? 0) > 0)
                    {
                        graphInput.Append($"asplit={outputs.Count(cs => (cs.Value.AudioChannels ?? 0) > 0)}");
                        for (var i = 0; i < outputs.Count(cs => (cs.Value.AudioChannels ?? 0) > 0); i++)
                        {
                            graphInput.Append($"[a_{i}]");
                        }
                        graphInput.Append(';');
                    }
                    foreach (var entry in entryByCrop)
                    {
                        graphInput.Append($"[{entry.Key}]");
                        // Scaling happens only when a target dimension is set and differs from the
                        // source. A missing dimension becomes -2, which keeps the aspect ratio
                        // with an even result; width 640 with no height from 1920x1080 gives
                        // 640x360.
                        if ((entry.Value.Key.Width.HasValue && entry.Value.Key.Width != sourceVersion.Width) || (entry.Value.Key.Height.HasValue && entry.Value.Key.Height != sourceVersion.Height))
                        {
                            graphInput.Append($"scale={entry.Value.Key.Width ?? -2}:{entry.Value.Key.Height ?? -2}");
                            graphInput.Append(',');
                        }
                        // Odd target dimensions lose one pixel so the encoded frame size is even;
                        // a 101x100 target adds "crop=in_w-1:in_h,".
                        if ((entry.Value.Key.Width ?? 0) % 2 != 0 || (entry.Value.Key.Height ?? 0) % 2 != 0)
                        {
                            graphInput.Append($"crop=in_w{((entry.Value.Key.Width ?? 0) % 2 != 0 ? "-1" : "")}:in_h{((entry.Value.Key.Height ?? 0) % 2 != 0 ? "-1" : "")},");
                        }
                        graphInput.Append($"split={entry.Value.Count()}");
                        for (var i = 0; i < entry.Value.Count(); i++)
                        {
                            graphInput.Append($"[{entry.Key}_{i}]");
                        }
                        graphInput.Append(';');
                    }
                    a.Add(graphInput.ToString().TrimEnd(';'));
                    foreach (var entry in entryByCrop)
                    {
                        for (var i = 0; i < entry.Value.Count(); i++)
                        {
                            var output = entry.Value.ElementAt(i);
                            a
                                .Add("-map").Add($"[{entry.Key}_{i}]");

                            // Each output with audio takes the next a_N label and gets AAC
                            // encoding with its own bitrate, sample rate and channel count.
                            if ((output.Value.AudioChannels ?? 0) > 0)
                            {
                                a
                                    .Add("-map").Add($"[a_{cnt}]");
                                cnt++;
                                a
                                     .Add("-c:a").Add("aac")
                                     .Add("-b:a").Add(output.Value.AudioBitrate)
                                     .Add("-ar").Add(output.Value.AudioSamplerate)
                                     .Add("-ac").Add(output.Value.AudioChannels);
                            }
                            // Frame rates inside narrow bands around the NTSC rates become exact
                            // fractions, so 29.97 becomes 30000/1001. Other rates use the
                            // invariant culture, so 25.5 stays "25.5" in any locale. -fps_mode cfr
                            // keeps a constant rate by duplicating or dropping frames.
                            if (output.Value.Framerate != null)
                            {
                                var fps = output.Value.Framerate.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                if (output.Value.Framerate.Value < 29.98M && output.Value.Framerate.Value >= 29.97M)
                                {
                                    fps = "30000/1001";
                                }
                                if (output.Value.Framerate.Value < 23.977M && output.Value.Framerate.Value >= 23.976M)
                                {
                                    fps = "24000/1001";
                                }
                                if (output.Value.Framerate.Value < 59.941M && output.Value.Framerate.Value >= 59.94M)
                                {
                                    fps = "60000/1001";
                                }
                                a.Add("-fps_mode").Add("cfr")
                                .Add("-r").Add(fps);
                            }
                            // Names ending in _hd_low.mp4 get H.264 main at CRF 25, and PNG
                            // outputs become a single still frame. Everything else gets H.265 at
                            // CRF 21, using the main10 profile when the pixel format name ends in
                            // "10".
                            if (output.Value.Name.EndsWith("_hd_low.mp4"))
                            {
                                a.Add("-c:v").Add("libx264")
                                    .Add("-preset").Add("medium")
                                    .Add("-crf").Add("25")
                                    .Add("-profile:v").Add("main");
                            }
                            else if (output.Value.MimeType == "image/png")
                            {
                                a
                                    .Add("-pred").Add("mixed")
                                    .Add("-update").Add("1")
                                    .Add("-frames:v").Add("1");
                                // As an output option, -ss makes ffmpeg decode and discard frames
                                // until that time. With a 120-second duration and PositionPercent
                                // 0.25, the still is taken at 30.
                                if (output.Value.PositionPercent > 0 && output.Value.PositionPercent < endPosition && duration != null)
                                {
                                    a.Add("-ss").Add(Math.Round((decimal)duration.Value * output.Value.PositionPercent!.Value));
                                }
                            }
                            else
                            {
                                a.Add("-c:v").Add("libx265")
                                    .Add("-preset").Add("medium")
                                    .Add("-crf").Add("21")
                                    .Add("-profile:v").Add(output.Value.PixelFormat.EndsWith("10") ? "main10" : "main");

                            }
                            // Subtitle and data streams are dropped from every output.
                            a.Add("-sn").Add("-dn");
                            a.Add("-pix_fmt").Add(output.Value.PixelFormat);
                            if (output.Value.MimeType == "video/mp4")
                            {
                                // faststart moves the MP4 index to the front of the file so
                                // playback can begin before the whole file is read.
                                a.Add("-movflags").Add("faststart");
                            }
                            a.Add(output.Key);
                        }
                    }
                })
                .WithValidation(CommandResultValidation.None)
                .ExecuteBufferedAsync(cancellationToken).ConfigureAwait(false);
            if (result.ExitCode != 0)
            {
                throw new InvalidOperationException($"Failed to convert file using ffmpeg, process exited with code {result.ExitCode}.{Environment.NewLine}Standard output:{Environment.NewLine}{result.StandardOutput}{Environment.NewLine}Standard error:{Environment.NewLine}{result.StandardError}");
            }
        }
    }
}
