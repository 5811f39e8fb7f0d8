namespace Calvora.EvtaVel.Playlist.Clips
{
    /// <summary>
    /// The kind of a clip; each clip class names its own with ClipTypeAttribute.
    /// </summary>
    public enum PlaylistClipType
    {
        Media,
        Message,
        ExternalData,
        Weather,
        Directory,
        Schedule,
        WebPage,
        Playlist,
        StaticTemplate,
        Transport,
        Parking,
        GoogleSlides,
        InputSource,
        LiveStream,
        Facebook,
        ReferenceClip,
        OutlookCalendar,
        Office365,
        RealEstate
    }

    /// <summary>
    /// Refines a clip type; a stored null reads as NoSubType.
    /// </summary>
    public enum PlaylistClipSubType
    {
        NoSubType = 0,
        RSS,
        JDM_ParkingData,
        Word,
        Excel,
        Powerpoint,
        Undefined,
        RealEstateTransactionCount,
        RealEstateTopAgents,
        RealEstateTopOffices
    }
}
