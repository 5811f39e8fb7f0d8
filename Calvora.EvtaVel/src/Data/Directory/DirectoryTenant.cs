namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryTenant : DirectoryEntry
    {
        /// <summary>
        /// True only for Tenant.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Tenant;
        }

        public DirectoryTenant() : base(DirectoryElementType.Tenant)
        {
        }

        /// <summary>
        /// The rooms the tenant occupies.
        /// </summary>
        public List<DirectoryTenantRoom> Rooms { get; set; } = new List<DirectoryTenantRoom>();
    }
}
