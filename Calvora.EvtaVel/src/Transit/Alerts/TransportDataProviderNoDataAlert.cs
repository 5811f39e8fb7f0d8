/*
 * Alert with code TransportDataProviderNoData. SerializeDetails writes Name, DataFrom and DataTo,
 * and ReadSerializedDetails sets them back by name.
 */
using Calvora.EvtaVel.Alerts;
using System;

namespace Calvora.EvtaVel.Transit.Alerts
{
	public class TransportDataProviderNoDataAlert : TransportDataProviderAlert
	{
		public TransportDataProviderNoDataAlert() : base(AlertCode.TransportDataProviderNoData)
		{
		}
		public new string Name { get => base.Name; set => base.Name = value; }
		public DateTime? DataFrom { get; set; }
		public DateTime? DataTo { get; set; }
	}
}
