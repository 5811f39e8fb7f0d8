/*
 * Entity holding a name for another entity, identified by the entity's id, its entity type and a
 * language code, so one entity can carry one name per language.
 */
using System.ComponentModel.DataAnnotations;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class LogsEntityName : NorleTroEntity
    {
        public long EntityId { get; set; }
        public long EntityTypeId { get; set; }    
        
        [StringLength(255)]
        public string Name { get; set; }

        [StringLength(50)]
        public string LanguageCode { get; set; }

        [RelatedEntity(RelationType.Parent, "EntityTypeId")]
        public EntityType EntityType { get; set; }

        public override object GetIdentifier()
        {
            // Composite key joins the three parts with underscores; for example, EntityId 5,
            // EntityTypeId 2 and LanguageCode "en" give "5_2_en".
            return $"{EntityId}_{EntityTypeId}_{LanguageCode}";
        }
    }
}
