namespace Calvora.EvtaVel.Playlist.Clips
{
    public enum DataNotAvailableHandlingOption
    {
        None,
        ShowEmptyTemplate,
        ShowExpectedOutput,
        UseBackup,
        Hidden,
        DeactivateClip,
        NoDataAvailableScreen
    }

    public enum DataEmptyListHandlingOption
    {
        Inherit,
        Keep,
        Skip
    }

    public enum InputSourceType
    {
        DefaultDevice,
        FirstAvailable,
        FrontCamera,
        BackCamera,
        HDMI1,
        HDMI2,
        DisplayPort1,
        DisplayPort2,
        DVI1,
        DVI2,
        Custom
    }

    public enum LiveStreamType
    {
        HLS,
        DASH,
        RTSP,
        RTP,
        UDP
    }

    /// <summary>
    /// Include keeps only the matching routes, Exclude drops them.
    /// </summary>
    public enum RouteFilterType
    {
        Include,
        Exclude
    }

    public enum RealtimeConfiguration
    {
        PreferRealtime,
        RealtimeOnly,
        ScheduleOnly
    }

    /// <summary>
    /// How a transport clip groups its trips; stored as an int in TransportClip.GroupBy.
    /// </summary>
    public enum TransportClipGroupBy
    {
        None,
        Route,
        Destination,
        AllDayByRoute,
        AllDayByDestination
    }
}
