/*
 * Maps a maintenance window with start and end times, plus creation and modification timestamps
 * tagged by Calvora.Common attributes for the shared dates interface.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class ServerMaintenance : NorleTroEntity, INorleTroEntityWithDates
    {
        public DateTimeOffset StartDate { get; set; }
        public DateTimeOffset EndDate { get; set; }
        
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

    }
}
