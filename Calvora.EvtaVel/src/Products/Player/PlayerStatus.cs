/*
 * Lists a player's statuses. Inactive is -1, so the default value 0 is Unmonitored.
 */
namespace Calvora.EvtaVel.Products.Player
{
    public enum PlayerStatus
    {
        Inactive = -1,
        Unmonitored = 0,
        OK = 1,
        Warning = 2,
        Error = 3,
        Disconnected = 4,
        PlayerOff = 5,
        NoConnectionScreenControllingUnit = 6,
        Maintenance = 7,
        New = 8
    }
}
