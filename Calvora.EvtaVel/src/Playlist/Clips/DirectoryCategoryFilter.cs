/*
 * Link entity that joins a directory clip to one directory category used as its filter, keyed by
 * both ids.
 */
using System.Runtime.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Data.Directory;

namespace Calvora.EvtaVel.Playlist.Clips;

public class DirectoryCategoryFilter : LinkBaseEntity
{
    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "DirectoryClipId")]
    public DirectoryClip DirectoryClip { get; set; }
    
    public long DirectoryClipId { get; set; }

    public long DirectoryCategoryId { get; set; }

    [IgnoreDataMember]
    [RelatedEntity(RelationType.Parent, "DirectoryCategoryId")]
    public DirectoryCategory DirectoryCategory { get; set; }
    
    /// <summary>
    /// Composite key; for example, clip 7 and category 3 give "7_3", so the same category added
    /// twice to one clip yields the same identifier.
    /// </summary>
    public override object GetIdentifier()
    {
        return $"{DirectoryClipId}_{DirectoryCategoryId}";
    }
}
