/*
 * Stores a template component's real-estate display settings and syncs its data filters with the
 * database before tracking. BeforeTrackAsync loads the stored component with its filter links and
 * their filters. If none exists, the component, each link and each link's filter are queued as
 * Added. If one exists, stored links with no incoming match are queued as Deleted together with
 * their filters, and unmatched incoming links are queued as Added. Matched incoming links are
 * detached, and the component is queued as Modified.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities;

public class RealEstateComponent : NorleTroEntity, INorleTroEntityWithDates
{
    public RealEstateComponent()
    {
        // Starts empty so BeforeTrackAsync can enumerate the links of a new instance without a
        // null check.
        LinkRealEstateComponentImmoDataFilters = new HashSet<LinkRealEstateComponentImmoDataFilter>();
    }  

    public long ComponentId { get; set; }
    public long DisplayTemplateId { get; set; }

    /// <summary>
    /// Each display flag below is mapped to a tinyint database column.
    /// </summary>
    [Column(TypeName = "tinyint")]
    public bool ShowAddress { get; set; }

    [Column(TypeName = "tinyint")]
    public bool ShowMLS { get; set; }

    [Column(TypeName = "tinyint")]
    public bool UseSecondaryPhone { get; set; }

    [Column(TypeName = "tinyint")]
    public bool ShowAgentPictures { get; set; }

    [Column(TypeName = "tinyint")]
    public bool ShowAgentPhone { get; set; }

    [Column(TypeName = "tinyint")]
    public bool ShowAgentEmail { get; set; }

    [Column(TypeName = "tinyint")]
    public bool ShowAgentTitle { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    [RelatedEntity(RelationType.Requirement, "ComponentId")]
    public TemplateComponent Component { get; set; } = null!;

    [RelatedEntity(RelationType.Parent, "DisplayTemplateId")]
    public PlayerDisplayTemplate DisplayTemplate { get; set; } = null!;

    public ICollection<LinkRealEstateComponentImmoDataFilter> LinkRealEstateComponentImmoDataFilters { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {

        // Filters are matched by ObjectType, FilterCondition and FilterValue and never by Id.
        // Every stored and incoming link therefore needs its ImmoDataFilter set, or the
        // comparisons throw.
        var dbData = await context.RealEstateComponents
             .Include(c => c.LinkRealEstateComponentImmoDataFilters)
             .ThenInclude(f => f.ImmoDataFilter).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);

        if (dbData is not null)
        {
            // Filtriamo gli elementi di db per vedere quali da creare e quali rimuovere
            var toInsert = dbData.LinkRealEstateComponentImmoDataFilters
                .Where(db => !this.LinkRealEstateComponentImmoDataFilters
                    .Any(l => l.ImmoDataFilter.ObjectType == db.ImmoDataFilter.ObjectType && l.ImmoDataFilter.FilterCondition == db.ImmoDataFilter.FilterCondition && l.ImmoDataFilter.FilterValue == db.ImmoDataFilter.FilterValue));

            // Each stored link in toInsert has no incoming counterpart, so it and its filter are
            // queued as Deleted and remembered in saveLinks.
            List<LinkRealEstateComponentImmoDataFilter> saveLinks = new List<LinkRealEstateComponentImmoDataFilter>();
            foreach (var link in toInsert)
            {
                link.EntityState = Common.EntityState.Deleted;
                changes.Add(link);
                link.ImmoDataFilter.EntityState = Common.EntityState.Deleted;
                changes.Add(link.ImmoDataFilter);

                saveLinks.Add(link);
            }  
            
            // Example: with stored filters A and B and incoming filters B and C, A is deleted, C
            // is added, the incoming B is detached and the component is updated.
            this.EntityState = Common.EntityState.Modified;
            changes.Add(this);
          
            // The saveLinks check compares references, so it skips only an incoming link that is
            // the very same object as a stored link already queued as Deleted.
            foreach (var filter in LinkRealEstateComponentImmoDataFilters.ToList())
            {
                // Vediamo se il record da inserire nella tabella principale esiste in quella secondaria (corrispondenza 1 a 1)
                // se non esiste lo setto come aggiunto.
                if (!dbData.LinkRealEstateComponentImmoDataFilters.Any(db => db.ImmoDataFilter.ObjectType == filter.ImmoDataFilter.ObjectType && db.ImmoDataFilter.FilterCondition == filter.ImmoDataFilter.FilterCondition && db.ImmoDataFilter.FilterValue == filter.ImmoDataFilter.FilterValue))
                {
                    filter.EntityState = Common.EntityState.Added;
                    changes.Add(filter);
                    filter.ImmoDataFilter.EntityState = Common.EntityState.Added;
                    changes.Add(filter.ImmoDataFilter);
                }
                else if (!saveLinks.Contains(filter))
                {
                    // Abbiamo trovato un record già inserito, bisogna staccare l'entità dal tracking per evitare 
                    // la ri-aggiunta del record che già di per se è presente nel DB
                    context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    context.Entry(filter.ImmoDataFilter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }


        }
        else
        {

            // No stored component has this Id, so everything is new, including every filter link
            // and its filter.
            this.EntityState = Common.EntityState.Added;
            changes.Add(this);

            foreach (var filter in LinkRealEstateComponentImmoDataFilters)
            {
                filter.EntityState = Common.EntityState.Added;
                changes.Add(filter);
                filter.ImmoDataFilter.EntityState = Common.EntityState.Added;
                changes.Add(filter.ImmoDataFilter);
            }
        }

    }
}
