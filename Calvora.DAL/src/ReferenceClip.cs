/*
 * Links a playlist element to an optional target playlist element, and before tracking decides
 * whether to insert or update it. PlaylistElementId serves as the lookup key: an existing row with
 * the same value turns this instance into a Modified update carrying that row's Id, otherwise it
 * is queued as Added.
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
    public class ReferenceClip : NorleTroEntity
    {

        public long PlaylistElementId { get; set; }
        public long? TargetPlaylistElementId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(TargetPlaylistElementId))]
        public PlaylistElement TargetPlaylistElement { get; set; }


        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // PlaylistElement is read without a null check, so it must be set; a target id
            // matching no stored element is cleared only when the source allows it and no target
            // object is attached.
            if (PlaylistElement.AllowPlaylistNull && TargetPlaylistElement == null && !(await context.PlaylistElements.AnyAsync(p => p.Id == TargetPlaylistElementId).ConfigureAwait(false)))
            {
                TargetPlaylistElementId = null;
            }
            var dbRC = await context.ReferenceClips.FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
            if (dbRC != null)
            {
                context.Detach(this);
                Id = dbRC.Id;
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
