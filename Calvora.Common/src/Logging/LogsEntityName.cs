/*
 * Entity giving a name, in one language, for an entity identified by id and entity type. Name (up
 * to 255 characters) and LanguageCode (up to 50) are required. The type is a Requirement relation
 * on EntityTypeId.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.Common.Logging
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class LogsEntityName : BaseEntity
    {
        public LogsEntityName() { }

        public long EntityId { get; set; }
        public long EntityTypeId { get; set; }
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string Name { get; set; }
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(50)]
        public string LanguageCode { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(EntityTypeId))]
        public EntityType EntityType { get; set; }
    }
}
