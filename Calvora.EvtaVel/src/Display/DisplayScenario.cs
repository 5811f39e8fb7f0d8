/*
 * Names a scenario that ties one data group and one template to a set of displays, with creation
 * and modification dates.
 */
using Calvora.Common;
using Calvora.EvtaVel.Template;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Display
{
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class DisplayScenario : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// Name is required and limited to 120 characters. The validation message comes from the
        /// shared resource key Validation_RequiredField.
        /// </summary>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(120)]
        public string Name { get; set; }

        public long DataGroupId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DataGroupId))]
        [IgnoreDataMember]
        public DataGroup DataGroup { get; set; }

        public long TemplateId { get; set; }


        [CreationDate]
        public System.DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public System.DateTimeOffset LastUpdate { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
        public TemplateDefinition Template { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can enumerate or add to it without a null check. It
        /// is not serialized.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, nameof(DisplayDefinition.Id))]
        public List<DisplayDefinition> Displays { get; set; } = new List<DisplayDefinition>();
    }
}
