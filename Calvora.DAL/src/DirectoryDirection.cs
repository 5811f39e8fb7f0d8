/*
 * Holds a named direction with an optional image. It is tied to a directory entry through its own
 * Id and to room and location pairs through DirectoryRoomLocationDirection rows.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DirectoryDirection : NorleTroEntity
{
    public DirectoryDirection()
    {
        DirectoryRoomLocationDirections = new HashSet<DirectoryRoomLocationDirection>();
    }
    
    [StringLength(255)]
    public string? Name { get; set; }

    public long? ImageId { get; set; }
    
    /// <summary>
    /// DirectoryId has no navigation property or relation attribute in this class.
    /// </summary>
    public long DirectoryId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(Id))]
    public DirectoryEntry DirectoryEntry { get; set; } = null!;
    
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<DirectoryRoomLocationDirection> DirectoryRoomLocationDirections { get; set; }
    
    [RelatedEntity(RelationType.Requirement, nameof(ImageId))]
    public File? Image { get; set; }
}
