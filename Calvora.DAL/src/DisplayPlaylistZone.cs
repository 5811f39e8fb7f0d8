/*
 * Assigns a playlist to one template component of a display template and reconciles itself with
 * stored zones before tracking. BeforeTrackAsync finds rows that share its Id or its DisplayId and
 * TemplateComponentId pair. It then queues this zone as Modified or Added, and queues the other
 * matching rows as Deleted.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    public class DisplayPlaylistZone : NorleTroEntity, INorleTroEntityWithDates
    {
		public long TemplateComponentId { get; set; }
		public long DisplayId { get; set; }
        public long PlaylistId { get; set; }

        [CreationDate]
		public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
		public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(Common.RelationType.Requirement, "DisplayId")]
        public PlayerDisplayTemplate Display { get; set; }
        [RelatedEntity(Common.RelationType.Parent, "PlaylistId")]
        public Playlist Playlist { get; set; }
        [RelatedEntity(Common.RelationType.Parent, "TemplateComponentId")]
        public TemplateComponent TemplateComponent { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Collects the Ids of zones the change tracker already holds as Deleted, for the same
            // Id or the same pair; && binds tighter than ||, so the pair test forms one clause.
            var alreadyTracked = context.ChangeTracker.Entries().Where(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Deleted && e.Entity is DisplayPlaylistZone &&
            ((e.Entity as DisplayPlaylistZone).Id == this.Id || (e.Entity as DisplayPlaylistZone).DisplayId == this.DisplayId && (e.Entity as DisplayPlaylistZone).TemplateComponentId == this.TemplateComponentId)).Select(e => (e.Entity as DisplayPlaylistZone).Id).ToList();

            var exists = await context.DisplayPlaylistsZones.Where(m => m.Id == this.Id || (m.DisplayId == this.DisplayId && m.TemplateComponentId == this.TemplateComponentId)).ToListAsync().ConfigureAwait(false);
            if (exists.Any())
            {
                foreach (var e in exists)
                {
                    if ((!alreadyTracked.Contains(e.Id)))
                    {
                        // This entity is added here when a stored row has its Id. If that row is
                        // already marked Deleted, it is not added here.
                        if (e.Id == this.Id)
                        {
                            EntityState = EntityState.Modified;
                            changes.Add(this);
                        }
                        else
						{

							// Example: this zone has Id 5, display 1 and component 2; a stored row
							// with Id 8, display 1 and component 2 is queued here for deletion,
							// while row 5 drives the Modified branch.
							e.EntityState = EntityState.Deleted;
							changes.Add(e);
						}
                    }
                }
            }
            // Runs even when rows were found, because a match on the pair alone does not make this
            // zone a stored row.
            if (!exists.Any(m => m.Id == this.Id))
            {
                EntityState = EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
