/*
 * Account group alert for FacebookError. Its Name and Message are the properties SerializeDetails
 * writes as JSON.
 */
namespace Calvora.EvtaVel.Alerts
{
	public class FacebookErrorAlert : AccountGroupAlert
	{
		public FacebookErrorAlert() : base(AlertCode.FacebookError)
		{
		}

		public string Name { get; set; }
		public string Message { get; set; }
	}
}
