namespace Calvora.EvtaVel.Iclient.Common.Configuration;

/// <summary>
/// Folders the player stores its content and data in.
/// </summary>
public class PathsConfiguration
{
    /// <summary>
    /// Address prefix under which the player page asks the local web server for content files; the
    /// server maps it to the Content folder.
    /// </summary>
    public const string DataScheme = "/files/";

    /// <summary>
    /// Downloaded files; fonts and external data sit in its "fonts" and "external" subfolders.
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// Local state such as the last update times and the cache (its "cache" subfolder).
    /// </summary>
    public string Data { get; set; }

    public string WorkingDirectory { get; set; }
}
