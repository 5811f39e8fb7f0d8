/*
 * String constants naming custom grant types; unlike the client identifiers, they share no
 * computed prefix.
 */
namespace Calvora.Identity
{
    public static class GrantTypes
    {
        public const string Player = "evvavio_player";
        public const string ApiView = "evvavio_apiView";
        public const string EvtaVelWeb = "evvavio_evtavel_web";
        public const string Report = "evvavio_report";
        public const string ParkingUser = "evvavio_parking_user";
    }
}
