/*
 * Plans and runs FFmpeg video conversions. PrepareVersions turns a source's probed size, frame
 * rate, bit depth and audio layout into planned FileGroupVersion records: an optional UHD MP4, two
 * HD MP4s and two PNG thumbnails. Its limits come from an optional AccountGroup, falling back to
 * VideoConversionDefaultOptions, and it appends the records to the file group.
 * StartConversionAsync later reads the planned records back from the group and maps each to a file
 * under outputPath. It hands them to FFmpegWrapper together with the group's source version, so
 * the group must already hold those entries and a source version.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.FFmpeg;
using Calvora.EvtaVel.Files;
using Microsoft.EntityFrameworkCore;

#endregion

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion;

public class FFmpegVideoConverter : IVideoConverter
{
    public const string UHD_VERSION_NAME = "ff_uhd.mp4";
    public const string HD_VERSION_NAME = "ff_hd.mp4";
    public const string HD_LOW_VERSION_NAME = "ff_hd_low.mp4";
    /// <summary>
    /// Directory that each planned version's Name is combined with to form its output file path.
    /// </summary>
    private readonly string outputPath;

    public FFmpegVideoConverter(string outputPath)
    {
        this.outputPath = outputPath;
    }
    
    public List<FileGroupVersion> PrepareVersions(FileGroup fileGroup, Size dimensions, decimal frameRate, byte bitDepth, TimeSpan duration,
        byte audioChannels, int audioSampleRate, AccountGroup? accountGroup = null)
    {
        var versions = new List<FileGroupVersion>();
        // A reported depth of 0 is treated as 8-bit, which selects yuv420p for the UHD version.
        if (bitDepth == 0) bitDepth = 8;
        // Each limit comes from the account group when one is given and the property is non-null,
        // otherwise from the defaults.
        var maximumAudioSampleRate = accountGroup?.MaximumAudioSamplerate ?? VideoConversionDefaultOptions.MAXIMUM_AUDIO_SAMPLERATE;
        var maximumAudioChannels = accountGroup?.MaximumAudioChannels ?? VideoConversionDefaultOptions.MAXIMUM_AUDIO_CHANNEL;
        var maximumVideoFramerate = accountGroup?.MaximumVideoFramerate ?? VideoConversionDefaultOptions.MAXIMUM_VIDEO_FRAMERATE;
        var maximumVideoBitDepth = accountGroup?.MaximumVideoBitDepth ?? VideoConversionDefaultOptions.MAXIMUM_VIDEO_BITDEPTH;
        var h264CrfCompressionRate = accountGroup?.H264VideoCrf ?? VideoConversionDefaultOptions.H264_VIDEO_CRF;
        var h265CrfCompressionRate = accountGroup?.H265VideoCrf ?? VideoConversionDefaultOptions.H265_VIDEO_CRF;
        var h264Preset = accountGroup?.H264VideoPreset ?? VideoConversionDefaultOptions.H264_VIDEO_PRESET;
        var h265Preset = accountGroup?.H265VideoPreset ?? VideoConversionDefaultOptions.H265_VIDEO_PRESET;
        
        var maxResolution = accountGroup?.MaximumVideoResolution ?? VideoConversionDefaultOptions.MAXIMUM_VIDEO_RESOLUTION;
        // Height for the maximum width at 16:9, rounded and then made even because yuv420p needs
        // even dimensions; 3840 gives 2160, and 1000 gives 562.5, which rounds to 562.
        var maxResolutionH = (int)Math.Round(maxResolution / 16.0 * 9);
        if (maxResolutionH % 2 != 0) maxResolutionH--;

        while (audioSampleRate > maximumAudioSampleRate) audioSampleRate /= 2;
        // The sample rate was halved until it fits, so 96000 with a 48000 cap becomes 48000 and
        // 88200 becomes 44100; channels are simply clamped to the cap.
        audioChannels = Math.Min(audioChannels, maximumAudioChannels);
        // Bitrate by clamped channel count: more than 2 channels get 640 kbit/s, stereo 192
        // kbit/s, mono 96 kbit/s, and no audio gives null.
        var audioBitRate = audioChannels == 0 ? (int?)null : audioChannels > 2 ? 640 * 1000 : audioChannels == 2 ? 192 * 1000 : 96 * 1000;
        // Portrait swaps which limit bounds width and which bounds height, so the long side is
        // compared with maxResolution.
        var isPortrait = dimensions.Height > dimensions.Width;
        var frameRateUhd = (double?)null;
        // The UHD rate stays null unless the source exceeds the cap; it is then halved until it
        // fits, so 120 fps with a 60 cap gives 60 and 100 gives 50.
        if (frameRate > maximumVideoFramerate)
        {
            frameRateUhd = (double)frameRate;
            while (frameRateUhd > maximumVideoFramerate) frameRateUhd /= 2;
        }
        
        // UHD is planned only when the account allows a long side above 1920 plus a 4-pixel
        // tolerance and the source's own long side also exceeds that.
        if (maxResolution > 1920 + 4) // UHD
        {
            var videoIsUhd = isPortrait && dimensions.Height > 1920 + 4 || !isPortrait && dimensions.Width > 1920 + 4;
            if (videoIsUhd)
            {
                var uhdMaxWidth = isPortrait ? maxResolutionH : maxResolution;
                var uhdMaxHeight = isPortrait ? maxResolution : maxResolutionH;
                var uhdSize = VideoResizeUtils.FitInSize(dimensions, uhdMaxWidth, uhdMaxHeight);
                // 8-bit sources, or accounts limited below 10 bits, get yuv420p. Sources up to
                // 10-bit, or accounts limited below 12 bits, get yuv420p10.
                versions.Add(new FileGroupVersion
                {
                    FileType = FileType.Video,
                    Framerate = frameRateUhd == null ? null : (decimal)frameRateUhd,
                    FileGroup = fileGroup,
                    Height = uhdSize.Height,
                    MimeType = "video/mp4",
                    Name = UHD_VERSION_NAME,
                    PixelFormat = bitDepth <= 8 || maximumVideoBitDepth < 10 ? "yuv420p" : bitDepth <= 10 || maximumVideoBitDepth < 12 ? "yuv420p10" : "yuv420p12",
                    Width = uhdSize.Width,
                    AudioChannels = audioChannels,
                    AudioBitrate = audioBitRate,
                    AudioSamplerate = audioSampleRate,
                    VideoCrf = h265CrfCompressionRate,
                    VideoPreset = h265Preset
                });
            }
        }

        // HD bounds are the account limits further capped at 1920x1080, or 1080x1920 for portrait,
        // so an account limited to 1280 gets 1280x720.
        var hdMaxWidth = isPortrait ? Math.Min(maxResolutionH, 1080) : Math.Min(maxResolution, 1920);
        var hdMaxHeight = isPortrait ? Math.Min(maxResolution, 1920) : Math.Min(maxResolutionH, 1080);
        var hdSize = VideoResizeUtils.FitInSize(dimensions, hdMaxWidth, hdMaxHeight);
        var frameRateHd = (double?)null;
        // The low HD rate halves any rate of 35 fps or more to at most 30, so 60 gives 30 and 50
        // gives 25; lower rates leave it null.
        if (frameRate >= 35)
        {
            frameRateHd = (double)frameRate;
            while (frameRateHd > 30) frameRateHd /= 2;
        }
        // ff_hd takes the UHD frame rate and the H.265 CRF and preset, while ff_hd_low below takes
        // the HD frame rate and the H.264 settings.
        versions.Add(new FileGroupVersion
        {
            FileType = FileType.Video,
            Framerate = frameRateUhd == null ? null : (decimal)frameRateUhd,
            FileGroup = fileGroup,
            Height = hdSize.Height,
            MimeType = "video/mp4",
            Name = HD_VERSION_NAME,
            PixelFormat = "yuv420p",
            Width = hdSize.Width,
            AudioChannels = audioChannels,
            AudioBitrate = audioBitRate,
            AudioSamplerate = audioSampleRate,
            VideoCrf = h265CrfCompressionRate,
            VideoPreset = h265Preset
        });
        versions.Add(new FileGroupVersion
        {
            FileType = FileType.Video,
            Framerate = frameRateHd == null ? null : (decimal)frameRateHd,
            FileGroup = fileGroup,
            Height = hdSize.Height,
            MimeType = "video/mp4",
            Name = HD_LOW_VERSION_NAME,
            PixelFormat = "yuv420p",
            Width = hdSize.Width,
            AudioChannels = audioChannels,
            AudioBitrate = audioBitRate,
            AudioSamplerate = audioSampleRate,
            VideoCrf = h264CrfCompressionRate,
            VideoPreset = h264Preset
        });
        
        // Both thumbnails keep the source's full dimensions, with PositionPercent 0 and 0.1; their
        // names start with thumbnail, so StartConversionAsync includes them.
        versions.Add(new FileGroupVersion
        {
            FileType = FileType.Image,
            FileGroup = fileGroup,
            Height = dimensions.Height,
            MimeType = "image/png",
            Name = "thumbnail-0.png",
            PixelFormat = "rgb24",
            Width = dimensions.Width,
            PositionPercent = 0
        });
        versions.Add(new FileGroupVersion
        {
            FileType = FileType.Image,
            FileGroup = fileGroup,
            Height = dimensions.Height,
            MimeType = "image/png",
            Name = "thumbnail-10.png",
            PixelFormat = "rgb24",
            Width = dimensions.Width,
            PositionPercent = 0.1m
        });
        // The same objects are appended to the group's Versions and returned to the caller.
        fileGroup.Versions.AddRange(versions);
        return versions;
    }
    
    public async Task<MediaConversionStatus> StartConversionAsync(string fileSourceUrl, FileGroup? fileGroup = null, double? duration = null)
    {
        if (fileGroup == null) throw new InvalidOperationException("FileGroup is required");
        // Only ff_ and thumbnail versions are converted, keyed by full output path; two versions
        // with the same name would make ToDictionary throw.
        var outputs = fileGroup.Versions.Where(v => v.Name.StartsWith("ff_") || v.Name.StartsWith("thumbnail")).ToDictionary(f => Path.Combine(outputPath, f.Name), f => f);
        // The source is the first version marked original or named ms.mp4, and First throws if
        // none exists; all outputs come from one awaited FFmpegWrapper call.
        await FFmpegWrapper.ConvertVideosVersionsAsync(fileSourceUrl, fileGroup.Versions.First(v => v.IsOriginal || v.Name == "ms.mp4"), outputs, duration).ConfigureAwait(false);
        // The conversion has finished once the await returns, so the status reports done at once,
        // with default values for its constructor arguments.
        return new MediaConversionStatus(default, default) { IsDone = true };
    }
}
