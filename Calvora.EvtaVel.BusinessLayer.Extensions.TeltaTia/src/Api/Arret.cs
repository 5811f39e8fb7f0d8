/*
 * JSON shape of one stop: its terminus, its identifier strings and the lines that serve it.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public class Arret
{
	/// <summary>
	/// This property has no initializer, so it stays null when the JSON has no terminus key.
	/// </summary>
	[JsonPropertyName("terminus")]
	public Terminus Terminus { get; set; }

	[JsonPropertyName("optc")]
	public string OPTC { get; set; } = string.Empty;

	[JsonPropertyName("arret")]
	public string StopId { get; set; } = string.Empty;

	[JsonPropertyName("lignes")]
	public List<Ligne> Lignes { get; set; } = new();
}
