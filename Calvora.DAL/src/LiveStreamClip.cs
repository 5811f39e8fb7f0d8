/*
 * Stores a live stream URL of at most 2000 characters for a playlist element, and before tracking
 * turns the save into an update when a clip already exists for that element.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities;

public class LiveStreamClip : NorleTroEntity
{
    public long PlaylistElementId { get; set; }
    public byte LiveStreamType { get; set; } //0 radio 1 web
    [StringLength(2000)]
    public string Url { get; set; }

    public bool IsAudio { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId), false)]
    public PlaylistElement PlaylistElement { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Looks up by PlaylistElementId; a stored row with Id 40 for element 7 makes this instance
        // take Id 40 and be marked Modified, otherwise it is marked Added.
        var exisitngClip = await context.LiveStreamClips.FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
        if (exisitngClip != null)
        {
            context.Detach(this);
            Id = exisitngClip.Id;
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
