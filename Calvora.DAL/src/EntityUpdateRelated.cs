/*
 * Attaches one more required name and identifier pair, each up to 255 characters, to the
 * EntityUpdate whose key is in EntityUpdateId.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class EntityUpdateRelated : NorleTroEntity
    {
        public long EntityUpdateId { get; set; }

        [StringLength(255)]
        [Required]
        public string Name { get; set; }
        [StringLength(255)]
        [Required]
        public string Identifier { get; set; }

        [RelatedEntity(RelationType.Parent, "EntityUpdateId")]
        public EntityUpdate EntityUpdate { get; set; }
    }
}
