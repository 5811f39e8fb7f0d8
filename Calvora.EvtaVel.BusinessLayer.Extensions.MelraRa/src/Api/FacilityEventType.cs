/*
 * Kinds of facility event, numbered from 1, with no zero member.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public enum FacilityEventType
    {
        FacilityReservation = 1,

        Unavailable = 2,

        Closed = 3,

    }
}
