/*
 * Stored file record. It holds the file's media properties, conversion status and its links to a
 * data group and a file group. The derived names put the entity Id in front of the stored
 * filename, so two uploads with the same name map to different stored names. Size is only
 * available when both resolution values are known.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Data;

namespace Calvora.EvtaVel.Files;

public class File : BaseEntity, IBaseEntityWithDates
{
    /// <summary>
    /// Example: Id 42 with Filename "clip.mp4" gives "File 42 clip.mp4".
    /// </summary>
    public override string ToString() => $"File {Id} {Filename}";

    /// <summary>
    /// Null when either dimension is missing, for example a file with a width but no height.
    /// </summary>
    public Size? Size => ResolutionWidth is null || ResolutionHeight is null ? null : new Size(ResolutionWidth.Value, ResolutionHeight.Value);

    public int? ResolutionWidth { get; set; }
    public int? ResolutionHeight { get; set; }
    public long Bytes { get; set; }
    [Calvora.Common.ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }
    [Calvora.Common.CreationDate]
    public DateTimeOffset CreationDate { get; set; }
    public double? Playlength { get; set; }
    public decimal? Framerate { get; set; }
    public byte? AudioChannels { get; set; }
    public int? AudioSampleRate { get; set; }
    /// <summary>
    /// New records are OTHER until a type is assigned.
    /// </summary>
    public FileType FileType { get; set; } = FileType.OTHER;
    public FileStatus Status { get; set; }
    public decimal? ConversionProgress { get; set; }

    [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
    public long DataGroupId { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, "DataGroupId")]
    public DataGroup DataGroup { get; set; }

    [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
    [StringLength(256)]
    public string Filename { get; set; }
    [StringLength(256)]
    public string ThumbnailFilename { get; set; }
    /// <summary>
    /// Kept out of serialization, as is the RealSourceFileName derived from it.
    /// </summary>
    [IgnoreDataMember]
    [StringLength(256)]
    public string SourceFilename { get; set; }

    /// <summary>
    /// Example: Id 42 and Filename "clip.mp4" give "42_clip.mp4". SimpleFileName gives "42.mp4",
    /// because Path.GetExtension includes the dot. With no extension it gives just "42".
    /// </summary>
    public string RealFileName => Id + "_" + Filename;
    public string SimpleFileName => Id + Path.GetExtension(Filename);

    /// <summary>
    /// Null when there is no thumbnail name, so callers can tell "no thumbnail" apart from a name.
    /// With Id 42 and "thumb.jpg" it returns "42_thumb.jpg".
    /// </summary>
    public string RealThumbnailFileName => !string.IsNullOrEmpty(ThumbnailFilename) ? Id + "_" + ThumbnailFilename : null;
    
    [IgnoreDataMember]
    public string RealSourceFileName => !string.IsNullOrEmpty(SourceFilename) ? Id + "_" + SourceFilename : null;
    
    [StringLength(2048)]
    public string SourceUrl { get; set; }
    
    public byte? StorageInstanceId { get; set; }

    public byte? BitDepth { get; set; }

    public long FileGroupId { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, "FileGroupId")]
    public FileGroup FileGroup { get; set; }
}
