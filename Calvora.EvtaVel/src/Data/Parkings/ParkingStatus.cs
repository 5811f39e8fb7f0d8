/*
 * Parking entry status values; Open is the only one defined.
 */
namespace Calvora.EvtaVel.Data.Parkings
{
    public enum ParkingStatus
    {
        Open
    }
}
