/*
 * Transport data container bound to the TeltaTia route, trip and message types, adding a response
 * Status next to the inherited GTFS-based data.
 */
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;
using Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia.Api;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.TeltaTia;

public class TeltaTiaTransportData : BaseGtfsTransportData<TeltaTiaRouteData, TeltaTiaTripData, GtfsServiceDisruption, TeltaTiaTransportMessage>
{
	public Status Status { get; set; }

	/// <summary>
	/// The clip goes straight to the base constructor; Status stays null until it is assigned.
	/// </summary>
	public TeltaTiaTransportData(TransportClip clip) : base(clip)
	{
	}
}
