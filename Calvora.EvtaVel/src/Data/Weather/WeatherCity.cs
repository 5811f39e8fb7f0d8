/*
 * City entity for weather lookups that belongs to a province and may hold coordinates.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Weather;

[CopyRestrictions(CopyRestriction.Always)]
public class WeatherCity : BaseEntity
{
    [StringLength(150)]
    public string Name { get; set; }

    public long ProvinceId { get; set; }
    public decimal? GpscoordLat { get; set; }
    public decimal? GpscoordLong { get; set; }

    /// <summary>
    /// Required province, loaded through ProvinceId and kept out of data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    [RelatedEntity(RelationType.Requirement, nameof(ProvinceId))]
    public WeatherProvince Province { get; set; }
}
