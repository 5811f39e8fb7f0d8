/*
 * Links a directory clip to a directory entry that serves as one of its category filters.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DirectoryClipCategoryFilter : LinkNorleTroEntity
{
    public long DirectoryClipId { get; set; }
    
    public long DirectoryEntryId { get; set; }
    
    [RelatedEntity(RelationType.Requirement, nameof(DirectoryEntryId))]
    public DirectoryEntry DirectoryEntry { get; set; } = null!;
    
    [RelatedEntity(RelationType.Requirement, nameof(DirectoryClipId))]
    public DirectoryClip DirectoryClip { get; set; } = null!;
    
    /// <summary>
    /// Builds the identifier from both keys, clip first, joined by an underscore. For example, clip
    /// 7 and entry 12 give "7_12".
    /// </summary>
    public override object GetIdentifier()
    {
        return $"{DirectoryClipId}_{DirectoryEntryId}";
    }
}
