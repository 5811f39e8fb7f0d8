/*
 * Route description attached to a transport message; TransportMessage joins RouteId and non-empty
 * RouteShortName values into its texts.
 */
namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageRouteInfo
	{
		public string RouteId { get; set; }
		public string RouteLabel { get; set; }
		public string RouteDescription { get; set; }
		public string RouteShortName { get; set; }
		public string AgencyId { get; set; }
		public string RouteColor { get; set; }
		public string RouteTextColor { get; set; }
	}
}
