/*
 * JSON pair of a line number and its direction, both left as empty strings when their keys are
 * absent.
 */
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

public class Ligne
{
	[JsonPropertyName("ligne")]
	public string Number { get; set; } = string.Empty;

	[JsonPropertyName("direction")]
	public string Direction { get; set; } = string.Empty;
}
