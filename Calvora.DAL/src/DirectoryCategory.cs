/*
 * Represents a directory category with a value, descriptions and an optional image file.
 * DirectoryEntryCategory rows link it to the entries that use it.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DirectoryCategory : NorleTroEntity
{
    public DirectoryCategory()
    {
        DirectoryEntryCategories = new HashSet<DirectoryEntryCategory>();
    }
    
    public string? Value { get; set; }
    
    public string? DescriptionEn { get; set; }
    
    public string? DescriptionFr { get; set; }
    
    public long? ImageFileId { get; set; }

    /// <summary>
    /// The related entry is found through this category's own Id, not through a separate key
    /// property.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(Id))]
    public DirectoryEntry DirectoryEntry { get; set; } = null!;
    
    [RelatedEntity(RelationType.Requirement, nameof(ImageFileId))]
    public File? ImageFile { get; set; }
    
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<DirectoryEntryCategory> DirectoryEntryCategories { get; set; }
}
