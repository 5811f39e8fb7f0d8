using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Link between InputSource and PlaylistElement. 
    /// </summary>
    public class InputSourceClip : NorleTroEntity
    {
        public Int64 PlaylistElementId { get; set; }
        public Byte InputType { get; set; }
        [StringLength(120)]
        public String CustomInputName { get; set; }

        #region Virtual

        [RelatedEntity(RelationType.Requirement, "PlaylistElementId")]
        public PlaylistElement PlaylistElement { get; set; }

        /// <summary>
        /// The stored clip is matched by PlaylistElementId. If one exists, this instance is
        /// detached, takes the stored Id and is queued as Modified, so the existing row is updated.
        /// Otherwise it is queued as Added.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var ce = await context.InputSourceClips.FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
            if(ce != null)
            {
                context.Detach(this);
                base.Id = ce.Id;
                EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                EntityState = EntityState.Added;
                changes.Add(this);
            }
        }

        #endregion
    }
}
