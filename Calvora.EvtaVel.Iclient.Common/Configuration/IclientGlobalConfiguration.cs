namespace Calvora.EvtaVel.Iclient.Common.Configuration;

/// <summary>
/// Process-wide settings of the player. The program sets them at start-up from its app settings
/// (HeadlessMode, CleanOnStart, Debug) and from the local web server once it listens
/// (LocalServerBaseUrl); every other part only reads them.
/// </summary>
public static class IclientGlobalConfiguration
{
    /// <summary>
    /// Allows several player processes at once.
    /// </summary>
    public static bool HeadlessMode { get; set; }

    /// <summary>
    /// Runs the first useless-files cleanup shortly after start rather than at midnight.
    /// </summary>
    public static bool CleanOnStart { get; set; }

    /// <summary>
    /// Debug logging, browser developer tools and dumps of the scripts sent to the player page.
    /// </summary>
    public static bool Debug { get; set; }

    /// <summary>
    /// Base address of the local web server, without a trailing slash (e.g. http://127.0.0.1:5123).
    /// Null until the server has started.
    /// </summary>
    public static string LocalServerBaseUrl { get; set; }
}
