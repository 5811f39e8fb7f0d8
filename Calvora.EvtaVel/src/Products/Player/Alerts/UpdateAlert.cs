/*
 * Enumerates the categories an update can belong to and the states an update can be in, both
 * starting at zero.
 */
namespace Calvora.EvtaVel.Products.Player.Alerts
{
	public enum UpdateCategory
	{
		Applications=0,
		CriticalUpdates,
		DefinitionUpdates,
		Drivers,
		FeaturePacks,
		SecurityUpdates,
		ServicePacks,
		Tools,
		UpdateRollups,
		Updates
	}
	public enum UpdateState
	{
		Installed=0,					//Redan installerade
		Pending, 						//Väntar
		Downloaded, 					//Hämtade
		Failed							//Misslyckade
	}
}
