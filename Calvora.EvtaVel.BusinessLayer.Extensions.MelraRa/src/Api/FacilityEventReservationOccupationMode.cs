/*
 * Occupation modes of a reservation, with Exclusive as zero, the default.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public enum FacilityEventReservationOccupationMode
    {
        Exclusive = 0,

        Cohabitation = 1,

        Group = 2,

    }
}
