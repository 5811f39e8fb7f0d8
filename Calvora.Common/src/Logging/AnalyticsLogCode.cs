/*
 * Analytics event kinds with implicit values 0 to 5, in declaration order.
 */
namespace Calvora.Common.Logging
{
    public enum AnalyticsLogCode
    {
        SessionStart,
        SessionEnd,
        OpenPage,
        InteractiveEvent,
        ClipStart,
        ClipEnd
    }

}
