/*
 * One rendition in a FileGroup, with its media details: dimensions, size, codec or MIME type,
 * bitrates, and lossless and alpha flags. The three priority methods give a single score used for
 * ranking. Originals score highest, then lossless versions, then video by codec and other types by
 * MIME type.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.MediaConversion;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Files;

[CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]

public class FileGroupVersion : BaseEntity
{
    [Required]
    [StringLength(30)]
    public string Name { get; set; }

    public long FileGroupId { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, "FileGroupId")]
    public FileGroup FileGroup { get; set; }
    public bool IsOriginal { get; set; }
    public FileType FileType { get; set; }
    public int? Width { get; set; }
    public int? Height { get; set; }
    public long? Bytes { get; set; }
    public decimal? Framerate { get; set; }
    public int? VideoBitrate { get; set; }
    public byte? AudioChannels { get; set; }
    public int? AudioSamplerate { get; set; }
    public int? AudioBitrate { get; set; }
    [StringLength(15)]
    public string PixelFormat { get; set; }
    [StringLength(15)]
    public string MimeType { get; set; }
    [StringLength(60)]
    public string CodecsInfo { get; set; }
    public bool IsLossless { get; set; }
    public bool HasAlpha { get; set; }
    public decimal? PositionPercent { get; set; }
    public byte? VideoCrf { get; set; }
    public VideoPreset? VideoPreset { get; set; }
    
    /// <summary>
    /// Matches the codec prefix without regard to case, so "AVC1.640028" scores like "avc1". The
    /// order is av01 40, hev1 or hvc1 30, vp9 20, avc1/h264/x264 10. Empty or unrecognized codecs
    /// score 0.
    /// </summary>
    public int GetCodecPriority()
    {
        if (string.IsNullOrEmpty(CodecsInfo))
        {
            return 0;
        }
    
        if (CodecsInfo.StartsWith("av01", StringComparison.OrdinalIgnoreCase))
        {
            return 40;
        }

        if (CodecsInfo.StartsWith("hev1", StringComparison.OrdinalIgnoreCase) || CodecsInfo.StartsWith("hvc1", StringComparison.OrdinalIgnoreCase))
        {
            return 30;
        }

        if (CodecsInfo.StartsWith("vp9", StringComparison.OrdinalIgnoreCase))
        {
            return 20;
        }
    
        if (CodecsInfo.StartsWith("avc1", StringComparison.OrdinalIgnoreCase) || CodecsInfo.StartsWith("h264", StringComparison.OrdinalIgnoreCase) || CodecsInfo.StartsWith("x264", StringComparison.OrdinalIgnoreCase))
        {
            return 10;
        }
    
        return 0;
    }
    
    public int GetMimetypePriority()
    {
        // A null MIME type falls through to the discard case and scores 0, as does any unlisted
        // type. Example: "IMAGE/WEBP" is lowercased and scores 20.
        return MimeType?.ToLower() switch
        {
            "image/gif" => 5,
            "image/tiff" => 9,
            "image/jpeg" => 10,
            "image/webp" => 20,
            "image/heif" => 30,
            "image/avif" => 40,
            "image/jxl" => 50,
            _ => 0
        };
    }

    /// <summary>
    /// The original scores 1100 when preferOriginal is true, and a lossless version scores 1000.
    /// Both are above the highest codec or MIME score of 50. Example: a non-original, lossy webp
    /// image takes the default branch and scores 20.
    /// </summary>
    public int GetPriority(bool preferOriginal = true)
    {
        if (preferOriginal && IsOriginal)
        {
            return 1100;
        }

        if (IsLossless)
        {
            return 1000;
        }

        int priority;
        switch (FileType)
        {
            case FileType.Video:
                priority = GetCodecPriority();
                break;
            default:
                priority = GetMimetypePriority();
                break;
        }

        return priority;
    }
}
