/*
 * Checks that the player's one definition provider gives one definition and two display data sets
 * when they are asked for from several threads at once. The test first waits until the shared
 * player is ready and both displays are stored locally. Then, twenty times, it clears the provider
 * cache and starts the definition request for display 7 alongside data requests for displays 7 and
 * 8 on the thread pool.
 */
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.Iclient.Core;
using Calvora.EvtaVel.Iplayer;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Program.Tests.Player
{
    [Collection("Player")]
    public class ConcurrentDisplaysTests
    {
        private readonly PlayerCoreFixture player;

        public ConcurrentDisplaysTests(PlayerCoreFixture player)
        {
            this.player = player;
        }

        /// <summary>
        /// The two windows load their definition and data at once, as the local server's /definition and
        /// /data do, from the player's one definition provider.
        /// </summary>
        [Fact]
        public async Task Both_displays_load_their_definition_and_data_at_once()
        {
            var provider = IclientCore.Container.GetRequiredService<IDefinitionProvider>();
            // Waiting for display 8's renamed name means the entity update from the initial sync
            // has been applied, so the provider reads settled local data.
            await PlayerCoreFixture.WaitForAsync(async () => IclientCore.Ready && await player.LocalDisplayAsync(7) != null && (await player.LocalDisplayAsync(8))?.Name == "Hall, renamed");

            for (int round = 0; round < 20; round++)
            {
                // Clearing the cache first makes each round build definition and data concurrently
                // instead of reading what the previous round cached.
                await provider.InvalidateCacheAsync();
                var definition = Task.Run(() => provider.GetPlayerDefinitionAsync(7, IclientCore.FilePath));
                var data = new[] { 7L, 8L }.Select(id => Task.Run(() => provider.GetPlayerDataAsync(id, false, IclientCore.FilePath))).ToList();

                Assert.Equal(PlayerCoreFixture.PlayerId, (await definition).ScreenContent.Id);
                // Task.WhenAll keeps input order, so each data set's player-info source must name
                // the display it was asked for: 7 then 8, never swapped.
                Assert.Equal(new long[] { 7, 8 }, (await Task.WhenAll(data)).Select(d => ((PlayerInfoDataSource)d.GetComponentDatasourceByKey("_PlayerInfo").Single().Data).DisplayId));
            }
        }
    }
}
