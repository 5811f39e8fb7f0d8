/*
 * Country entity holding only a name of at most 150 characters.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Data.Weather;

[CopyRestrictions(CopyRestriction.Always)]
public class WeatherCountry : BaseEntity
{
	#region Properties
	[StringLength(150)]
	public string Name { get; set; }
	#endregion


	#region Methods

	#endregion
}
