using System;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    /// <summary>
    /// One raw log file of a player: its day, size, name under the player folder and full store path.
    /// </summary>
    public class PlayerRawLogReference
    {
        public DateOnly Date { get; set; }

        public long FileSize { get; set; }

        public string FileName { get; set; }

        public string Path { get; set; }
    }
}
