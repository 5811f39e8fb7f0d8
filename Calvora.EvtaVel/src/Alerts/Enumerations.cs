/*
 * Enumerations for alert state, the kind of resource an alert points at, threshold units and alert
 * list filters. The two filter enums start at 1.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.Alerts
{
	public enum AlertStatus
	{
		Active,
		Resolved,
		Expired
	}
	public enum AlertResourceType
	{
		None,
		Player,
		AccountGroup,
		TransportDataProvider,

	}

	public enum ThresholdUnit
	{
		None,
		Occurences,
		Percent,
		Bytes,
		Seconds,
		Temperature,
		Watts,
		Voltage
	}

	public enum AlertFilterStatus
	{
		ShowExpiredAlerts = 1,
		ShowResolvedAlerts = 2
	}

	public enum AlertFilterPreference
	{
		AllAlerts = 1,
		MyParameters = 2
	}

}
