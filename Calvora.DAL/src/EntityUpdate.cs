/*
 * Records one change to a named entity, identified by Name and Identifier with an optional parent
 * pair, the time, an optional user, a content string and an operation byte. It also holds the
 * player, group account and related-entity rows that hang off it.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class EntityUpdate : NorleTroEntity
    {
        public EntityUpdate()
        {
			this.PlayerEntityUpdates = new HashSet<PlayerEntityUpdate>();
			this.GroupAccountEntityUpdates = new HashSet<GroupAccountEntityUpdate>();
            EntityUpdateRelated = new HashSet<EntityUpdateRelated>();
        }

		[StringLength(255)]
		[Required]
		public string Name { get; set; }
		[StringLength(255)]
		[Required]
		public string Identifier { get; set; }
		[StringLength(255)]
		public string ParentName { get; set; }
		[StringLength(255)]
		public string ParentIdentifier { get; set; }
		public DateTimeOffset LastUpdate { get; set; }
		/// <summary>
		/// Nullable, so an update can be stored with no user behind it.
		/// </summary>
		public long? UserId { get; set; }

        [RelatedEntity(RelationType.Parent, "UserId")]
        public Iuser User { get; set; }

		public string Content { get; set; }
		public byte Operation { get; set; }

		public ICollection<PlayerEntityUpdate> PlayerEntityUpdates { get; set; }
		public ICollection<GroupAccountEntityUpdate> GroupAccountEntityUpdates { get; set; }
        public ICollection<EntityUpdateRelated> EntityUpdateRelated { get; set; }
	}
}
