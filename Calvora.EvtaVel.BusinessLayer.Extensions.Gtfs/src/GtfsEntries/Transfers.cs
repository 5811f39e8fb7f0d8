/*
 * Allowed fare transfers: none, once, twice, or unlimited as -1.
 */
namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public enum Transfers
    {
        Unlimited = -1,
        NoTransfers = 0,
        MayTransferOnce = 1,
        MayTransferTwice = 2,
    }
}
