/*
 * Fare payment timing: on board (0) or before boarding (1).
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public enum PaymentMethod
{
    PaidOnBoard = 0,
    PaidBeforeBoarding = 1
}
