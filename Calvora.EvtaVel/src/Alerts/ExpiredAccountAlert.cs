/*
 * Account group alert with code ExpiredAccount. It declares no properties, so SerializeDetails
 * returns null.
 */
namespace Calvora.EvtaVel.Alerts
{
    public class ExpiredAccountAlert : AccountGroupAlert
    {
		public ExpiredAccountAlert() : base(AlertCode.ExpiredAccount)
		{
		}
	}
}
