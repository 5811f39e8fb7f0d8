/*
 * JSON shape of one upcoming passage at a stop: line, direction, destination, time text and status
 * flags. Strings default to empty and flags to false when their keys are missing, so absent fields
 * never surface as null text.
 */
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

public class Passage
{
	[JsonPropertyName("optc")]
	public string OPTC { get; set; } = string.Empty;

	[JsonPropertyName("arret")]
	public string Arret { get; set; } = string.Empty;

	[JsonPropertyName("ligne")]
	public string Ligne { get; set; } = string.Empty;

	[JsonPropertyName("direction")]
	public string Direction { get; set; } = string.Empty;

	[JsonPropertyName("destination")]
	public string Destination { get; set; } = string.Empty;

	/// <summary>
	/// The time stays raw text; nothing in this type parses it.
	/// </summary>
	[JsonPropertyName("horaire")]
	public string Horaire { get; set; } = string.Empty;

	[JsonPropertyName("accessibilite")]
	public bool Accessibilite { get; set; }

	[JsonPropertyName("congestion")]
	public bool Congestion { get; set; }

	[JsonPropertyName("notesVoyage")]
	public string NotesVoyage { get; set; } = string.Empty;

	[JsonPropertyName("arriveeImminente")]
	public bool ArriveeImminente { get; set; }

	/// <summary>
	/// The JSON key aMessage maps to this differently named property.
	/// </summary>
	[JsonPropertyName("aMessage")]
	public bool HasMessage { get; set; }

	[JsonPropertyName("reel")]
	public bool Reel { get; set; }
}
