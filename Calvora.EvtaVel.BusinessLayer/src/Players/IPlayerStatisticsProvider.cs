/*
 * Streams a player's statistics events asynchronously for a from-to time window.
 */
namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public interface IPlayerStatisticsProvider
    {
        IAsyncEnumerable<PlayerStatisticsEvent> GetStatisticsForPlayer(long playerId, DateTime from, DateTime to);
    }
}
