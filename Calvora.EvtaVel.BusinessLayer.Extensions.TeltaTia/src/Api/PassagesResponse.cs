/*
 * Top-level JSON body for passages, combining a status with passage and message lists.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

public class PassagesResponse
{
	/// <summary>
	/// This property has no initializer, so it is null when the key is missing, while the two lists
	/// start empty.
	/// </summary>
	[JsonPropertyName("status")]
	public Status Status { get; set; }

	[JsonPropertyName("passages")]
	public List<Passage> Passages { get; set; } = new();

	[JsonPropertyName("messages")]
	public List<Message> Messages { get; set; } = new();
}
