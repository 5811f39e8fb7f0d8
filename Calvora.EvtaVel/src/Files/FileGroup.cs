/*
 * Group of stored renditions of one file: the original plus versions derived from it. The group
 * also records conversion progress and status. GetVersionsByPriority ranks the versions using the
 * scores from FileGroupVersion.GetPriority. GetSafeVersion picks a single version per file type
 * and relies on the original's FileType to choose the rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Files;

[CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]

public class FileGroup : BaseEntity, IBaseEntityWithDates
{
    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }
    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }
    public Guid Guid { get; set; }
    [RelatedEntityList(RelationType.Component, "Id", false)]
    public List<FileGroupVersion> Versions { get; set; } = new List<FileGroupVersion>();
    public decimal? ConversionProgress { get; set; }
    public byte? StorageInstanceId { get; set; }
    public FileStatus Status { get; set; }

    /// <summary>
    /// Keeps versions of the original's FileType, or every version when there is no original. The
    /// original is dropped unless allowOriginal is set, and names starting "thumbnail" are dropped
    /// unless allowThumbnails is set. The rest are ordered by: original first, then greater Height
    /// (null heights last), then GetPriority, then fewer Bytes. Example: two 1080-high versions
    /// with av01 (score 40) and avc1 (score 10) list the av01 one first. The query is lazy, but the
    /// original is looked up at call time.
    /// </summary>
    public IEnumerable<FileGroupVersion> GetVersionsByPriority(bool allowOriginal = false, bool allowThumbnails = true)
    {     
        FileGroupVersion original = Versions.FirstOrDefault(v => v.IsOriginal);
        
        return Versions
              .Where(v => (original == null || v.FileType == original.FileType) && (allowOriginal || v.IsOriginal == false) && (allowThumbnails || v.Name.StartsWith("thumbnail") == false))
              .OrderByDescending(v => v.IsOriginal)
              .ThenByDescending(v => v.Height)
              .ThenByDescending(v => v.GetPriority())
              .ThenBy(v => v.Bytes);
    }

    /// <summary>
    /// Returns null when no version is marked original.
    /// </summary>
    public FileGroupVersion GetSafeVersion()
    {
        FileGroupVersion original = Versions.FirstOrDefault(v => v.IsOriginal);
        
        if(original == null)
        {
            return null;
        }
        
        switch (original.FileType)
        {
            case FileType.Video:
                // Takes the smallest non-original version whose codec string starts with "avc1".
                // The match is case-sensitive, unlike GetCodecPriority. Returns null if no such
                // version exists.
                return Versions.Where(f => f.IsOriginal == false && f.CodecsInfo?.StartsWith("avc1") == true).OrderBy(f=>f.Bytes).FirstOrDefault();
            case FileType.Image:
                // Takes the smallest non-thumbnail version with one of the listed MIME types,
                // compared exactly, and this may be the original. In the Bytes ordering, versions
                // with null Bytes come before any sized version.
                return Versions.Where(f => !f.Name.StartsWith("thumbnail") && (f.MimeType == "image/svg+xml" || f.MimeType == "image/png" || f.MimeType == "image/webp" || f.MimeType == "image/jpeg" || f.MimeType == "image/gif")).OrderBy(f=>f.Bytes).FirstOrDefault();
            case FileType.Pdf:
                return Versions.Where(f => f.IsOriginal).FirstOrDefault();
            default:
                return original;
        }
    }
}
