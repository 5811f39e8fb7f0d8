/*
 * Stores the display options of a social-feed clip attached to a playlist element and a template.
 * Before tracking, it does an upsert keyed only on PlaylistElementId, so each playlist element has
 * at most one such clip. A stored match lends its Id and the clip is queued as Modified; otherwise
 * it is queued as Added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities
{
    public class FacebookClip : NorleTroEntity
    {
        public long PlaylistElementId { get; set; }
        public long TemplateId { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(TemplateId))]
        public Template Template { get; set; } = null!;

        [RelatedEntity(RelationType.Parent, nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; } = null!;

        public byte ContentToDisplay { get; set; }
        public int AmountOfPostsToLoad { get; set; }

        public byte PeriodToDisplay { get; set; }
        public int NumberOfDays { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Unlike ExternalDataClip, this lookup matches on the playlist element alone.
            var db = await context.FacebookClips.FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
            if (db != null)
            {
                // Reusing the stored Id turns the save into an update of the existing row rather
                // than a second insert for the same element.
                context.Detach(this);
                this.Id = db.Id;

                this.EntityState = Common.EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                this.EntityState = Common.EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
