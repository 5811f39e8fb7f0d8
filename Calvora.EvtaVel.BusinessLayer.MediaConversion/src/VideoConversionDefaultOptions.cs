/*
 * Fixed caps and encoder settings for video conversion: size and framerate limits, H.264 and H.265
 * presets with CRF values, audio channel and sample-rate limits, and a bit-depth limit.
 */
namespace Calvora.EvtaVel.BusinessLayer.MediaConversion;

public static class VideoConversionDefaultOptions
{
    public const int MAXIMUM_VIDEO_RESOLUTION = 1920;
    public const int MAXIMUM_VIDEO_FRAMERATE = 60;
    public const VideoPreset H264_VIDEO_PRESET = VideoPreset.Standard;
    public const byte H264_VIDEO_CRF = 25;
    public const VideoPreset H265_VIDEO_PRESET = VideoPreset.Standard;
    public const byte H265_VIDEO_CRF = 21;
    public const int MAXIMUM_AUDIO_CHANNEL = 2;
    public const int MAXIMUM_AUDIO_SAMPLERATE = 48000;
    public const int MAXIMUM_VIDEO_BITDEPTH = 10;
} 
