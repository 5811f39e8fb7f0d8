namespace Calvora.EvtaVel.Display
{
    /// <summary>
    /// What a display's sensors reported when last read. OK is 0.
    /// </summary>
    public enum DisplaySensorStatusResponse
    {
        OK = 0,
        UNKNOWN,
        UNKNOWN_ERROR,
        CONNECTION_FAILED,
        COMM_SCREEN_UNIT_BROKEN
    }

    public enum DisplayMode
    {
        Windowed,
        Fullscreen,
        Frameless,
        Absolute,
        Headless,
        // The names the player's display windows switch on.
        Standard,
        Borderless,
        FullScreenBorderless,
        VideoWall
    }

    public enum FocusMode
    {
        Default,
        FocusOnStart,
        FocusOnStartAndKeep,
        // The names the player's screen starter and display windows use.
        Main,
        PrimaryAudio,
        AfterFirst
    }
}
