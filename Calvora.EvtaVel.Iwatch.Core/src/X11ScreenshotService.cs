/*
 * Builds an ffmpeg x11grab command line from the optional region and the format details, then runs
 * ffmpeg and buffers the one encoded frame it writes to standard output in a memory stream.
 * Standard error is read only to report a failed run, which is raised as an exception.
 */
using System.Diagnostics;
using System.Drawing;

namespace Calvora.EvtaVel.Iwatch.Core
{
    /// <summary>
    /// Captures the X11 screen named by DISPLAY (the player's session) with ffmpeg's x11grab, one
    /// frame of the given region, scaled by ResizePercent and encoded in the requested format.
    /// </summary>
    public class X11ScreenshotService : IScreenshotService
    {
        public async Task<Stream> Capture(ImageFormatDetails format, Rectangle? position = null)
        {
            var info = new ProcessStartInfo("ffmpeg") { RedirectStandardOutput = true, RedirectStandardError = true };
            // Falls back to ":0" when DISPLAY is unset.
            var display = Environment.GetEnvironmentVariable("DISPLAY") ?? ":0";
            var arguments = new List<string> { "-hide_banner", "-loglevel", "error", "-f", "x11grab" };
            if (position is Rectangle region)
            {
                // A 640x480 region at (100, 50) grabs "-video_size 640x480 -i :0+100,50".
                arguments.AddRange(["-video_size", $"{region.Width}x{region.Height}", "-i", $"{display}+{region.X},{region.Y}"]);
            }
            else
            {
                arguments.AddRange(["-i", display]);
            }

            arguments.AddRange(["-frames:v", "1"]);
            // Only 1 to 99 rescales: 50 gives "scale=iw*50/100:-1", where -1 keeps the aspect
            // ratio. Zero, 100 or more keeps full size.
            if (format.ResizePercent > 0 && format.ResizePercent < 100)
            {
                arguments.AddRange(["-vf", $"scale=iw*{format.ResizePercent}/100:-1"]);
            }

            // Quality 100 gives JPEG's best scale value (2), 0 its worst (31).
            arguments.AddRange(format.ImageFormat switch
            {
                ImageFormat.PNG => ["-c:v", "png"],
                ImageFormat.WEBP => ["-c:v", "libwebp", "-quality", $"{format.Quality}"],
                _ => ["-c:v", "mjpeg", "-q:v", $"{31 - format.Quality * 29 / 100}"]
            });
            // image2 output to pipe:1 sends the frame to standard output and not to a file.
            arguments.AddRange(["-f", "image2", "pipe:1"]);
            arguments.ForEach(info.ArgumentList.Add);

            using var process = Process.Start(info)!;
            // Standard error is drained while standard output is copied, so a full error pipe
            // cannot stall ffmpeg and block the copy.
            var error = process.StandardError.ReadToEndAsync();
            var image = new MemoryStream();
            await process.StandardOutput.BaseStream.CopyToAsync(image).ConfigureAwait(false);
            // Waits for exit only after standard output reaches its end, so the exit code is
            // available.
            await process.WaitForExitAsync().ConfigureAwait(false);
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"ffmpeg exited with {process.ExitCode}: {await error.ConfigureAwait(false)}");
            }

            // Rewinds the buffer so the caller reads the image from its start.
            image.Position = 0;
            return image;
        }
    }
}
