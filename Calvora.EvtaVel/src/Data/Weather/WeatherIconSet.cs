/*
 * Titled collection of weather icons with a modification timestamp.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Weather;

[CopyRestrictions(CopyRestriction.ExplicitOnly)]
public class WeatherIconSet : BaseEntity
{
    #region Properties
    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }
    [StringLength(150)]
    public string Title { get; set; }
    /// <summary>
    /// Child relation keyed by this set's Id; it starts empty and is left out of data-contract
    /// serialization.
    /// </summary>
    [IgnoreDataMember]
    [RelatedEntityList(RelationType.Child, nameof(Id))]
    public List<WeatherIcon> Icons { get; set; } = new List<WeatherIcon>();
    #endregion
}
