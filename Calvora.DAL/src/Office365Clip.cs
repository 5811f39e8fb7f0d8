/*
 * Links a playlist element to a stored file with its URL, type, extension and name, and is marked
 * obsolete. On save the stored clip is found by playlist element rather than by Id, and this
 * instance is always queued, whatever its incoming state.
 */
using Calvora.Common;
using Calvora.DAL;
using Microsoft.EntityFrameworkCore;
namespace Calvora.DAL.Entities
{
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

        /// <summary>
        /// Matched by PlaylistElementId, so saving the clip again updates its row.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var stored = await context.Office365Clips.FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
            if (stored != null)
            {
                // Detach runs before the Id is overwritten, and the stored Id makes the
                // modification land on the existing row; for example, an incoming clip with Id 0
                // for an element whose stored clip has Id 42 is queued as modified clip 42.
                context.Detach(this);
                Id = stored.Id;
            }
            EntityState = stored != null ? Common.EntityState.Modified : Common.EntityState.Added;
            changes.Add(this);
        }
    }
}
