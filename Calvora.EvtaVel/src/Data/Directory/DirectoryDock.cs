/*
 * Directory entry of the Dock kind that can point to one optional DirectoryStatus through
 * StatusId, with the status loaded eagerly.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryDock : DirectoryEntry
    {
        #region Methods

        /// <summary>
        /// True only for DirectoryElementType.Dock.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Dock;
        }

        #endregion

        #region Constructors

        public DirectoryDock() : base(DirectoryElementType.Dock)
        {

        }

        #endregion
        #region Properties

        public long? StatusId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(StatusId), required: false, lazyload: false)]
        public DirectoryStatus? Status { get; set; }
        #endregion
    }
}
