/*
 * Streams a player's proof-of-play events asynchronously for a from-to time window.
 */
namespace Calvora.EvtaVel.BusinessLayer.ProofOfPlay
{
    public interface IProofOfPlayProvider
    {
        IAsyncEnumerable<ProofOfPlayEvent> GetProofOfPlayForPlayer(long playerId, DateTime from, DateTime to);
    }
}
