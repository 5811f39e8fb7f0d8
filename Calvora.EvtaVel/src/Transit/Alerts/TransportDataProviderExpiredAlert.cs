/*
 * Expired data alert for a transport data provider. SerializeDetails stores Name, made public over
 * the protected base one, along with DataFrom and DataTo.
 */
using Calvora.EvtaVel.Alerts;
using System;

namespace Calvora.EvtaVel.Transit.Alerts
{
	public class TransportDataProviderExpiredAlert : TransportDataProviderAlert
	{
		public TransportDataProviderExpiredAlert() : base(AlertCode.TransportDataProviderExpired)
		{
		}
		public new string Name { get => base.Name; set => base.Name = value; }
		public DateTime? DataFrom { get; set; }
		public DateTime? DataTo { get; set; }
	}
}
