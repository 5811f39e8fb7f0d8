/*
 * Links a directory entry to a font family, one row per pair.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DirectoryEntriesFontFamilies : LinkNorleTroEntity
{
    public long DirectoryEntryId { get; set; }
    
    public long FontFamilyId { get; set; }
    
    [RelatedEntity(RelationType.Requirement, nameof(DirectoryEntryId))]
    public DirectoryEntry DirectoryEntry { get; set; } = null!;
    
    [RelatedEntity(RelationType.Requirement, nameof(FontFamilyId))]
    public FontFamily FontFamily { get; set; } = null!;
    
    /// <summary>
    /// Builds a composite identifier from both keys, entry first. For example, entry 4 and font
    /// family 9 give "4_9".
    /// </summary>
    public override object GetIdentifier()
    {
        return $"{DirectoryEntryId}_{FontFamilyId}";
    }
}
