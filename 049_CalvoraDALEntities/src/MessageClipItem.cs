using Calvora.Common;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// When a clip is saved, its items are matched by MessageItemId, not Id.
    /// </summary>
    public class MessageClipItem : NorleTroEntity
    {
        public long MessageClipId { get; set; }
        public long MessageItemId { get; set; }        
        [RelatedEntity(RelationType.ManyToOne, "MessageClipId")]
        public MessageClip MessageClip { get; set; }
        [RelatedEntity(RelationType.OneToMany, "MessageItemId")]
        public MessageItem MessageItem { get; set; }
    }
}
