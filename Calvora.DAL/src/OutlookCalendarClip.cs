/*
 * Configures an obsolete calendar clip for a playlist element: a template, a schedule length type
 * with a day count, and a set of resource filters. Its save finds the stored clip by playlist
 * element, takes over the stored Id and replaces the filters as a whole, queuing the stored
 * filters as deleted, then the clip, then each incoming filter as added.
 */
using Calvora.Common;
using Calvora.DAL;
using Microsoft.EntityFrameworkCore;
namespace Calvora.DAL.Entities
{
    [Obsolete]
    public class OutlookCalendarClip : NorleTroEntity
    {
        public long PlaylistElementId { get; set; }
        public long TemplateId { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
        public Template Template { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; }
        public byte ScheduleLengthType { get; set; }
        public int NumberOfDays { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(OutlookCalendarClipResourceFilter.Id))]
        public ICollection<OutlookCalendarClipResourceFilter> OutlookCalendarClipResourceFilters { get; set; } = new HashSet<OutlookCalendarClipResourceFilter>();

        /// <summary>
        /// Matched by PlaylistElementId, so saving the clip again updates its row; its stored
        /// filters give way to the incoming ones.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var stored = await context.OutlookCalendarClips.Include(o => o.OutlookCalendarClipResourceFilters).FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
            if (stored != null)
            {
                // No filter is kept by matching: stored {x, y} and incoming {y} give x and y
                // deleted and a new y added.
                foreach (var filter in stored.OutlookCalendarClipResourceFilters)
                {
                    filter.EntityState = Common.EntityState.Deleted;
                    changes.Add(filter);
                }
                context.Detach(this);
                Id = stored.Id;
            }
            EntityState = stored != null ? Common.EntityState.Modified : Common.EntityState.Added;
            changes.Add(this);
            // Incoming filters are queued as added for a new clip too; an empty set, the default,
            // queues only the clip.
            foreach (var filter in OutlookCalendarClipResourceFilters)
            {
                filter.EntityState = Common.EntityState.Added;
                changes.Add(filter);
            }
        }
    }
}
