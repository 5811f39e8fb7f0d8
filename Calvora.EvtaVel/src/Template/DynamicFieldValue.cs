using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Template
{
    /// <summary>
    /// Base class for dynamic field values
    /// </summary>
    public abstract class DynamicFieldValue : BaseEntity
    {
        /// <summary>
        /// Dynamic field value
        /// </summary>
        [HtmlContent(nameof(IsHtml))]
        public string Value { get; set; }

        /// <summary>
        /// Dynamic field identifier
        /// </summary>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long DefinitionId { get; set; }

        /// <summary>
        /// Dynamic field definition
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "DefinitionId")]
        public DynamicFieldDefinition Definition { get; set; }
        /// <summary>
        /// File identifier
        /// </summary>
        [FileId]
        public long? FileId { get; set; }

        /// <summary>
        /// Dynamic field file
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "FileId")]
        public File File { get; set; }

        /// <summary>
        /// Checks if value is HTML
        /// </summary>
        public bool IsHtml()
        {
            // A null Definition, for example when the lookup was not loaded, counts as HTML. Only
            // a loaded definition of another field type returns false.
            return Definition == null || Definition.FieldType == DynamicFieldType.Html;
        }
    }
}
