using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.Iclient.Common;

// Shapes of the browser's Media Capabilities API. A configuration is serialized as the argument of
// navigator.mediaCapabilities.decodingInfo, so its JSON names are the API's.

public enum MediaDecodingType
{
    [JsonStringEnumMemberName("file")]
    File,
    [JsonStringEnumMemberName("media-source")]
    MediaSource,
    [JsonStringEnumMemberName("webrtc")]
    WebRtc
}

public class VideoConfiguration
{
    /// <summary>
    /// MIME type with one codec, e.g. video/mp4; codecs="avc1.64001f".
    /// </summary>
    [JsonPropertyName("contentType")]
    public string ContentType { get; set; }

    [JsonPropertyName("width")]
    public int? Width { get; set; }

    [JsonPropertyName("height")]
    public int? Height { get; set; }

    /// <summary>
    /// Bits per second.
    /// </summary>
    [JsonPropertyName("bitrate")]
    public long? Bitrate { get; set; }

    [JsonPropertyName("framerate")]
    public double? Framerate { get; set; }
}

public abstract class MediaConfiguration
{
    [JsonPropertyName("video")]
    public VideoConfiguration Video { get; set; }
}

public class MediaDecodingConfiguration : MediaConfiguration
{
    [JsonPropertyName("type")]
    public MediaDecodingType Type { get; set; }
}

public class MediaEncodingConfiguration : MediaConfiguration
{
}

public abstract class MediaCapabilitiesInfo
{
    public bool Supported { get; set; }

    public bool Smooth { get; set; }

    public bool PowerEfficient { get; set; }
}

public class MediaCapabilitiesDecodingInfo : MediaCapabilitiesInfo
{
    public MediaDecodingConfiguration Configuration { get; set; }
}

public class MediaCapabilitiesEncodingInfo : MediaCapabilitiesInfo
{
}
