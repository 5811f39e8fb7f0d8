/*
 * Configures a template component for a player display template, optionally scoped to a directory,
 * a building or a location, and optionally tied to a schedule. Only ComponentId and
 * DisplayTemplateId are required. Every other key and setting is nullable, and this class does not
 * enforce which scope key is set.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class DirectoryComponentConfig : NorleTroEntity
{
    public long ComponentId { get; set; }

    public long DisplayTemplateId { get; set; }
    
    public long? DirectoryId { get; set; }
    
    public long? DirectoryBuildingId { get; set; }

    public long? ScheduleId { get; set; }
    
    /// <summary>
    /// ScheduleLengthType and ScheduleCustomNumberDays are stored as given. Nothing here checks
    /// them against each other or against ScheduleId.
    /// </summary>
    public byte? ScheduleLengthType { get; set; }
    
    public int? ScheduleCustomNumberDays { get; set; }

    public bool? FilterBasedOnSchedule { get; set; }
    
    public long? DirectoryLocationId { get; set; }
    
    [RelatedEntity(RelationType.Requirement, nameof(DirectoryId))]
    public Directory? Directory { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(DirectoryBuildingId))]
    public DirectoryBuilding? DirectoryBuilding { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(DirectoryLocationId))]
    public DirectoryLocation? DirectoryLocation { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ScheduleId))]
    public Schedule? Schedule { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ComponentId))]
    public TemplateComponent Component { get; set; } = null!;

    [RelatedEntity(RelationType.Requirement, nameof(DisplayTemplateId))]
    public PlayerDisplayTemplate DisplayTemplate { get; set; } = null!;
}
