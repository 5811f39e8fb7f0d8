/*
 * Names the kinds of client, numbered from zero in declared order.
 */
namespace Calvora.EvtaVel.Products.Player
{
    public enum SignalClientType
    {
        Iclient,
        Api_View,
        EvtaVelWeb
    }
}
