/*
 * Holds a private client identifier string that only this class can read.
 */
namespace Calvora.EvtaVel.Iwatch
{
    public class Constants
    {
        private const string ClientId = "Calvora.Iclient";
    }
}
