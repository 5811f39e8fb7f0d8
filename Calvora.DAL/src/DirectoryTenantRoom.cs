namespace Calvora.DAL.Entities
{
    using Calvora.Common;

    /// <summary>
    ///     Representa la relación entre un inquilino y un cuarto del directorio.
    /// </summary>
    public class DirectoryTenantRoom : NorleTroEntity
    {
        /// <summary>
        ///     Id DirectoryTenantId
        /// </summary>
        public long DirectoryTenantId { get; set; }

        /// <summary>
        ///     Relación a  la table DirectoryTenant
        /// </summary>
        [RelatedEntity(RelationType.Parent, nameof(DirectoryTenantId), false, false)]
        public DirectoryTenant DirectoryTenant { get; set; }

        /// <summary>
        ///     Id DirectoryRoomId
        /// </summary>
        public long DirectoryRoomId { get; set; }

        /// <summary>
        ///     Relación a la table DirectoryRoom
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryRoomId), false, false)]
        public DirectoryRoom DirectoryRoom { get; set; }
    }
}
