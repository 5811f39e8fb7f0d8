/*
 * GTFS message subtype that also carries Arret and OPTC strings, both null until assigned.
 */
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia;

public class TeltaTiaTransportMessage : GtfsTransportMessage
{
	public string Arret { get; set; }

	public string OPTC { get; set; }
}
