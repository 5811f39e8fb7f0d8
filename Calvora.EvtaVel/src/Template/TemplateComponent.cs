/*
 * Places a typed component on a template. It holds a required internal name, optional English and
 * French display names, a component type, and a layout box given as long X, Y, Width and Height
 * values. TemplateId links it to its owning template, and attribute-marked fields hold its
 * creation and modification times.
 */
using Calvora.Common;
using Calvora.EvtaVel.Components;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Template
{
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.Always)]
    public class TemplateComponent : BaseEntity, IBaseEntityWithDates
    {
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(50)]
        public string Name { get; set; }
        
        /// <summary>
        /// Unlike Name, the display names are not required and may stay null; only the 50-character
        /// cap applies.
        /// </summary>
        [StringLength(50)]
        public string DisplayNameEn { get; set; }
        
        [StringLength(50)]
        public string DisplayNameFr { get; set; }
        
        public long TemplateId { get; set; }

        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        [IgnoreDataMember]
        public TemplateDefinition Template { get; set; }

        public TemplateComponentTypes ComponentType { get; set; }
        
        public long Width { get; set; }
        public long Height { get; set; }
        public long X { get; set; }
        public long Y { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        
        public bool DiagramLock { get; set; }
    }
}
