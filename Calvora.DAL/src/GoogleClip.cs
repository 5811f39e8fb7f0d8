/*
 * Stores a URL for one playlist element. BeforeTrackAsync matches stored clips by
 * PlaylistElementId rather than Id, so a clip sent again for the same element updates the existing
 * row instead of adding another.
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
    public class GoogleClip : NorleTroEntity
    {
        public long PlaylistElementId { get; set; }

        public string Url { get; set; }

        [RelatedEntity(RelationType.Requirement, "PlaylistElementId", false, false)]
        public PlaylistElement PlaylistElement { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var persis = await context.GoogleClips.FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
            if (persis != null)
            {
                context.Detach(this);
                // Copying the stored Id points the update at that row: an incoming clip with Id 0
                // for element 7, against stored clip 42 for element 7, leaves as Id 42 marked
                // Modified.
                Id = persis.Id;
                EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                EntityState = EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
