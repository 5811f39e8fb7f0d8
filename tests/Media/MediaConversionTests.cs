/*
 * Media tests that need ffmpeg on the path and NetVips. MakeWithFFmpeg renders synthetic clips and
 * images from lavfi test sources into a per-instance temp folder. The tests pass those files
 * through FFmpegVideoConverter, FFmpegWrapper or LibVipsImageConverter and inspect the outputs
 * with GetInfo or NetVips. They cover version planning and conversion, pixel-format limits,
 * failure reporting, thumbnail fitting, animated and still webp versions, and scaling to size
 * limits.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.FFmpeg;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.Files;
using Xunit;
using File = System.IO.File;

namespace Program.Tests.Media
{
    public class MediaConversionTests : IDisposable
    {
        /// <summary>
        /// Generated inputs and converted outputs all go here, and Dispose removes them.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("media-tests").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        /// <summary>
        /// Puts "-loglevel error -y" first and the output path last, so callers pass only input and
        /// encoding options, and an existing file in the folder is overwritten. Stderr is read to
        /// the end before WaitForExit so a full pipe cannot block ffmpeg, and that text becomes the
        /// assert message on a nonzero exit.
        /// </summary>
        private string MakeWithFFmpeg(string name, params string[] arguments)
        {
            var path = Path.Combine(dir, name);
            var start = new ProcessStartInfo("ffmpeg") { RedirectStandardError = true };
            foreach (var a in new[] { "-loglevel", "error", "-y" }.Concat(arguments).Append(path)) start.ArgumentList.Add(a);
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, error);
            return path;
        }

        [Fact]
        public async Task FFmpeg_converter_makes_the_planned_video_versions_and_thumbnails_of_an_uploaded_clip()
        {
            // One second of a 160x120 test pattern at 10 fps with a sine tone, encoded as yuv420p
            // video with AAC audio.
            var clip = MakeWithFFmpeg("clip.mp4", "-f", "lavfi", "-i", "testsrc=duration=1:size=160x120:rate=10",
                "-f", "lavfi", "-i", "sine=duration=1", "-pix_fmt", "yuv420p", "-c:a", "aac");

            // As the upload does: probe the source, plan the versions from it, then convert.
            var info = await FFmpegWrapper.GetInfo(clip);
            var video = info.FirstVideoStream;
            // Parsed with the invariant culture so the decimal point in the probe's duration works
            // under any locale.
            var duration = double.Parse(info.format.duration, CultureInfo.InvariantCulture);
            var fileGroup = new FileGroup { Guid = Guid.NewGuid() };
            fileGroup.Versions.Add(new FileGroupVersion
            {
                IsOriginal = true, Name = "original.mp4", MimeType = "video/mp4", Width = video.width, Height = video.height,
                PixelFormat = video.pix_fmt, AudioChannels = (byte)info.FirstAudioStream.channels
            });
            var converter = new FFmpegVideoConverter(dir);
            // 10 is the clip's frame rate and 8 its bit depth; compare the 12 passed for the
            // 12-bit source below.
            converter.PrepareVersions(fileGroup, new Size(video.width, video.height), 10, 8, TimeSpan.FromSeconds(duration),
                (byte)info.FirstAudioStream.channels, int.Parse(info.FirstAudioStream.sample_rate));

            var status = await converter.StartConversionAsync(clip, fileGroup, duration);

            Assert.True(status.IsDone);
            var hd = await FFmpegWrapper.GetInfo(Path.Combine(dir, FFmpegVideoConverter.HD_VERSION_NAME));
            // The HD version keeps the 160x120 source size and is encoded as HEVC with AAC audio.
            Assert.Equal(("hevc", 160, 120), (hd.FirstVideoStream.codec_name, hd.FirstVideoStream.width, hd.FirstVideoStream.height));
            Assert.Equal("aac", hd.FirstAudioStream.codec_name);
            var low = await FFmpegWrapper.GetInfo(Path.Combine(dir, FFmpegVideoConverter.HD_LOW_VERSION_NAME));
            // A codecs string starting with "avc1.4d" means H.264 Main profile.
            Assert.StartsWith("avc1.4d", low.FirstVideoStream.GetCodecsInfo());
            // A 160x120 source gets no UHD file.
            Assert.False(File.Exists(Path.Combine(dir, FFmpegVideoConverter.UHD_VERSION_NAME)));
            var thumbnail = await FFmpegWrapper.GetInfo(Path.Combine(dir, "thumbnail-10.png"));
            // The thumbnail keeps the source width of 160.
            Assert.Equal(("png", 160), (thumbnail.FirstVideoStream.codec_name, thumbnail.FirstVideoStream.width));
        }

        [Fact]
        public void FFmpeg_converter_keeps_a_12_bit_uhd_source_within_the_default_10_bit_limit()
        {
            // A 3840x2160, 25 fps, 12-bit source, for an account group whose maximum video
            // resolution is 3840, so the UHD version is planned.
            var versions = new FFmpegVideoConverter(dir).PrepareVersions(new FileGroup(), new Size(3840, 2160), 25, 12, TimeSpan.FromSeconds(1),
                2, 48000, new Calvora.Common.AccountGroup { MaximumVideoResolution = 3840 });

            // The 12-bit source is planned down to 10-bit 4:2:0.
            Assert.Equal("yuv420p10", versions.Single(v => v.Name == FFmpegVideoConverter.UHD_VERSION_NAME).PixelFormat);
        }

        [Fact]
        public async Task FFmpeg_failure_is_reported_with_its_error_output()
        {
            // One planned output, keyed by its target path.
            var outputs = new System.Collections.Generic.Dictionary<string, FileGroupVersion>
            {
                [Path.Combine(dir, "ff_hd.mp4")] = new FileGroupVersion { Name = "ff_hd.mp4", MimeType = "video/mp4", PixelFormat = "yuv420p" }
            };

            // The input file does not exist, so ffmpeg fails; the wrapper throws, and its message
            // carries ffmpeg's error text naming the file.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                FFmpegWrapper.ConvertVideosVersionsAsync(Path.Combine(dir, "missing.mp4"), new FileGroupVersion(), outputs));

            Assert.Contains("missing.mp4", error.Message);
        }

        [Fact]
        public async Task Video_thumbnail_is_a_png_fitted_in_the_requested_box()
        {
            var clip = MakeWithFFmpeg("clip.mp4", "-f", "lavfi", "-i", "testsrc=duration=1:size=160x120:rate=10", "-pix_fmt", "yuv420p");

            using var thumbnail = await new FFmpegWrapper().GetThumbnailAsync(clip, TimeSpan.Zero, 80, 80);

            var info = await FFmpegWrapper.GetInfo(thumbnail);
            // Fitting 160x120 into an 80x80 box scales both sides by 0.5, giving 80x60, so the
            // aspect ratio is kept.
            Assert.Equal(("png", 80, 60), (info.FirstVideoStream.codec_name, info.FirstVideoStream.width, info.FirstVideoStream.height));
        }

        [Fact]
        public async Task LibVips_converter_makes_the_planned_webp_versions_of_an_uploaded_image()
        {
            var image = MakeWithFFmpeg("image.png", "-f", "lavfi", "-i", "testsrc=size=400x300", "-frames:v", "1");
            var fileGroup = new FileGroup { Guid = Guid.NewGuid() };
            var source = new FileGroupVersion
            {
                IsOriginal = true, Name = "original.png", MimeType = "image/png", Width = 400, Height = 300, PixelFormat = "rgb24",
                Bytes = new FileInfo(image).Length
            };
            fileGroup.Versions.Add(source);

            var planned = ImageConverterUtils.PrepareVersions(fileGroup, source);
            // Each planned version is written under its own name in the temp folder.
            var converted = await LibVipsImageConverter.ConvertVersions(image, source, planned, v => Path.Combine(dir, v.Name));

            Assert.Contains(converted, v => v.Name == "fullsize_lossless.webp");
            var thumbnail = converted.First(v => v.Name.StartsWith("thumbnail"));
            using var written = NetVips.Image.NewFromFile(Path.Combine(dir, thumbnail.Name));
            // The 400x300 source gives a 320x240 thumbnail, keeping the 4:3 ratio.
            Assert.Equal((320, 240), (written.Width, written.Height));
            // The returned version's Bytes must match the size of the file actually written.
            Assert.Equal(new FileInfo(Path.Combine(dir, thumbnail.Name)).Length, thumbnail.Bytes);
        }

        [Fact]
        public async Task Animated_image_versions_are_made_by_ffmpeg_and_still_thumbnails_by_libvips()
        {
            // One second at 10 fps gives a 10-frame GIF.
            var image = MakeWithFFmpeg("image.gif", "-f", "lavfi", "-i", "testsrc=duration=1:size=400x300:rate=10");
            var fileGroup = new FileGroup { Guid = Guid.NewGuid() };
            var source = new FileGroupVersion
            {
                IsOriginal = true, Name = "original.gif", MimeType = "image/gif", Width = 400, Height = 300, PixelFormat = "pal8",
                Framerate = 10, Bytes = new FileInfo(image).Length
            };
            fileGroup.Versions.Add(source);

            var planned = ImageConverterUtils.PrepareVersions(fileGroup, source);
            var converted = await LibVipsImageConverter.ConvertVersions(image, source, planned, v => Path.Combine(dir, v.Name));

            var animated = File.ReadAllText(Path.Combine(dir, "fullsize_lossy.webp"));
            // Animated WebP files carry an ANIM chunk in their RIFF container, so finding it in
            // the raw bytes shows the full-size version kept the animation.
            Assert.Contains("ANIM", animated);
            // A null Framerate marks the thumbnail as a still image.
            Assert.Contains(converted, v => v.Name == "thumbnail_lossy.webp" && v.Framerate == null);
        }

        [Fact]
        public async Task LibVips_converter_scales_a_stream_down_to_fit_the_limits()
        {
            var image = MakeWithFFmpeg("image.png", "-f", "lavfi", "-i", "testsrc=size=800x600", "-frames:v", "1");
            using var input = File.OpenRead(image);
            using var output = new MemoryStream();

            // An 800x600 source under a 400x400 limit is bound by width: a 0.5 scale gives
            // 400x300.
            var size = await new LibVipsImageConverter().ConvertFileAsync(input, output, "png", 400, 400, 100);

            Assert.Equal((400, 300), size);
            output.Position = 0;
            using var written = NetVips.Image.NewFromStream(output);
            Assert.Equal((400, 300), (written.Width, written.Height));
        }

        [Fact]
        public async Task LibVips_converter_fits_a_landscape_image_under_a_tighter_height_limit()
        {
            var image = MakeWithFFmpeg("image.png", "-f", "lavfi", "-i", "testsrc=size=800x600", "-frames:v", "1");
            using var input = File.OpenRead(image);

            // Under a 1000x300 limit the height binds instead: 600 to 300 is 0.5, so the width
            // becomes 400.
            var size = await new LibVipsImageConverter().ConvertFileAsync(input, new MemoryStream(), "png", 1000, 300, 100);

            Assert.Equal((400, 300), size);
        }
    }
}
