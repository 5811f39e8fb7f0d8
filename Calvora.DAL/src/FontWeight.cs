/*
 * Does for font weights what the font style entity does, but with a short Value instead of a
 * string. BeforeTrackAsync looks the Id up in FontWeights: a hit marks this instance Modified and
 * a miss marks it Added, and it is added to changes either way.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    public class FontWeight : NorleTroEntity
    {
        public FontWeight()
        {
            FontFamilyMembers = new HashSet<FontFamilyMember>();
        }
        
        public short Value { get; set; }
        public string Name { get; set; }

        [RelatedEntityList(RelationType.Child, "Id", false)]
        public ICollection<FontFamilyMember> FontFamilyMembers { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            var persis = await context.FontWeights.FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
            if (persis != null)
            {
                context.Detach(this);
                Id = persis.Id;
                EntityState = EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                // A miss covers any Id with no stored row, including one never assigned, so such a
                // weight is queued as a new row.
                EntityState = EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
