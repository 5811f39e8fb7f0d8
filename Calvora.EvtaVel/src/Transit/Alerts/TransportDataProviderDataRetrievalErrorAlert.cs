/*
 * Retrieval error alert for a transport data provider. SerializeDetails stores Name, Message and
 * ImportId, and Name reads and writes the base property.
 */
using Calvora.EvtaVel.Alerts;

namespace Calvora.EvtaVel.Transit.Alerts
{
	public class TransportDataProviderDataRetrievalErrorAlert : TransportDataProviderAlert
	{
		public TransportDataProviderDataRetrievalErrorAlert() : base(AlertCode.TransportDataProviderDataRetrievalError)
		{
		}
		public new string Name { get => base.Name; set => base.Name = value; }
		public string Message { get; set; }
		public string ImportId { get; set; }
	}
}
