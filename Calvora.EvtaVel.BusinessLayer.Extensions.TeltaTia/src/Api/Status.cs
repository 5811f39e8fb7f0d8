/*
 * Code and message strings from a response; both stay null when their keys are missing.
 */
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

public class Status
{
	[JsonPropertyName("code")]
	public string Code { get; set; }


	[JsonPropertyName("message")]
	public string Message { get; set; }
}
