using Calvora.Common;
using Calvora.EvtaVel.Template;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Urgent Message field definition
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always)]
    public class UrgentMessageField : DynamicFieldValue
    {
        /// <summary>
        /// Gets or sets the urgent message.
        /// </summary>
        /// <value>
        /// The urgent message.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(UrgentMessageId))]
        public UrgentMessageConfig UrgentMessage { get; set; }

        /// <summary>
        /// Gets or sets the urgent message identifier.
        /// </summary>
        /// <value>
        /// The urgent message identifier.
        /// </value>
        public long UrgentMessageId { get; set; }

        /// <summary>
        /// Gets or sets the field's second value, stored beside Value.
        /// </summary>
        public string ExtraInputValue { get; set; }
    }
}
