/*
 * Describes a typed dynamic field of a template, together with its list of allowed values; both
 * carry English and French labels. A definition points to its template through TemplateId and
 * lists its values as a component relation keyed on its own Id. Each value points back to its
 * definition through DynamicFieldDefinitionId. Field properties and the default value are held as
 * unparsed strings.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Calvora.Common;

namespace Calvora.EvtaVel.Template
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]
    public class DynamicFieldDefinition : BaseEntity
    {
        public DynamicFieldType FieldType { get; set; }
        
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(100)]
        public string Name { get; set; }
        
        public int Number { get; set; }
        public string FieldProperties { get; set; }
        public string DefaultValue { get; set; }

        public bool Generated { get; set; }
        
        public long TemplateId { get; set; }

        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        [IgnoreDataMember]
        public TemplateDefinition Template { get; set; }

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<DynamicFieldDefinitionValues> Values { get; set; } = [];

        public string LabelEn { get; set; }
        public string LabelFr { get; set; }

        /// <summary>
        /// For example, Id 7 and Name "Title" give "DynamicFieldDefinition 7 Title"; a null Name
        /// leaves a trailing space.
        /// </summary>
        public override string ToString()
        {
            return $"DynamicFieldDefinition {this.Id} {this.Name}";
        }
    }

    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class DynamicFieldDefinitionValues : BaseEntity
    {
        public long DynamicFieldDefinitionId { get; set; }
        
        public string Value { get; set; }
        
        public string LabelEn { get; set; }
        public string LabelFr { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "DynamicFieldDefinitionId")] // Values of the field belongs to the definition. We don't want to read them when we read them when loading templates.
        public DynamicFieldDefinition DynamicFieldDefinition { get; set; }
    }
}
