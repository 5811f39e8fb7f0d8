/*
 * Names a tag that belongs to one group account through GroupAccountId and links to playlists
 * through PlaylistTag join rows, a set that starts empty.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class Tag : NorleTroEntity
    {
        public string Name { get; set; }
        public long GroupAccountId { get; set; }
        [RelatedEntity(RelationType.ParentContainer, "GroupAccountId", false)]
        public GroupAccount GroupAccount { get; set; }

        public ICollection<PlaylistTag> PlaylistTags { get; set; } = new HashSet<PlaylistTag>();
    }
}
