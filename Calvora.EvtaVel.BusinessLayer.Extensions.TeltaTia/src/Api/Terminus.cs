/*
 * JSON pair of aile and quai strings describing a stop's terminus, both empty by default.
 */
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

public class Terminus
{
	[JsonPropertyName("aile")]
	public string Aile { get; set; } = string.Empty;

	[JsonPropertyName("quai")]
	public string Quai { get; set; } = string.Empty;
}
