using System;

namespace Calvora.Common
{
    /// <summary>
    /// Folder of content (files, playlists, templates...) inside an account group; its database
    /// twin is Calvora.DAL.Entities.DataGroup. Groups nest through ParentGroup.
    /// </summary>
    public class DataGroup : BaseEntity, IBaseEntityWithDates
    {
        public string Name { get; set; }

        /// <summary>
        /// Null when the group has no parent group.
        /// </summary>
        public long? ParentGroup { get; set; }

        public DataGroupType GroupType { get; set; }

        public long? GroupAccountId { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
    }
}
