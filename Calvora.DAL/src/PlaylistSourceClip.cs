/*
 * Links a playlist element to a target playlist and, before tracking, decides between insert and
 * update. BeforeTrackAsync looks for a stored clip with the same PlaylistElementId. If there is
 * one, this instance takes over its Id and is queued as Modified. Otherwise it is queued as Added.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities;

public class PlaylistSourceClip : NorleTroEntity
{
    // BASICS
    public long PlaylistElementId { get; set; }
    public long TargetPlaylist { get; set; }
    
    // RELATIONSHIPS
    [RelatedEntity(RelationType.Parent, "PlaylistElementId")]
    public PlaylistElement PlaylistElement { get; set; } = null!;

    [RelatedEntity(RelationType.Requirement, "TargetPlaylist")]
    public Playlist TargetPlaylistNavigation { get; set; } = null!;


    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {

        var playlistElement = await context.PlaylistSourceClips.FirstOrDefaultAsync(m => m.PlaylistElementId == this.PlaylistElementId).ConfigureAwait(false);
        if (playlistElement is not null)
        {
            // Detaches this instance before it takes over the stored row's Id, so the existing row
            // for this element is updated instead of a second one being added.
            context.Detach(this);
            this.Id = playlistElement.Id;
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
