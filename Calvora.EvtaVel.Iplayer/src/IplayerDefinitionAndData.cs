/*
 * Pairs a player definition with its player data.
 */
namespace Calvora.EvtaVel.Iplayer
{
    public class IplayerDefinitionAndData
    {
        public IplayerDefinitionAndData()
        {

        }

        public IplayerDefinition Definition { get; set; }
        public PlayerData Data { get; set; }
    }
}
