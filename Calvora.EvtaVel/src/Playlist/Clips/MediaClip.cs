/*
 * Clip type that plays the file referenced by FileId, with settings for play length and PDF
 * display. GetEntitiesInUse reports that file as in use alongside the base usage.
 */
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;

namespace Calvora.EvtaVel.Playlist.Clips;

[ClipType(PlaylistClipType.Media)]
public class MediaClip : Clip
{
    public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null)
    {
        return clipType == PlaylistClipType.Media;
    }
    
    
    /// <summary>
    /// Not serialized, and OTHER until something sets it.
    /// </summary>
    [IgnoreDataMember]
    public FileType FileType { get; set; } = FileType.OTHER;

    public MediaClip()
        : base(PlaylistClipType.Media)
    {
    }

    [FileId]
    public long FileId { get; set; }
    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "FileId")]
    public Files.File File { get; set; }
    public bool PlayLengthDeterminedByFile { get; set; }

    /// <summary>
    /// How a PDF file is shown: 1 for continuous pages, otherwise one page at a time.
    /// </summary>
    public int PdfViewType { get; set; }
    public int PdfStartPage { get; set; }
    public bool PdfAutoScale { get; set; }

    public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
    {
        var entityUsage = base.GetEntitiesInUse();
        // The id is added without any check, so a FileId of 0 is reported as well.
        AddEntityUsage(entityUsage, typeof(EvtaVel.Files.File).FullName!, FileId);

        return entityUsage;
    }

    [IgnoreDataMember]
    public FileStatus FileStatus { get; set; }
}
