/*
 * Statuses of a facility event, numbered from 1, with no zero member.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa.Api
{
    public enum FacilityEventStatus
    {
        InPlanification = 1,

        Confirmed = 2,

        Cancelled = 3,

        Reported = 4,

    }
}
