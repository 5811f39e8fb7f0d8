/*
 * Places a playlist element on a schedule with a template, an optional location and resource
 * filters, and reconciles it with the stored copy before tracking. BeforeTrackAsync finds an
 * existing clip by PlaylistElementId. If one exists, this instance takes its Id as a Modified
 * update, and its filters are diffed against the stored ones by the (DirectoryEntryId, ExternalId)
 * pair. Otherwise the clip and every filter are queued as Added. Each entity queued goes into the
 * shared changes list with its state set.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    public class ScheduleClip : NorleTroEntity
    {
        public ScheduleClip()
        {
            ScheduleClipResourceFilters = new HashSet<ScheduleClipResourceFilter>();
        }

        public long PlaylistElementId { get; set; }
        public long? ScheduleId { get; set; }
        public long TemplateId { get; set; }
        public byte ScheduleLengthType { get; set; }

        public int NumberOfDays { get; set; }

        public long? LocationId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(ScheduleId))]
        public Schedule Schedule { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
        public Template Template { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(LocationId))]
        public DirectoryLocation DirectoryLocation { get; set; }

        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<ScheduleClipResourceFilter> ScheduleClipResourceFilters { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Filters are loaded with the stored clip so the diff below compares against what the
            // database holds.
            var dbObject = await context.ScheduleClips.Include(s => s.ScheduleClipResourceFilters).FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false) ;
            if (dbObject != null)
            {
                var deletedScheduleClipResourceFilter = new List<ScheduleClipResourceFilter>();
                // Stored filters whose pair is absent from the incoming set are deleted; for
                // example, stored (1,"a") and (2,"b") against incoming (2,"b") and (3,"c") deletes
                // (1,"a").
                foreach (var db in dbObject.ScheduleClipResourceFilters.Where(db => !ScheduleClipResourceFilters.Any(l => l.DirectoryEntryId == db.DirectoryEntryId && l.ExternalId == db.ExternalId)))
                {
                    db.EntityState = EntityState.Deleted;
                    changes.Add(db);
                    deletedScheduleClipResourceFilter.Add(db);
                }
                context.Detach(this);
                Id = dbObject.Id;
                EntityState = EntityState.Modified;
                changes.Add(this);
                foreach (ScheduleClipResourceFilter filter in ScheduleClipResourceFilters.ToList())
                {

                    // Continuing that example, (3,"c") has no stored match and is added, while
                    // (2,"b") falls to the branch below.
                    if (!dbObject.ScheduleClipResourceFilters.Any(db=>db.DirectoryEntryId==filter.DirectoryEntryId && db.ExternalId == filter.ExternalId))
                    {
                        filter.EntityState = EntityState.Added;
                        changes.Add(filter);
                    }
                    else if (!deletedScheduleClipResourceFilter.Contains(filter) && filter.EntityState != EntityState.Deleted)
                    {
                        // Detaching a matched filter stops EF Core from tracking it, so
                        // SaveChanges leaves that row as stored.
                        context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
            else
            {
                EntityState = EntityState.Added;
                changes.Add(this);
                foreach (var filter in ScheduleClipResourceFilters)
                {
                    filter.EntityState = EntityState.Added;
                    changes.Add(filter);
                }
            }
        }

    }
}
