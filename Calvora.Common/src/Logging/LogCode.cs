/*
 * Lists every coded log event. Each member carries a LogLevel attribute, holding a
 * Microsoft.Extensions.Logging level and a boolean, and a LogPriority attribute, holding Low or
 * High and an integer. The LogCode overloads of ICalvoraLogger take these members, so severity and
 * priority are fixed per event rather than chosen at each call site. Members have no explicit
 * values, so each one's number is its position in declaration order, starting at 0.
 */
using Microsoft.Extensions.Logging;

namespace Calvora.Common.Logging
{
    /// <summary>
    /// Because the values are implicit, inserting or reordering a member changes the number of
    /// every member after it, and any stored or transmitted numeric value would then name a
    /// different event.
    /// </summary>
    public enum LogCode
    {
        /// <summary>
        /// Clip start and clip end have identical attributes, so both are logged at the same level
        /// and priority.
        /// </summary>
        [LogLevel(LogLevel.Trace, true)]
        [LogPriority(LogPriority.Low, 0)]
        Logs_Playlist_ClipStart,

        [LogLevel(LogLevel.Trace, true)]
        [LogPriority(LogPriority.Low, 0)]
        Logs_Playlist_ClipEnd,

        /// <summary>
        /// Switching to real-time data is Information, but switching to fallback data is Warning; a
        /// filter with Warning as its minimum level would keep only the fallback switch.
        /// </summary>
        [LogLevel(LogLevel.Information, true)]
        [LogPriority(LogPriority.High, 0)]
        DataProvider_ChangeToRealTimeData,

        [LogLevel(LogLevel.Warning, true)]
        [LogPriority(LogPriority.High, 0)]
        DataProvider_ChangeToFallbackData,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        DataProvider_GatheringError,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        StatusChange,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        EmailSent,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        JobResult,

        /// <summary>
        /// One of only two Critical members; the other is Api_Unexpected_Exception.
        /// </summary>
        [LogLevel(LogLevel.Critical, false)]
        [LogPriority(LogPriority.High, 0)]
        Logs_Display_FetchError,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.Low, 0)]
        Logs_Iplayer_Error,

        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.Low, 0)]
        Logs_Iplayer_BrowserError,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.Low, 0)]
        Logs_Iplayer_Start,

        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_Failed_EntityUpdate,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_Exception_EntityUpdate,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_NotifyUpdateError,

        /// <summary>
        /// The two skipped-update codes are the only members whose priority integer is 60 rather
        /// than 0.
        /// </summary>
        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.Low, 60)]
        Iclient_Skipped_FailedUpdate,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.Low, 60)]
        Iclient_Skipped_ProcessedUpdate,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.Low, 0)]
        Iclient_ProcessUpdate,

        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_FailReadSignalConnectionTime,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_DownloadPlayerData,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_PlayerStart,

        /// <summary>
        /// Fetching and saving an entity log at Debug, while a failed save logs at Error; with a
        /// minimum level above Debug, only the failure remains.
        /// </summary>
        [LogLevel(LogLevel.Debug, false)]
        [LogPriority(LogPriority.Low, 0)]
        Iclient_FetchEntity,

        [LogLevel(LogLevel.Debug, false)]
        [LogPriority(LogPriority.Low, 0)]
        Iclient_SaveEntity,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_SaveEntityError,

        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_FailedStartJob,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_JobError,

        /// <summary>
        /// The SignalR pair differs in the boolean flag, which is false for connection errors and
        /// true for status changes.
        /// </summary>
        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        SignalR_ConnectionError,

        [LogLevel(LogLevel.Information, true)]
        [LogPriority(LogPriority.Low, 0)]
        SignalR_StatusChange,

        /// <summary>
        /// API codes are all High priority: unauthorized access is Warning, an unexpected exception
        /// is Critical, and a missing file is Error.
        /// </summary>
        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        Api_Unauthorized_Exception,

        [LogLevel(LogLevel.Critical, false)]
        [LogPriority(LogPriority.High, 0)]
        Api_Unexpected_Exception,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        Api_File_NotFound,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        RealEstate_FetchGroupConfigError,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        RealEstate_Start_UpdateData,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        RealEstate_End_UpdateData,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        RealEstate_UpdateDataError,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        RealEstate_FailedDownloadImage,

        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        RequestCanceled,

        /// <summary>
        /// A general download failure is Warning, but a timeout is only Debug, so timeouts drop out
        /// first when the minimum level is raised.
        /// </summary>
        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        File_DownloadFailedError,

        [LogLevel(LogLevel.Debug, false)]
        [LogPriority(LogPriority.High, 0)]
        File_DownloadFailed_TimeoutReach,
    

        /// <summary>
        /// A failed save and exceeding the memory size limit are Warning, while a failed removal is
        /// Debug.
        /// </summary>
        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        CachingStore_FailedSave,

        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        CachingStore_MaxMemorySizeError,

        [LogLevel(LogLevel.Debug, false)]
        [LogPriority(LogPriority.High, 0)]
        CachingStore_CannotRemove,

        /// <summary>
        /// Invalid Excel and XML files log at Debug yet have High priority, which shows that level
        /// and priority are set independently.
        /// </summary>
        [LogLevel(LogLevel.Debug, false)]
        [LogPriority(LogPriority.High, 0)]
        InvalidExcelFile,

        [LogLevel(LogLevel.Debug, false)]
        [LogPriority(LogPriority.High, 0)]
        InvalidXmlFile,

        [LogLevel(LogLevel.Error, false)]
        [LogPriority(LogPriority.High, 0)]
        SerializationError,

        [LogLevel(LogLevel.Trace, true)]
        [LogPriority(LogPriority.Low, 0)]
        InteractiveEvent,

        [LogLevel(LogLevel.Information, false)]
        [LogPriority(LogPriority.High, 0)]
        NoLicenceSignal,

        /// <summary>
        /// The three upgrade codes share Information level, a true flag and High priority.
        /// </summary>
        [LogLevel(LogLevel.Information, true)]
        [LogPriority(LogPriority.High, 0)]
        UpgradeVersionScheduled,

        [LogLevel(LogLevel.Information, true)]
        [LogPriority(LogPriority.High, 0)]
        UpgradeVersionStart,

        [LogLevel(LogLevel.Information, true)]
        [LogPriority(LogPriority.High, 0)]
        UpgradeVersionSuccess,

        [LogLevel(LogLevel.Warning, true)]
        [LogPriority(LogPriority.High, 0)]
        RenderProcessHasExited,

        /// <summary>
        /// These gathering codes sit far from DataProvider_GatheringError because members are
        /// appended at the end, which keeps earlier numbers unchanged.
        /// </summary>
        [LogLevel(LogLevel.Debug, true)]
        [LogPriority(LogPriority.Low, 0)]
        DataProvider_GatheringSuccess,

        [LogLevel(LogLevel.Debug, true)]
        [LogPriority(LogPriority.Low, 0)]
        DataProvider_GatheringFallback,

        [LogLevel(LogLevel.Error, true)]
        [LogPriority(LogPriority.High, 0)]
        Iclient_FailedToStart,

        [LogLevel(LogLevel.Warning, true)]
        [LogPriority(LogPriority.Low, 0)]
        ExternalData_DownloadFailed,

        [LogLevel(LogLevel.Debug, true)]
        [LogPriority(LogPriority.Low, 0)]
        ExternalData_DownloadSuccess,

        [LogLevel(LogLevel.Warning, true)]
        [LogPriority(LogPriority.High, 0)]
        ExternalData_InvalidFile,

        [LogLevel(LogLevel.Warning, true)]
        [LogPriority(LogPriority.High, 0)]
        WebClip_FailedToOpen,

        /// <summary>
        /// Declared apart from the other File_ codes; moving it beside them would renumber every
        /// member in between.
        /// </summary>
        [LogLevel(LogLevel.Warning, false)]
        [LogPriority(LogPriority.High, 0)]
        File_DownloadFailed_WrongETag,

        /// <summary>
        /// Last member; new codes belong after it so that existing numbers stay the same.
        /// </summary>
        [LogLevel(LogLevel.Debug, true)]
        [LogPriority(LogPriority.Low, 0)]
        ExternalData_NotModified,
    }
}
