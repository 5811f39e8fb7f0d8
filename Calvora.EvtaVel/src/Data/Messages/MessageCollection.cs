using Calvora.Common;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Message collection definition which is shown. Only one message collection can be shown per schedule
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always)]
    public class MessageCollection : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// Gets or sets the messages.
        /// </summary>
        /// <value>
        /// The messages.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<MessageItem> Messages { get; set; } = new List<MessageItem>();

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>
        /// The creation date.
        /// </value>
        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the last update.
        /// </summary>
        /// <value>
        /// The last update.
        /// </value>
        [ModificationDateAttribute]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Gets or sets the account group identifier.
        /// </summary>
        /// <value>
        /// The account group identifier.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long AccountGroupId { get; set; }

        /// <summary>
        /// Gets or sets the account group.
        /// </summary>
        /// <value>
        /// The account group.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.ParentContainer, nameof(AccountGroupId))]
        public AccountGroup AccountGroup { get; set; }

        /// <summary>
        /// Gets or sets the template identifier.
        /// </summary>
        /// <value>
        /// The template identifier.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>
        /// The template.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
        public TemplateDefinition Template { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the generated.
        /// </summary>
        /// <value>
        /// The generated.
        /// </value>
        public MessageCollectionGenerated Generated { get; set; }

        /// <inheritdoc />
        public override CopyRestriction GetCopyRestriction()
        {
            /* Anular el borrado y la edición de mensajes instantáneos */
            return Generated != MessageCollectionGenerated.InstantMessageGenerated
                ? default
                : CopyRestriction.Always;
        }
    }
}
