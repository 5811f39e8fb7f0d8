/*
 * Top-level JSON body listing stops; when the key is absent the list keeps its initializer and
 * stays empty rather than null.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public class ArretsResponse
{
	[JsonPropertyName("arrets")]
	public List<Arret> Arrets { get; set; } = new();
}
