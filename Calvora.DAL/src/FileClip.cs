/*
 * Links one file to one playlist element with two byte flags. Before tracking, it turns an
 * incoming clip into either an insert or an update of the stored clip for the same playlist
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.Common;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class FileClip: NorleTroEntity
{
        public long PlaylistElementId { get; set; }

        public long FileId { get; set; }
        public byte PlaylengthDeterminedByFile { get; set; }
        public byte PlayFullScreen { get; set; }
        [RelatedEntity(RelationType.Requirement, "FileId", false, false)]
        public File File { get; set; }
        [RelatedEntity(RelationType.Parent, "PlaylistElementId", false, false)]
        public PlaylistElement PlaylistElement { get; set; }


    /// <summary>
    /// The match is on PlaylistElementId, not Id. For example, a stored clip for element 42 with Id
    /// 7 makes this instance take Id 7 and be marked Modified, while no match marks it Added; in
    /// both cases it is appended to changes.
    /// </summary>
    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        var fromDb =
        await context.FileClips.FirstOrDefaultAsync(m => m.PlaylistElementId == this.PlaylistElementId).ConfigureAwait(false);

        if (fromDb != null)
        {
            context.Detach(this);
            this.Id = fromDb.Id;
            this.EntityState = Calvora.Common.EntityState.Modified;
            changes.Add(this);
        }
        else
        {
            this.EntityState = Calvora.Common.EntityState.Added;
            changes.Add(this);

        }
    }
}
