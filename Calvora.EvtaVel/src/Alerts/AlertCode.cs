/*
 * Lists every kind of alert. Each member's Threshold attribute gives its unit and says whether
 * value, duration, critical thresholds, negatives, decimals or sub-codes are accepted; value,
 * duration and thresholds stay on unless switched off. Each member sits in one of BaseAlert's
 * category lists, and a member left out of all of them makes IsInfo true for every user
 * preference.
 */
namespace Calvora.EvtaVel.Alerts
{
    public enum AlertCode
	{
		[Threshold(Unit = ThresholdUnit.Percent)]
		FreeMemory = 1,
		[Threshold(Unit = ThresholdUnit.Bytes)]
		FreeHardDisk,
		[Threshold(SupportsValue = false)]
		DisplayFrozen,
		[Threshold(SupportsValue = false)]
		AppNotVisible,
		[Threshold(Unit = ThresholdUnit.Occurences)]
		DataProviderFallback,
		[Threshold(SupportsValue = false)]
		OutdatedOs,
		[Threshold(SupportsValue = false, SupportsDuration = false)]
		OsUpdateRequired,
		[Threshold(Unit = ThresholdUnit.Temperature, CanBeNegative = true)]
		CpuTemp,
		[Threshold(SupportsValue = false)]
		SystemUpgradePending,
		/// <summary>
		/// Numbering jumps from 9 to 12 here. No Unit is given, so DisplaySensors gets
		/// ThresholdUnit.None.
		/// </summary>
		[Threshold(HasSubCodes = true)]
		DisplaySensors = 12,
		[Threshold(Unit = ThresholdUnit.Percent)]
		CpuLoad,
		[Threshold(Unit = ThresholdUnit.Occurences)]
		FailedContentUpdates,
		[Threshold(Unit = ThresholdUnit.Occurences)]
		FailedDisplayStart,
		[Threshold(Unit = ThresholdUnit.Occurences)]
		IClientFailedToStart,
		[Threshold(Unit = ThresholdUnit.Occurences)]
		UnstableSignalConnection,
		[Threshold(Unit = ThresholdUnit.Occurences)]
		RenderProcessCrash,
		[Threshold(Unit = ThresholdUnit.Occurences)]
		ExternalDataDownloadFailed,
		[Threshold(SupportsValue = false)]
		DisplayCountMismatch,
		/// <summary>
		/// Implicit numbering would give 21 anyway, so a member added after DisplaySensors would
		/// push DisplayCountMismatch onto this same value.
		/// </summary>
		[Threshold(Unit = ThresholdUnit.Occurences)]
		WebClipFailedToOpen = 21,
		[Threshold(SupportsThresholds = false)]
		ExpiredAccount,
		[Threshold(SupportsThresholds = false)]
		TransportDataProviderNoData,
		[Threshold(SupportsThresholds = false)]
		TransportDataProviderNearExpiration,
		[Threshold(SupportsThresholds = false)]
		TransportDataProviderExpired,
		[Threshold(SupportsThresholds = false)]
		TransportDataProviderDataImportError,
		[Threshold(SupportsThresholds = false)]
		TransportDataProviderDataRetrievalError,
		[Threshold(Unit = ThresholdUnit.Bytes)]
		BandwidthUsage = 28,
		[Threshold(SupportsValue = false)]
		OfflinePlayer,
		/// <summary>
		/// Pinned to 31, which leaves 30 unused; the codes after it continue from 32.
		/// </summary>
		[Threshold(SupportsValue = false, SupportsDuration = false)]
		FacebookError = 31,
		[Threshold(Unit = ThresholdUnit.Seconds, CanBeNegative = true)]
		TimeDifference,
		[Threshold(SupportsValue = false)]
		HasSystemNotifications,
		[Threshold(SupportsValue = false)]
		VersionUpdateRequired,
		[Threshold(Unit = ThresholdUnit.Voltage, IsDecimal = true)]
		InputVoltage,
	}
}
