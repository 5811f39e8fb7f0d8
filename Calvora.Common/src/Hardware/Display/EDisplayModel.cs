/*
 * Display hardware models with explicit numeric codes; None is 0, and the other codes are not
 * contiguous.
 */
namespace Calvora.Common.Hardware.Display
{
    public enum EDisplayModel
    {
        None = 0,
        CZLED = 7,
        WatchdogAttached = 8,
        LedNet = 10,
        Teldevo = 11,
        Teleste = 12,
        RoomAlert = 13
    }
}
