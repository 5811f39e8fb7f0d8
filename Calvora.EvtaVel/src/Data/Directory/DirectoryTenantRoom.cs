using Calvora.Common;

namespace Calvora.EvtaVel.Data.Directory
{
    /// <summary>
    /// Ties a tenant to a room it occupies.
    /// </summary>
    public class DirectoryTenantRoom : BaseEntity
    {
        public long DirectoryTenantId { get; set; }

        public long DirectoryRoomId { get; set; }
    }
}
