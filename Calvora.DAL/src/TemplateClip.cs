/*
 * Links a template to a playlist element. Before tracking, it chooses between insert and update by
 * looking up an existing clip with the same PlaylistElementId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using EntityState = Calvora.Common.EntityState;


namespace Calvora.DAL.Entities
{
    /// <summary>
    /// BO class implementation for 'TemplateClip' table object
    /// </summary>	
    
    public class TemplateClip : NorleTroEntity
    {

        public long PlaylistElementId { get; set; }

        
        /// <summary>
		/// TemplateId
		/// </summary>
		

        public long TemplateId { get; set; }

        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public Template Template { get; set; }

        [RelatedEntity(RelationType.Requirement, "PlaylistElementId")]
        public PlaylistElement PlaylistElement { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Matching is by PlaylistElementId, not Id. For example, if a stored clip with Id 7
            // has PlaylistElementId 3, an incoming clip for element 3 takes Id 7 and is queued as
            // Modified.
            var tpl = await context.TemplateClips.FirstOrDefaultAsync(m => m.PlaylistElementId == this.PlaylistElementId).ConfigureAwait(false);
            if (tpl != null)
            {
                // Detach comes before the Id is overwritten, so the key is not changed on an
                // instance the context is tracking.
                context.Detach(this);
                this.Id = tpl.Id;
                this.EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                this.EntityState = EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
