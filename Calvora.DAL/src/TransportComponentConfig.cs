/*
 * Defines the stored display settings for a transport component, linking a template component, a
 * display template, an optional data provider and child collections of stop filters and route
 * filters. BeforeTrackAsync prepares an incoming object graph before it is tracked. It loads the
 * stored row with both filter collections and compares the two sets of filters. Stored filters
 * missing from the incoming graph are marked Deleted, new ones are marked Added, and matching ones
 * are set Unchanged in the context. If no stored row exists, the config and every filter are
 * marked Added. Entities that need saving are appended to the caller's changes list.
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
    public class TransportComponentConfig : NorleTroEntity, INorleTroEntityWithDates
    {
        /// <summary>
        /// Starts both filter collections empty rather than null, so the loops in BeforeTrackAsync
        /// can enumerate them on a freshly built instance.
        /// </summary>
        public TransportComponentConfig()
        {
            TransportComponentStopsFilters = new HashSet<TransportComponentStopFilter>();
            TransportComponentRouteFilters = new HashSet<TransportComponentRouteFilter>();
           
        }

       
        
        public long ComponentId { get; set; }


        public long DisplayTemplateId { get; set; }


        [CreationDate]

        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }





        [RelatedEntityList(RelationType.Child, nameof(TransportComponentStopFilter.Id))]
        public ICollection<TransportComponentStopFilter> TransportComponentStopsFilters
        {
            get; set;
        }

        public ICollection<TransportComponentRouteFilter> TransportComponentRouteFilters
        {
            get; set;
        }
        
        
        public bool CloseDisplayWhenNoTrips { get; set; }
        public int BeforeNextTrips { get; set; }
        public int AfterLastTrips { get; set; }
        /// <summary>
        /// New instances default to true unless the caller sets otherwise.
        /// </summary>
        public bool UseServiceDay { get; set; } = true;
        public TimeSpan EndAllowedClosingTime { get; set; }
        public TimeSpan StartAllowedClosingTime { get; set; }
        public int Threshold { get; set; }
        
        
        /// <summary>
        /// Nullable, so a config can exist with no data provider.
        /// </summary>
        public long? DataProviderId { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(DataProviderId))]
        public DataProvider DataProvider { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(ComponentId))]
        public TemplateComponent Component { get; set; }

        /// <summary>
        /// The string literal names the same property as nameof(DisplayTemplateId) would.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, "DisplayTemplateId")]
        public PlayerDisplayTemplate DisplayTemplate { get; set; }


        /// <summary>
        /// Reconciles this instance's filter collections against the stored row with the same Id
        /// and fills changes with entities tagged Added, Modified or Deleted.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Loads both filter collections eagerly so the comparisons below see every stored
            // filter; a null result means no row has this Id.
            var existing = await context.TransportComponentConfigs.Include(t => t.TransportComponentStopsFilters).Include(t=>t.TransportComponentRouteFilters).FirstOrDefaultAsync(m => m.Id==Id).ConfigureAwait(false);

            if (existing != null)
            {
                var deleteStops = new List<TransportComponentStopFilter>();
                var deleteRouteFilters = new List<TransportComponentRouteFilter>();
                // Stop filters are matched only by Stopkey. For example, stored keys A,B and
                // incoming B,C mark A as Deleted.
                foreach (var stopFilter in existing.TransportComponentStopsFilters.Where(db => !TransportComponentStopsFilters.Any(i => i.Stopkey == db.Stopkey)))
                {
                    //Se om DB har en stop som vi inte har.   --> ta bort

                    stopFilter.EntityState = EntityState.Deleted;
                    changes.Add(stopFilter);
                    deleteStops.Add(stopFilter);

                }

                // Route filters are matched on the triple RouteId, DirectionId and FilterType; a
                // stored filter that differs in any one of them counts as removed.
                foreach (var filter in existing.TransportComponentRouteFilters.Where(db => !TransportComponentRouteFilters.Any(l => l.RouteId == db.RouteId && l.DirectionId == db.DirectionId && l.FilterType == db.FilterType)))
                {
                    //Se om DB har en stop som vi inte har.   --> ta bort

                    filter.EntityState = EntityState.Deleted;
                    changes.Add(filter);
                    deleteRouteFilters.Add(filter);

                }
                // The incoming instance takes the stored Id and is queued as Modified, so the save
                // updates the existing row rather than inserting a new one.
                context.Detach(this);
                Id = existing.Id;
                EntityState = EntityState.Modified;
                changes.Add(this);
                // Iterates a ToList snapshot of the collection. Continuing the A,B to B,C example,
                // C is queued as Added and B is handled by the else branch.
                foreach (var stopFilter in TransportComponentStopsFilters.ToList())
                {
                    //Skapa upp nya filter i DB
                    if (!existing.TransportComponentStopsFilters.Any(db => db.Stopkey == stopFilter.Stopkey))
                    {
                        stopFilter.EntityState = EntityState.Added;
                        changes.Add(stopFilter);



                    }
                    else
                    {
                        //Borttagna filter kommer inte track:as.
                        if (!deleteStops.Contains(stopFilter) && stopFilter.EntityState!=EntityState.Deleted)
                        {
                            // Sets the Entity Framework state directly rather than the Calvora
                            // state, and leaves the filter out of changes, so an already stored
                            // filter is not written again.
                            context.Entry(stopFilter).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                        }
                    }
                }

                foreach (var filter in TransportComponentRouteFilters.ToList())
                {
                    //Skapa upp nya filter i DB
                    if (!existing.TransportComponentRouteFilters.Any(db => db.RouteId == filter.RouteId && db.DirectionId == filter.DirectionId && db.FilterType == filter.FilterType))
                    {
                        filter.EntityState = EntityState.Added;
                        changes.Add(filter);



                    }
                    else
                    {
                        //Borttagna filter kommer inte track:as.
                        if (!deleteRouteFilters.Any(r=>r.RouteId==filter.RouteId && r.DirectionId==filter.DirectionId && r.FilterType==filter.FilterType) && filter.EntityState!=EntityState.Deleted)
                        {
                            context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                        }
                    }
                }
            }
            else
            {
                // No stored row exists, so the config and every filter in both collections are
                // queued as Added.
                EntityState = EntityState.Added;
                changes.Add(this);
                foreach (var stopFilter in TransportComponentStopsFilters)
                {
                    stopFilter.EntityState = EntityState.Added;
                    changes.Add(stopFilter);
                }
                foreach(var filter in TransportComponentRouteFilters)
                {
                    filter.EntityState = EntityState.Added;
                    changes.Add(filter);
                }
            }
        }
    }
}
