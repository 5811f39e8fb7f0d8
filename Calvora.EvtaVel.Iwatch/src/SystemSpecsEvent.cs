/*
 * Carries system specification details through the event pipeline in two stages, Request and
 * Processing, named by subtype. Details come either from the caller or as a new empty instance.
 */
using Calvora.EvtaVel.Products.Player;

namespace Calvora.EvtaVel.Iwatch;

public class SystemSpecsEvent : IWatchEvent
{
	public static string TypeName = "SystemSpecsEvent";

	public enum SubTypesList
	{
		Request = 1,
		Processing
	}

	public PlayerAdvanceDetails PlayerAdvanceDetails { get; private set; }

	/// <summary>
	/// Used when no details are known yet, so the source stays Undefined.
	/// </summary>
	public SystemSpecsEvent(SubTypesList subType) : base(TypeName, subType.ToString(), IWatchEventSource.Undefined)
	{
		// A new empty instance, so the property is not left unset.
		PlayerAdvanceDetails = new PlayerAdvanceDetails();
	}

	public SystemSpecsEvent(SystemSpecsEvent.SubTypesList subType, Calvora.EvtaVel.Products.Player.PlayerAdvanceDetails playerAdvanceDetails, IWatchEventSource eventSource = IWatchEventSource.Undefined)
		: base(TypeName, subType.ToString(), eventSource)
	{
		// Stored as given, without a copy.
		PlayerAdvanceDetails = playerAdvanceDetails;
	}
}
