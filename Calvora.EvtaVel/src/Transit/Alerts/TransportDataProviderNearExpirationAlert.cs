/*
 * Near-expiration alert recording the data range DataFrom to DataTo. Name is redeclared public so
 * that SerializeDetails includes it.
 */
using Calvora.EvtaVel.Alerts;
using System;

namespace Calvora.EvtaVel.Transit.Alerts
{
	public class TransportDataProviderNearExpirationAlert : TransportDataProviderAlert
	{
		public TransportDataProviderNearExpirationAlert() : base(AlertCode.TransportDataProviderNearExpiration)
		{
		}
		public new string Name { get => base.Name; set => base.Name = value; }
		public DateTime? DataFrom { get; set; }
		public DateTime? DataTo { get; set; }
	}
}
