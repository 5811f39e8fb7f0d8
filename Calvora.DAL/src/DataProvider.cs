/*
 * Maps a data provider row for Entity Framework Core and, before the row is tracked, works out
 * which of the provider and its child rows to add, update or delete. BeforeTrackAsync loads the
 * stored copy by Id with three child collections and compares it with the in-memory collections.
 * It appends each affected entity, with its Calvora.Common EntityState set, to the changes list
 * the caller passes in. Some children instead get an EF Core state directly through context.Entry,
 * which is why the two EntityState enums are aliased.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using SysEntityState = Microsoft.EntityFrameworkCore.EntityState;

namespace Calvora.DAL.Entities;

/// <summary>
/// A named provider with timestamps, an optional DataGroup and collections of configurations,
/// playlist elements, text-to-speech and transport rows.
/// </summary>
public class DataProvider : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Starts every navigation collection as an empty set, so a newly built provider has non-null
    /// collections for BeforeTrackAsync to enumerate.
    /// </summary>
    public DataProvider()
    {
        DataProviderConfigurations = new HashSet<DataProviderConfiguration>();
        PlaylistElements = new HashSet<PlaylistElement>();
        TextToSpeechComponentConfigs = new HashSet<TextToSpeechComponentConfig>();
        TransportMessageCollectionDataProviders = new HashSet<TransportMessageCollectionDataProvider>();
        TransportMessageDisplayGroupCollectionDataProviders = new HashSet<TransportMessageDisplayGroupCollectionDataProvider>();
        TransportComponentConfigs = new HashSet<TransportComponentConfig>();
    }

    /// <summary>
    /// Nullable, so a provider need not belong to a data group.
    /// </summary>
    public long? DataGroupId { get; set; }

    [Required]
    [StringLength(255)]
    public string Name { get; set; }

    [CreationDate]
    public DateTimeOffset CreationDate { get; set; }

    [ModificationDate]
    public DateTimeOffset LastUpdate { get; set; }

    public Guid Guid { get; set; }

    [RelatedEntity(RelationType.ParentContainer, nameof(DataGroupId), false, false)]
    public DataGroup DataGroup { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(Id), false)]
    public ICollection<DataProviderConfiguration> DataProviderConfigurations { get; set; }

    public ICollection<PlaylistElement> PlaylistElements { get; set; }

    public ICollection<TextToSpeechComponentConfig> TextToSpeechComponentConfigs { get; set; }
    public ICollection<TransportMessageCollectionDataProvider> TransportMessageCollectionDataProviders { get; set; }
    public ICollection<TransportMessageDisplayGroupCollectionDataProvider> TransportMessageDisplayGroupCollectionDataProviders { get; set; }
    public ICollection<TransportComponentConfig> TransportComponentConfigs { get; set; }

    /// <summary>
    /// Not mapped to a column. While false, BeforeTrackAsync skips the delete and add pass over
    /// transport link rows for a stored provider, but a new provider still adds them all.
    /// </summary>
    [NotMapped]
    public bool UseTransportProperties { get; set; } = false;

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Reads the stored copy with the same Id, including configurations and both transport link
        // collections; null means no row exists yet.
        var c = await context.DataProviders.Include(t => t.DataProviderConfigurations)
                                            .Include(t => t.TransportMessageCollectionDataProviders)
                                            .Include(t => t.TransportMessageDisplayGroupCollectionDataProviders)
                                            .FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);

        if (c is not null)
        {
            var toModifConfig = new List<DataProviderConfiguration>();
            var toModifMessageCollection = new List<TransportMessageCollectionDataProvider>();
            var toModifDisplayGroupCollection = new List<TransportMessageDisplayGroupCollectionDataProvider>();


            // Stored configurations whose Id is absent in memory are marked Deleted and kept in
            // toModifConfig, which the update loop below checks before touching an item. Example:
            // stored Ids 1 and 2 and in-memory Ids 2 and 0 mean Id 1 is deleted here.
            foreach (var db in c.DataProviderConfigurations.Where(db => !DataProviderConfigurations.Any(l => l.Id == db.Id)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                toModifConfig.Add(db);
            }
            if (UseTransportProperties == true)
            {
                // Link rows are matched by the collection id they point to, not by their own Id,
                // so a stored link survives while any in-memory link names the same collection.
                foreach (var db in c.TransportMessageCollectionDataProviders.Where(db => !TransportMessageCollectionDataProviders.Any(l => l.TransportMessageCollectionId == db.TransportMessageCollectionId)))
                {
                    db.EntityState = EntityState.Deleted;
                    changes.Add(db);
                    toModifMessageCollection.Add(db);
                }
                foreach (var db in c.TransportMessageDisplayGroupCollectionDataProviders.Where(db => !TransportMessageDisplayGroupCollectionDataProviders.Any(l => l.TransportMessageDisplayGroupCollectionId == db.TransportMessageDisplayGroupCollectionId)))
                {
                    db.EntityState = EntityState.Deleted;
                    changes.Add(db);
                    toModifDisplayGroupCollection.Add(db);
                }

            }
            // When a stored row exists, the provider itself is always queued as Modified, even if
            // no column changed.
            EntityState = EntityState.Modified;
            changes.Add(this);


            // Loops over a copy of the collection. Continuing the example, Id 0 has no stored
            // match and becomes Added. Id 2 gets EF Core's Modified state here and is not appended
            // to changes.
            foreach (var configuration in DataProviderConfigurations.ToList())
            {
                if (c.DataProviderConfigurations.Any(db => db.Id == configuration.Id) == false)
                {
                    configuration.EntityState = EntityState.Added;
                    changes.Add(configuration);
                }
                else if (toModifConfig.Contains(configuration) == false && configuration.EntityState != EntityState.Deleted)
                {
                    // A configuration found in the stored copy and not deleted is forced to Modified,
                    // so every column is written.
                    context.Entry(configuration).State = SysEntityState.Modified;
                }
            }

            if (UseTransportProperties == true)
            {
                foreach (var configuration in TransportMessageCollectionDataProviders.ToList())
                {
                    if (c.TransportMessageCollectionDataProviders.Any(db => db.TransportMessageCollectionId == configuration.TransportMessageCollectionId) == false)
                    {
                        configuration.EntityState = EntityState.Added;
                        changes.Add(configuration);
                    }
                    else if (toModifMessageCollection.Contains(configuration) == false && configuration.EntityState != EntityState.Deleted)
                    {
                        // A link that already exists is detached from the context rather than
                        // updated, so it is neither re-inserted nor rewritten.
                        context.Entry(configuration).State = SysEntityState.Detached;
                    }
                }
                foreach (var configuration in TransportMessageDisplayGroupCollectionDataProviders.ToList())
                {
                    if (c.TransportMessageDisplayGroupCollectionDataProviders.Any(db => db.TransportMessageDisplayGroupCollectionId == configuration.TransportMessageDisplayGroupCollectionId) == false)
                    {
                        configuration.EntityState = EntityState.Added;
                        changes.Add(configuration);
                    }
                    else if (toModifDisplayGroupCollection.Contains(configuration) == false && configuration.EntityState != EntityState.Deleted)
                    {
                        context.Entry(configuration).State = SysEntityState.Detached;
                    }
                }
            }
        }
        else
        {
            // With no stored row, the provider and every child in the three compared collections
            // are marked Added, whatever UseTransportProperties holds. Playlist elements,
            // text-to-speech and transport component configs are not appended to changes in either
            // branch.
            EntityState = EntityState.Added;
            changes.Add(this);
            foreach (var configuration in DataProviderConfigurations)
            {
                configuration.EntityState = EntityState.Added;
                changes.Add(configuration);
            }
            foreach (var configuration in TransportMessageCollectionDataProviders)
            {
                configuration.EntityState = EntityState.Added;
                changes.Add(configuration);
            }
            foreach (var configuration in TransportMessageDisplayGroupCollectionDataProviders)
            {
                configuration.EntityState = EntityState.Added;
                changes.Add(configuration);
            }
        }
    }
}
