/*
 * Join entity that links one message clip to one message item; MessageClip.BeforeTrackAsync
 * compares these by MessageItemId to decide which to add, delete or detach.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class MessageClipItem : NorleTroEntity
    {
        public long MessageClipId { get; set; }
        public long MessageItemId { get; set; }        
        [RelatedEntity(RelationType.Requirement, "MessageClipId")]
        public MessageClip MessageClip { get; set; }
        [RelatedEntity(RelationType.Parent, "MessageItemId")]
        public MessageItem MessageItem { get; set; }
    }
}
