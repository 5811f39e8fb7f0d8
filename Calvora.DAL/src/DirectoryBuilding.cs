/*
 * Holds a building of a directory: descriptions, a street address, an optional weather city,
 * coordinates, and its floors, rooms and component configs. The building is tied to its directory
 * entry through its own Id, and the constructor starts all three collections empty.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;
namespace Calvora.DAL.Entities;

public class DirectoryBuilding : NorleTroEntity
{
    public DirectoryBuilding()
    {
        DirectoryFloors = new HashSet<DirectoryFloor>();
        DirectoryRooms = new HashSet<DirectoryRoom>();
        DirectoryComponentConfigs = new HashSet<DirectoryComponentConfig>();
    }
    
    public string? DescriptionEn { get; set; }
    
    public string? DescriptionFr { get; set; }
    
    [StringLength(256)]
    public string? Address { get; set; }
    
    public long? CityId { get; set; }
    
    [StringLength(256)]
    public string? ZipCode { get; set; }
    
    /// <summary>
    /// Longitude, Latitude and Altitude are each nullable and unchecked here, so a building may
    /// carry any subset of them, with any values.
    /// </summary>
    public double? Longitude { get; set; }
    
    public double? Latitude { get; set; }
    
    public double? Altitude { get; set; }
    
    public ICollection<DirectoryFloor> DirectoryFloors { get; set; }
    
    public ICollection<DirectoryRoom> DirectoryRooms { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(Id))]
    public DirectoryEntry DirectoryEntry { get; set; } = null!;
    
    [RelatedEntity(RelationType.Requirement, nameof(CityId))]
    public WeatherCity? City { get; set; }
    
    public ICollection<DirectoryComponentConfig> DirectoryComponentConfigs { get; set; }
}
