/*
 * Describes a directory tied to an optional group account, with a name, creation and update times,
 * a set of display flags and its child entries, clips, component configs and schedules. The
 * constructor gives every collection an empty set, so code adding children to a new instance needs
 * no null check.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class Directory : NorleTroEntity, INorleTroEntityWithDates
{
    public Directory()
    {
        DirectoryEntries = new HashSet<DirectoryEntry>();
        DirectoryClips = new HashSet<DirectoryClip>();
        DirectoryComponentConfigs = new HashSet<DirectoryComponentConfig>();
        DirectorySchedules = new HashSet<DirectorySchedule>();
    }
    
    public long? GroupAccountId { get; set; }

    [Required]
    [StringLength(255)]
    public string Name { get; set; } = null!;
    
    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }
    
    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    /// <summary>
    /// Twelve independent Show flags follow. This class enforces no combination among them, and
    /// each starts false on a new instance.
    /// </summary>
    public bool ShowBuildings { get; set; }
    
    public bool ShowOffers { get; set; }
    
    public bool ShowPartners { get; set; }
    
    public bool ShowPeople { get; set; }
    
    public bool ShowTenants { get; set; }
    
    public bool ShowRooms { get; set; }
    
    public bool ShowMaps { get; set; }
    
    public bool ShowLocations { get; set; }
    
    public bool ShowCategories { get; set; }
    
    public bool ShowDocks { get; set; }
    
    public bool ShowStatus { get; set; }
    
    public bool ShowSuppliers { get; set; }

    /// <summary>
    /// Re-declares Deleted on this type but reads and writes the base property, so the value is the
    /// same whether read as Directory or as the base type.
    /// </summary>
    public new bool Deleted
    {
        get => base.Deleted;
        set => base.Deleted = value;
    }
    
    [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
    public GroupAccount GroupAccount { get; set; } = null!;

    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<DirectoryEntry> DirectoryEntries { get; set; }
    
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public ICollection<DirectoryClip> DirectoryClips { get; set; }
    
    public ICollection<DirectoryComponentConfig> DirectoryComponentConfigs { get; set; }
    
    public ICollection<DirectorySchedule> DirectorySchedules { get; set; }
}
