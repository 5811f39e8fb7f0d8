/*
 * Enumerates eight operation kinds with explicit integer values from zero to seven.
 */
namespace Calvora.EvtaVel.BusinessLayer.Authorizations
{
    public enum Operations
    {
        Read = 0,
        Create = 1,
        Update = 2,
        CreateOrUpdate = 3,
        InsertInto = 4,
        Delete = 5,
        EditContent = 6,
        ParkingQuery = 7,
    }
}
