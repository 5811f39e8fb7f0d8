/*
 * Stores a named set of alert thresholds that belongs to a group account and may be marked as the
 * default. Before the entity is tracked, BeforeTrackAsync compares it with the stored copy and
 * fills the shared changes list with the configuration and its thresholds, each tagged Added,
 * Modified or Deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities
{            
    public class ThresholdsConfiguration : NorleTroEntity, INorleTroEntityWithDates
    {        
        public List<int> PlayerTypes { get; set; } = new List<int>();
        public List<byte> PlayerPowerSources { get; set; } = new List<byte>();
        /// <summary>
        /// Starts both navigation collections empty, so BeforeTrackAsync can enumerate
        /// ThresholdsConfigurationThresholds without a null check.
        /// </summary>
        public ThresholdsConfiguration()
        {            
            ThresholdsConfigurationThresholds = new HashSet<ThresholdsConfigurationThreshold>();
            Players = new HashSet<Player>();
        }        
        public string Name { get; set; }        
        public long GroupAccountId { get; set; }        
        [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
        public GroupAccount GroupAccount { get; set; }
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }        
        public bool IsDefault { get; set; }        
        public ICollection<ThresholdsConfigurationThreshold> ThresholdsConfigurationThresholds { get; set; }        
        public ICollection<Player> Players { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Loads the stored row by Id together with its thresholds; AsSplitQuery fetches the
            // child collection in a separate query.
            var thresholdsConfigurationDB = await context.ThresholdsConfigurations
                .AsSplitQuery()
                .Include(t => t.ThresholdsConfigurationThresholds)
                .FirstOrDefaultAsync(m => m.Id == Id)
                .ConfigureAwait(false);
            if (thresholdsConfigurationDB != null)
            {
                var addedRecords = new List<ThresholdsConfigurationThreshold>();
                // Each stored threshold whose Id is missing from the incoming collection is queued
                // as Deleted. For example, stored Ids {1,2,3} and incoming {2,3,0} delete Id 1.
                foreach (var db in thresholdsConfigurationDB.ThresholdsConfigurationThresholds.Where(db => !ThresholdsConfigurationThresholds.Any(l => l.Id == db.Id)))
                {                    
                    db.EntityState = Common.EntityState.Deleted;
                    changes.Add(db);
                    addedRecords.Add(db);
                }
                // Once a stored row exists, the configuration is always queued as Modified, even
                // when no field changed.
                EntityState = Common.EntityState.Modified;
                changes.Add(this);
                // Iterates over a ToList snapshot. An incoming threshold with no stored match,
                // such as Id 0 above, is queued as Added.
                foreach (var threshold in ThresholdsConfigurationThresholds.ToList())
                {
                    if (!thresholdsConfigurationDB.ThresholdsConfigurationThresholds.Any(db => db.Id == threshold.Id))
                    {
                        threshold.EntityState = Common.EntityState.Added;
                        changes.Add(threshold);
                    }
                    else if (!addedRecords.Contains(threshold))
                    {
                        // An incoming threshold that matches a stored one is detached and is not
                        // added to changes.
                        context.Entry(threshold).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
            else
            {
                // With no stored row, the configuration and every threshold it holds are queued as
                // Added.
                EntityState = Common.EntityState.Added;
                changes.Add(this);
                foreach (var bloc in ThresholdsConfigurationThresholds)
                {
                    bloc.EntityState = Common.EntityState.Added;
                    changes.Add(bloc);
                }
            }            
        }
    }
}
