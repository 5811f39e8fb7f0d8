/*
 * JSON shape of a text notice tied to an OPTC code and a stop, with its date, priority and level.
 */
using System;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

public class Message
{
	/// <summary>
	/// Unlike most API types here, these strings have no defaults, so missing keys leave them null.
	/// </summary>
	[JsonPropertyName("optc")]
	public string OPTC { get; set; }

	[JsonPropertyName("arret")]
	public string Arret { get; set; }

	[JsonPropertyName("date")]
	public DateTime Date { get; set; }

	[JsonPropertyName("texte")]
	public string Text { get; set; }

	[JsonPropertyName("priority")]
	public int Priority { get; set; }

	[JsonPropertyName("level")]
	public string Level { get; set; }
}
