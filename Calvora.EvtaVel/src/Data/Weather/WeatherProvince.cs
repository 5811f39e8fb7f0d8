/*
 * Province entity with a name, belonging to a required country.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Weather;

[CopyRestrictions(CopyRestriction.Always)]
public class WeatherProvince : BaseEntity
{
	[StringLength(150)]
	public string Name { get; set; }

	public long CountryId { get; set; }
	
	/// <summary>
	/// Loaded through CountryId and excluded from data-contract serialization.
	/// </summary>
	[IgnoreDataMember]
	[RelatedEntity(RelationType.Requirement, nameof(CountryId))]
    public WeatherCountry Country { get; set; }
}
