// Stand-in for the Bitmovin.Api.Sdk models (namespace Bitmovin.Api.Sdk.Models): only the types and members
// BitmovinVideoConverter sets or reads.
namespace Bitmovin.Api.Sdk.Models
{
    public class BitmovinResource
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class Input : BitmovinResource { }

    public class HttpsInput : Input
    {
        public string Host { get; set; }
    }

    /// <summary>
    /// The SDK's CloudRegion lists the provider regions besides AUTO. Here AUTO is the only value,
    /// so code naming any other region will not compile against this stub.
    /// </summary>
    public enum CloudRegion { AUTO }

    public class Encoding : BitmovinResource
    {
        public CloudRegion? CloudRegion { get; set; }
        public string EncoderVersion { get; set; }
    }

    public class CodecConfiguration : BitmovinResource { }

    public enum AacChannelLayout { MONO, STEREO }

    public class AacAudioConfiguration : CodecConfiguration
    {
        public long? Bitrate { get; set; }
        public double? Rate { get; set; }
        public AacChannelLayout? ChannelLayout { get; set; }
    }

    public enum PresetConfiguration { VOD_HIGH_SPEED, VOD_VERYHIGH_SPEED, VOD_EXTRAHIGH_SPEED }
    public enum EncodingMode { SINGLE_PASS }
    public enum H264DynamicRangeFormat { SDR }
    public enum H265DynamicRangeFormat { SDR }
    public enum PixelFormat { YUV420P, YUV420P10LE, YUV420P12LE }

    public class VideoConfiguration : CodecConfiguration
    {
        public PresetConfiguration? PresetConfiguration { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public double? Crf { get; set; }
        public double? Rate { get; set; }
        public EncodingMode? EncodingMode { get; set; }
    }

    public class H264VideoConfiguration : VideoConfiguration
    {
        public H264DynamicRangeFormat? DynamicRangeFormat { get; set; }
    }

    public class H265VideoConfiguration : VideoConfiguration
    {
        public H265DynamicRangeFormat? DynamicRangeFormat { get; set; }
        public PixelFormat? PixelFormat { get; set; }
    }

    public enum StreamSelectionMode { AUTO }
    public enum StreamMode { STANDARD }

    public class StreamInput
    {
        public string InputId { get; set; }
        public string InputPath { get; set; }
        public StreamSelectionMode? SelectionMode { get; set; }
    }

    public class Stream : BitmovinResource
    {
        public List<StreamInput> InputStreams { get; set; }
        public string CodecConfigId { get; set; }
        public StreamMode? Mode { get; set; }
    }

    public enum AclPermission { PUBLIC_READ }

    public class AclEntry
    {
        public AclPermission? Permission { get; set; }
    }

    public class EncodingOutput
    {
        public string OutputId { get; set; }
        public string OutputPath { get; set; }
        public List<AclEntry> Acl { get; set; }
    }

    public enum ThumbnailUnit { PERCENTS }

    public class Thumbnail : BitmovinResource
    {
        public int? Width { get; set; }
        public int? Height { get; set; }
        public string Pattern { get; set; }
        public List<double?> Positions { get; set; }
        public ThumbnailUnit? Unit { get; set; }
        public List<EncodingOutput> Outputs { get; set; }
    }

    public class MuxingStream
    {
        public string StreamId { get; set; }
    }

    public class Mp4Muxing : BitmovinResource
    {
        public List<EncodingOutput> Outputs { get; set; }
        public List<MuxingStream> Streams { get; set; }
        public string Filename { get; set; }
    }

    public enum ManifestGenerator { V2 }

    public class StartEncodingRequest
    {
        public ManifestGenerator? ManifestGenerator { get; set; }
    }

    public class WebhookNotificationWithStreamConditionsRequest : BitmovinResource
    {
        public string Url { get; set; }
    }
}
