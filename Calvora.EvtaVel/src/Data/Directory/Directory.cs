using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.EvtaVel.Data.Directory
{
    /// <summary>
    /// A directory of an account group: its buildings, tenants, rooms, maps and other entries.
    /// </summary>
    public class Directory : BaseEntity, IBaseEntityWithDates, IEntitySoftDelete
    {
        public long? AccountGroupId { get; set; }

        [StringLength(255)]
        public string Name { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public bool Deleted { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(DirectoryEntry.DirectoryId))]
        public List<DirectoryEntry> Entries { get; set; } = new List<DirectoryEntry>();
    }
}
