/*
 * Pairs a display id with an IplayerUpdate, which starts out empty so it can be filled in
 * directly.
 */
using Calvora.EvtaVel.Iplayer.Update;

namespace Calvora.EvtaVel.Iclient.Core.Update
{
    class UpdatesByDisplay
    {
        public IplayerUpdate Update { get; set; } = new IplayerUpdate();

        public UpdatesByDisplay() { }

        public UpdatesByDisplay(long displayId)
        {
            this.DisplayId = displayId;
        }

        public long DisplayId { get; set; }
    }
}
