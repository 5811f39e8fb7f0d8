/*
 * A named container of display groups that may sit under a data group and is joined through link
 * rows to data providers and transport message collections.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class TransportMessageDisplayGroupCollection : NorleTroEntity, INorleTroEntityWithDates
    {
        /// <summary>
        /// All three collections start empty, so a new instance holds no null collection until a
        /// caller assigns one.
        /// </summary>
        public TransportMessageDisplayGroupCollection()
        {
            TransportMessageDisplayGroups = new HashSet<TransportMessageDisplayGroup>();
            TransportMessageDisplayGroupCollectionDataProviders = new HashSet<TransportMessageDisplayGroupCollectionDataProvider>();
            TransportMessageCollectionDisplayGroupCollections = new HashSet<TransportMessageCollectionDisplayGroupCollection>();
        }

        [StringLength(255)]
        public string Name { get; set; } = null!;
        /// <summary>
        /// Null when the collection belongs to no data group; the DataGroup navigation below
        /// follows this key as its parent container.
        /// </summary>
        public long? DataGroupId { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(RelationType.ParentContainer, "DataGroupId")]
        public virtual DataGroup? DataGroup { get; set; }

        [RelatedEntityList(RelationType.Child, "Id", false)]
        public virtual ICollection<TransportMessageDisplayGroup> TransportMessageDisplayGroups { get; set; }
        /// <summary>
        /// These two link collections carry no relation attribute, unlike the display groups above.
        /// </summary>
        public virtual ICollection<TransportMessageDisplayGroupCollectionDataProvider> TransportMessageDisplayGroupCollectionDataProviders { get; set; }
        public virtual ICollection<TransportMessageCollectionDisplayGroupCollection> TransportMessageCollectionDisplayGroupCollections { get; set; }
    }
}
