/*
 * Carries only a player id, with no other data.
 */
namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public class PlayerInfo
    {
        public long PlayerId { get; set; }

    }
}
