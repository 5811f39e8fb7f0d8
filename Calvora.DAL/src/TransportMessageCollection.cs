/*
 * Defines an entity with two optional group ids, a name, two flags, creation and update stamps and
 * seven navigation collections, and reconciles five of those link collections before the entity is
 * tracked. BeforeTrackAsync loads the stored row with the same Id together with its five link
 * collections, then appends to the caller's changes list. A stored link missing from the in-memory
 * collection is marked Deleted, an in-memory link missing from storage is marked Added, and a link
 * present on both sides is detached from the context. The entity itself is marked Modified when a
 * stored row exists and Added otherwise, and in the latter case every link in the five collections
 * is marked Added.
 */
using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities;

public class TransportMessageCollection : NorleTroEntity, INorleTroEntityWithDates
{
    /// <summary>
    /// Starts every navigation collection as an empty HashSet so a freshly built instance can be
    /// enumerated without null checks, as BeforeTrackAsync does for five of them; a setter can
    /// still replace a collection afterwards.
    /// </summary>
    public TransportMessageCollection()
    {
        this.TransportMessageItems = new HashSet<TransportMessageItem>();
        this.TransportMessageCollectionLanguages = new HashSet<TransportMessageCollectionLanguage>();
        this.TransportMessageCollectionDataProviders = new HashSet<TransportMessageCollectionDataProvider>();
        this.TransportMessageCollectionDisplayGroupCollections = new HashSet<TransportMessageCollectionDisplayGroupCollection>();
        this.TransportMessageCollectionPreviewTemplates = new HashSet<TransportMessageCollectionPreviewTemplate>();
        this.TransportMessageCollectionLibrariesParents = new HashSet<TransportMessageCollectionLibrary>();
        this.TransportMessageCollectionLibrariesChildren = new HashSet<TransportMessageCollectionLibrary>();
    }


    /// <summary>
    /// Both foreign keys are nullable, and the ParentContainer relations on AccountGroup and
    /// DataGroup below refer to them through nameof.
    /// </summary>
    public long? AccountGroupId { get; set; }
    public long? DataGroupId { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(100)]
    public string Name { get; set; }

    public bool IsLibrary { get; set; }

    public bool EnableColorPickers { get; set; }

    [Calvora.Common.CreationDateAttribute]
    public DateTimeOffset CreationDate { get; set; }

    [Calvora.Common.ModificationDateAttribute]
    public DateTimeOffset LastUpdate { get; set; }

    [Calvora.Common.RelatedEntity(Calvora.Common.RelationType.ParentContainer, nameof(AccountGroupId), false, false)]
    public GroupAccount AccountGroup { get; set; }
    [Calvora.Common.RelatedEntity(Calvora.Common.RelationType.ParentContainer, nameof(DataGroupId), false, false)]
    public DataGroup DataGroup { get; set; }


    /// <summary>
    /// Unlike the five link collections, this collection and
    /// TransportMessageCollectionLibrariesChildren are neither loaded nor reconciled by
    /// BeforeTrackAsync.
    /// </summary>
    [Calvora.Common.RelatedEntityList(Calvora.Common.RelationType.Child, nameof(Calvora.DAL.Entities.TransportMessageItem.Id), false)]
    public ICollection<TransportMessageItem> TransportMessageItems { get; set; }

    [Calvora.Common.RelatedEntityList(Calvora.Common.RelationType.Link, nameof(Id), false)]
    public ICollection<TransportMessageCollectionLanguage> TransportMessageCollectionLanguages { get; set; }
    public ICollection<TransportMessageCollectionDataProvider> TransportMessageCollectionDataProviders { get; set; }
    public ICollection<TransportMessageCollectionDisplayGroupCollection> TransportMessageCollectionDisplayGroupCollections { get; set; }
    public ICollection<TransportMessageCollectionPreviewTemplate> TransportMessageCollectionPreviewTemplates { get; set; }
    /// <summary>
    /// Both library collections hold the same link type, but only this Parents side is compared
    /// against storage, keyed on TransportMessageCollectionLibraryId.
    /// </summary>
    public ICollection<TransportMessageCollectionLibrary> TransportMessageCollectionLibrariesParents { get; set; }
    public ICollection<TransportMessageCollectionLibrary> TransportMessageCollectionLibrariesChildren { get; set; }



    /// <summary>
    /// Only reads the database and appends to changes, leaving saving to the caller. The stored
    /// copy is matched on Id, so an instance whose Id has no stored row takes the Added branch.
    /// </summary>
    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {



        // The Includes fill the five collections that are compared below; without them, those
        // collections on db would not be loaded by this query and every current link would look
        // new.
        var db = await context.TransportMessageCollections.Include(t => t.TransportMessageCollectionLanguages).Include(t => t.TransportMessageCollectionDisplayGroupCollections).Include(t => t.TransportMessageCollectionLibrariesParents).Include(t => t.TransportMessageCollectionPreviewTemplates).Include(t => t.TransportMessageCollectionDataProviders).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);



        if (db != null)
        {
            // These lists collect the stored links marked Deleted, so the second pass skips
            // detaching any instance already scheduled for removal.
            var toAddLanguages = new List<TransportMessageCollectionLanguage>();
            var toAddDisplayGroup = new List<TransportMessageCollectionDisplayGroupCollection>();
            var toAddLibraryParents = new List<TransportMessageCollectionLibrary>();
            var toAddPreviewTemplates = new List<TransportMessageCollectionPreviewTemplate>();
            var toAddDataProviders = new List<TransportMessageCollectionDataProvider>();
            // Deletion pass, keyed on LanguageCode: the lambda's db is each stored link. For
            // example, stored es and en against current en and fr marks es Deleted.
            foreach (var langdb in db.TransportMessageCollectionLanguages.Where(db => !TransportMessageCollectionLanguages.Any(l => l.LanguageCode == db.LanguageCode)))
            {
                langdb.EntityState = Calvora.Common.EntityState.Deleted;
                changes.Add(langdb);
                toAddLanguages.Add(langdb);
            }
            // Same deletion rule, keyed on TransportMessageDisplayGroupCollectionId.
            foreach (var langdb in db.TransportMessageCollectionDisplayGroupCollections.Where(db => !TransportMessageCollectionDisplayGroupCollections.Any(l => l.TransportMessageDisplayGroupCollectionId == db.TransportMessageDisplayGroupCollectionId)))
            {
                langdb.EntityState = Calvora.Common.EntityState.Deleted;
                changes.Add(langdb);
                toAddDisplayGroup.Add(langdb);
            }
            // Same deletion rule for parent library links, keyed on
            // TransportMessageCollectionLibraryId.
            foreach (var langdb in db.TransportMessageCollectionLibrariesParents.Where(db => !TransportMessageCollectionLibrariesParents.Any(l => l.TransportMessageCollectionLibraryId == db.TransportMessageCollectionLibraryId)))
            {
                langdb.EntityState = Calvora.Common.EntityState.Deleted;
                changes.Add(langdb);
                toAddLibraryParents.Add(langdb);
            }
            // Same deletion rule for preview templates, keyed on TemplateId.
            foreach (var langdb in db.TransportMessageCollectionPreviewTemplates.Where(db => !TransportMessageCollectionPreviewTemplates.Any(l => l.TemplateId == db.TemplateId)))
            {
                langdb.EntityState = Calvora.Common.EntityState.Deleted;
                changes.Add(langdb);
                toAddPreviewTemplates.Add(langdb);
            }
            // Same deletion rule for data providers, keyed on DataProviderId.
            foreach (var langdb in db.TransportMessageCollectionDataProviders.Where(db => !TransportMessageCollectionDataProviders.Any(l => l.DataProviderId == db.DataProviderId)))
            {
                langdb.EntityState = Calvora.Common.EntityState.Deleted;
                changes.Add(langdb);
                toAddDataProviders.Add(langdb);
            }

            // A stored row exists, so the entity is queued as Modified, after its link deletions
            // and before any link additions.
            this.EntityState = Calvora.Common.EntityState.Modified;
            changes.Add(this);
            // Addition pass over a ToList copy. Continuing the example, fr has no stored match and
            // is marked Added, while en matches and, unless it is in the deleted list or already
            // marked Deleted, is detached from the context.
            foreach (var lang in TransportMessageCollectionLanguages.ToList())
            {
                if (!db.TransportMessageCollectionLanguages.Any(db => db.LanguageCode == lang.LanguageCode))
                {
                    lang.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(lang);
                }
                else if (!toAddLanguages.Contains(lang) && lang.EntityState != Calvora.Common.EntityState.Deleted)
                {
                    //Evitar que se actualice si no hay cambios
                    context.Entry(lang).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }
            // Same addition rule for display group links, keyed on
            // TransportMessageDisplayGroupCollectionId.
            foreach (var lang in TransportMessageCollectionDisplayGroupCollections.ToList())
            {
                if (!db.TransportMessageCollectionDisplayGroupCollections.Any(db => db.TransportMessageDisplayGroupCollectionId == lang.TransportMessageDisplayGroupCollectionId))
                {
                    lang.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(lang);
                }
                else if (!toAddDisplayGroup.Contains(lang) && lang.EntityState != Calvora.Common.EntityState.Deleted)
                {
                    //Evitar que se actualice si no hay cambios
                    context.Entry(lang).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }
            // Same addition rule for parent library links, keyed on
            // TransportMessageCollectionLibraryId.
            foreach (var lang in TransportMessageCollectionLibrariesParents.ToList())
            {
                if (!db.TransportMessageCollectionLibrariesParents.Any(db => db.TransportMessageCollectionLibraryId == lang.TransportMessageCollectionLibraryId))
                {
                    lang.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(lang);
                }
                else if (!toAddLibraryParents.Contains(lang) && lang.EntityState != Calvora.Common.EntityState.Deleted)
                {
                    //Evitar que se actualice si no hay cambios
                    context.Entry(lang).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }
            // Same addition rule for preview templates, keyed on TemplateId.
            foreach (var lang in TransportMessageCollectionPreviewTemplates.ToList())
            {
                if (!db.TransportMessageCollectionPreviewTemplates.Any(db => db.TemplateId == lang.TemplateId))
                {
                    lang.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(lang);
                }
                else if (!toAddPreviewTemplates.Contains(lang) && lang.EntityState != Calvora.Common.EntityState.Deleted)
                {
                    //Evitar que se actualice si no hay cambios
                    context.Entry(lang).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }
            // Same addition rule for data providers, keyed on DataProviderId.
            foreach (var dp in TransportMessageCollectionDataProviders.ToList())
            {
                if (!db.TransportMessageCollectionDataProviders.Any(db => db.DataProviderId == dp.DataProviderId))
                {
                    dp.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(dp);
                }
                else if (!toAddDataProviders.Contains(dp) && dp.EntityState != Calvora.Common.EntityState.Deleted)
                {
                    //Evitar que se actualice si no hay cambios
                    context.Entry(dp).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                }
            }



        }
        else
        {
            // No stored row has this Id, so nothing is compared: the entity and every link in its
            // five link collections are queued as Added.
            this.EntityState = Calvora.Common.EntityState.Added;
            changes.Add(this);

            // The parent is already in changes, so its links follow it in the list, ordered
            // languages, display groups, parent libraries, preview templates, then data providers.
            foreach (var lang in this.TransportMessageCollectionLanguages)
            {
                lang.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(lang);
            }
            foreach (var lang in this.TransportMessageCollectionDisplayGroupCollections)
            {
                lang.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(lang);
            }
            foreach (var lang in this.TransportMessageCollectionLibrariesParents)
            {
                lang.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(lang);
            }
            foreach (var lang in this.TransportMessageCollectionPreviewTemplates)
            {
                lang.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(lang);
            }
            foreach (var dp in this.TransportMessageCollectionDataProviders)
            {
                dp.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(dp);
            }
        }



    }
}
