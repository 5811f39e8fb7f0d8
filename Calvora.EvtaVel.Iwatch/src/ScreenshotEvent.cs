/*
 * Follows a screenshot through its stages, Request, Taken, Processed and Uploaded, using the stage
 * name as the subtype. A request can ask for full resolution, and two string constants name the
 * server and status-manager destinations.
 */
namespace Calvora.EvtaVel.Iwatch;

public class ScreenshotEvent : IWatchEvent
{
    public static string TypeName = "ScreenshotEvent";
    public static string SendToServerEvent = "SendToServer";
    public static string SendToStatusManagerEvent = "SendToStatusManager";

    public enum SubTypesList
    {
        /// <summary>
        /// Numbering starts at 1. Only the name reaches the base event, not the number.
        /// </summary>
        Request = 1,
        Taken,
        Processed,
        Uploaded
    }

    public bool RequestFullResolutionScreenshot { get; private set; }

    /// <summary>
    /// Uses an Undefined source and a normal-resolution request.
    /// </summary>
    public ScreenshotEvent(SubTypesList subType) : this(subType.ToString())
    {
    }

    public ScreenshotEvent(string subType, IWatchEventSource eventSource = IWatchEventSource.Undefined, bool requestFullResolutionScreenshot = false)
        : base(TypeName, subType, eventSource)
    {
        // The setter is private, so this flag is fixed once the event is built.
        RequestFullResolutionScreenshot = requestFullResolutionScreenshot;
    }
}
