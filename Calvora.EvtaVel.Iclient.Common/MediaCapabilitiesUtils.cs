using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Iclient.Common;

public static class MediaCapabilitiesUtils
{
    /// <summary>
    /// The decoding question for playing a video version from a file.
    /// </summary>
    public static MediaDecodingConfiguration FileGroupVersionToMediaDecodingConfiguration(FileGroupVersion version)
    {
        // The API takes a single codec for the video; a codecs list may also name the audio codec
        // after the video one.
        string codec = version.CodecsInfo?.Split(',')[0].Trim();

        return new MediaDecodingConfiguration()
        {
            Type = MediaDecodingType.File,
            Video = new VideoConfiguration()
            {
                ContentType = string.IsNullOrEmpty(codec) ? version.MimeType : $"{version.MimeType}; codecs=\"{codec}\"",
                Width = version.Width,
                Height = version.Height,
                Bitrate = version.VideoBitrate,
                Framerate = (double?)version.Framerate
            }
        };
    }
}
