/*
 * Describes a dock whose own Id ties it to one directory entry. Its optional DirectoryStatusId
 * points at a second entry that serves as its status.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DirectoryDock : NorleTroEntity
{
    public long? DirectoryStatusId { get; set; }
    
    [RelatedEntity(RelationType.Requirement, nameof(Id))]
    public DirectoryEntry DirectoryEntry { get; set; } = null!;
    
    [RelatedEntity(RelationType.Requirement, nameof(DirectoryStatusId))]
    public DirectoryEntry? DirectoryStatus { get; set; }
}
