namespace Calvora.EvtaVel.Products.Player
{
    /// <summary>
    /// Values are positional from 0, so inserting a member renumbers every later event; add new
    /// events at the end.
    /// </summary>
    public enum StatisticsEvent
    {
        // Generell
        AppStartup,

        // Uppdatering sker vid dessa tillfällen
        AppStart,
        AppClose,

        RetrievingDataFromServer,
        CheckForUpdate,
        UpdateEntity,

        // Statistikrapportering
        ContentRefresh,
        SendPlayerHealth,
        SendDisplayScreenshot,
        SendLogFiles,

        // Hantering av komponenter
        DownloadFile, // Tid i ms
        DownloadFileGroup, // Tid i ms
        DownloadFont, // Tid i ms

        // OAuth
        GetNewAccessToken,

        // GTFS
        ReadGtfsFile,
        GetGtfsData,

        KeyPress,
        HttpRequest,
        BrightnessChange,
        Tts,
        WaitForNetwork,
        Runtime,
        Sleep,
        DisplayRender,
        RenderSvg,
        ProfileChange
    }
}
