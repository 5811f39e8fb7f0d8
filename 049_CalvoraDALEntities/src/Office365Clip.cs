using Calvora.Common;
using Calvora.DAL;
namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Obsolete document clip. It ties a playlist element to one stored file and that file's name,
    /// extension and type.
    /// </summary>
    [Obsolete]
    public class Office365Clip : NorleTroEntity
    {
        public long PlaylistElementId { get; set; }
        public string Url { get; set; }
        public long FileId { get; set; }
        public int FileType { get; set; }
        public string FileExtension { get; set; }
        public string FileName { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(FileId))]
        public File File { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; }
    }
}
