using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Immo Clip. Was named 'ClipSourceImmo' in GTC6.5.
    /// </summary>
    public class ImmoClip : NorleTroEntity
    {
        /// <summary>
        /// The collections start empty, so a clip built without links holds empty sets rather than
        /// null.
        /// </summary>
        public ImmoClip()
        {
            ImmoClipListingOptions = new HashSet<ImmoClipListingOptions>();
            LinkImmoClipDataFilters = new HashSet<LinkImmoClipDataFilter>();
        }

        /// <summary>
        /// PlaylistElement. Was named 'InputElementId' in GTC6.5
        /// </summary>
        public Int64 PlaylistElementId { get; set; }

        /// <summary>
        /// Template. Was named 'TemplateId' in GTC6.5
        /// </summary>
        public Int64 TemplateId { get; set; }

        /// <summary>
        /// ImmoSubType
        /// </summary>
        public Byte ImmoSubType { get; set; }

        /// <summary>
        /// Nullable
        /// </summary>
        public Byte? UseTemplateFilters { get; set; }

        public Byte? ClipDataOrderBy { get; set; }

        #region Virtual

        [RelatedEntity(RelationType.Requirement, "TemplateId")]
        public Template Template { get; set; }

        [RelatedEntity(RelationType.Requirement, "PlaylistElementId")]
        public PlaylistElement PlaylistElement { get; set; }

        public ICollection<ImmoClipListingOptions> ImmoClipListingOptions { get; set; }

        public ICollection<LinkImmoClipDataFilter> LinkImmoClipDataFilters { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // The clip is matched to its stored record by PlaylistElementId, not by Id. Filters
            // are loaded because links are compared by their filter values.
            var ce = await context.ImmoClips.Include(c => c.LinkImmoClipDataFilters).ThenInclude(f => f.ImmoDataFilter).FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
            if (ce != null)
            {
                List<LinkImmoClipDataFilter> preservedLinkImmoClipDataFilters = new List<LinkImmoClipDataFilter>();

                // Links are compared by ObjectType, FilterCondition and FilterValue, never by Id.
                // FilterValue uses ordinal, case-sensitive string equality. Stored links with no
                // incoming match are deleted with their filter.
                foreach (var addedLinkFilter in ce.LinkImmoClipDataFilters.Where(db => !LinkImmoClipDataFilters.Any(l => (l.ImmoDataFilter.ObjectType == db.ImmoDataFilter.ObjectType && l.ImmoDataFilter.FilterCondition == db.ImmoDataFilter.FilterCondition && l.ImmoDataFilter.FilterValue == db.ImmoDataFilter.FilterValue))))
                {
                    addedLinkFilter.EntityState = EntityState.Deleted;
                    changes.Add(addedLinkFilter);
                    addedLinkFilter.ImmoDataFilter.EntityState = EntityState.Deleted;
                    changes.Add(addedLinkFilter.ImmoDataFilter);
                    preservedLinkImmoClipDataFilters.Add(addedLinkFilter);
                }

                //make tracking work
                context.Detach(this);
                // The key is taken from the stored record so the update targets the existing row.
                // EF Core only allows the key to change once the instance is detached.
                Id = ce.Id;
                EntityState = EntityState.Modified;
                changes.Add(this);

                foreach (var filter in LinkImmoClipDataFilters.ToList())
                {
                    if (!ce.LinkImmoClipDataFilters.Any(db => (db.ImmoDataFilter.ObjectType == filter.ImmoDataFilter.ObjectType && db.ImmoDataFilter.FilterCondition == filter.ImmoDataFilter.FilterCondition && db.ImmoDataFilter.FilterValue == filter.ImmoDataFilter.FilterValue)))
                    {
                        // An incoming link without a stored match is added with a new filter row.
                        filter.EntityState = EntityState.Added;
                        changes.Add(filter);
                        filter.ImmoDataFilter.EntityState = EntityState.Added;
                        changes.Add(filter.ImmoDataFilter);
                    }
                    else
                    {
                        // Matched links that were not queued above are detached, so they are not
                        // written.
                        if (!preservedLinkImmoClipDataFilters.Contains(filter))
                        {
                            context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                            context.Entry(filter.ImmoDataFilter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        }
                    }
                }
            }
            else
            {
                // There is no stored clip for this playlist element, so the clip and every link
                // and filter it holds are queued as Added.
                EntityState = EntityState.Added;
                changes.Add(this);
                foreach (var f in LinkImmoClipDataFilters)
                {
                    f.EntityState = EntityState.Added;
                    changes.Add(f);
                    f.ImmoDataFilter.EntityState = EntityState.Added;
                    changes.Add(f.ImmoDataFilter);
                }
            }
        }

        #endregion
    }
}
