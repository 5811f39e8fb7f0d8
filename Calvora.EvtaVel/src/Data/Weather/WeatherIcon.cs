/*
 * Weather icon entity: a short name, raw image bytes and a link to the icon set that owns it.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Weather;

[CopyRestrictions(CopyRestriction.ExplicitOnly)]
public class WeatherIcon : BaseEntity
{
    #region Properties
    [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = nameof(Calvora.Common.Resources.Validation_RequiredField))]
    [StringLength(20)]
    public string Name { get; set; }
    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }
    public long IconSetId { get; set; }
    /// <summary>
    /// The parent relation below is keyed by this property, not by IconSetId.
    /// </summary>
    public long WeatherIconSetId { get; set; }

    [RelatedEntity(RelationType.Parent, nameof(WeatherIconSetId))]
    [IgnoreDataMember]
    public WeatherIconSet WeatherIconSet{ get; set; }

    /// <summary>
    /// Image bytes are kept out of data-contract serialization.
    /// </summary>
    [IgnoreDataMember]
    public byte[] IconData { get; set; }
    #endregion
}
