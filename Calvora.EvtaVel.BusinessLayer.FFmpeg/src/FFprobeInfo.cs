/*
 * Holds ffprobe's parsed JSON for one media file. The two First…Stream properties search streams
 * by codec_type and return null when the list is null or holds no match. GetCodecsInfo builds a
 * codecs string from one stream's codec_name, profile, codec_tag_string and level.
 */
namespace Calvora.EvtaVel.BusinessLayer.FFmpeg
{
    /// <summary>
    /// The JSON that ffprobe prints with -print_format json -show_format -show_streams; names follow ffprobe's keys.
    /// </summary>
    public class FFprobeInfo
    {
        public FFprobeFormat format { get; set; }
        public List<FFprobeStream> streams { get; set; } = new List<FFprobeStream>();

        public FFprobeStream FirstVideoStream => streams?.FirstOrDefault(s => s.codec_type == "video");
        public FFprobeStream FirstAudioStream => streams?.FirstOrDefault(s => s.codec_type == "audio");
    }

    public class FFprobeFormat
    {
        public string format_name { get; set; }
        public string duration { get; set; }
        public string bit_rate { get; set; }
    }

    public class FFprobeStream
    {
        public string codec_name { get; set; }
        public string codec_type { get; set; }
        public string codec_tag_string { get; set; }
        public string profile { get; set; }
        public int level { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public string pix_fmt { get; set; }
        public string r_frame_rate { get; set; }
        public string time_base { get; set; }
        public string bit_rate { get; set; }
        public int channels { get; set; }
        public string sample_rate { get; set; }

        /// <summary>
        /// The codec as a media type codecs parameter (RFC 6381), e.g. avc1.64001f for H.264 High level 3.1.
        /// </summary>
        public string GetCodecsInfo()
        {
            switch (codec_name)
            {
                case "h264":
                    // A null or unlisted profile falls through to 0x64, the same value that High
                    // maps to.
                    var profileIdc = profile switch
                    {
                        "Baseline" or "Constrained Baseline" => 0x42,
                        "Main" => 0x4d,
                        "Extended" => 0x58,
                        "High 10" => 0x6e,
                        "High 4:2:2" => 0x7a,
                        "High 4:4:4 Predictive" => 0xf4,
                        _ => 0x64
                    };
                    // Profile and level each print as two lowercase hex digits around a fixed 00
                    // byte, so Main at level 31 gives avc1.4d001f.
                    return $"avc1.{profileIdc:x2}00{level:x2}";
                case "hevc":
                    // Any tag other than hev1, including null, yields hvc1.
                    return codec_tag_string == "hev1" ? "hev1" : "hvc1";
                case "av1":
                    return "av01";
                default:
                    // Other codecs pass their ffprobe name through unchanged, and a null
                    // codec_name returns null.
                    return codec_name;
            }
        }
    }
}
