using Calvora.Common;
using Calvora.EvtaVel.Template;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Message field definition
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always)]
    public class MessageField : DynamicFieldValue
    {
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(MessageId))]
        public MessageItem Message { get; set; }

        /// <summary>
        /// Gets or sets the message identifier.
        /// </summary>
        /// <value>
        /// The message identifier.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long MessageId { get; set; }
    }
}
