/*
 * Defines the directory entry entity. It holds English and French names, notes, an identifier, an
 * optional date range and attribute-marked creation and update timestamps, plus links to its
 * directory, to one row per entry kind and to several child collections. Before the entity is
 * tracked, BeforeTrackAsync loads the stored copy with its category and font family links and
 * compares the two. With no stored copy it queues the entry, its links and its kind row as added.
 * Otherwise it queues the entry as modified, deletes links that are gone, adds new ones and
 * detaches the ones that already exist.
 */
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities {
    using Common;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading.Tasks;

    public class DirectoryEntry : NorleTroEntity, INorleTroEntityWithDates {
        /// <summary>
        /// Starts every collection empty, so BeforeTrackAsync can loop over Categories and
        /// DirectoryEntriesFontFamilies on a new entry without null checks.
        /// </summary>
        public DirectoryEntry() {
            DirectoryDocks = new HashSet<DirectoryDock>();
            DirectoryScheduleEntrySubjects = new HashSet<DirectoryScheduleEntrySubject>();
            DirectoryScheduleEntryCategories = new HashSet<DirectoryScheduleEntryCategory>();
            ScheduleClipResourceFilters = new HashSet<ScheduleClipResourceFilter>();
            DirectoryClipCategoryFilters = new HashSet<DirectoryClipCategoryFilter>();
            DirectoryScheduleEntries = new HashSet<DirectoryScheduleEntry>();
            Categories = new HashSet<DirectoryEntryCategory>();
            DirectoryEntriesFontFamilies = new HashSet<DirectoryEntriesFontFamilies>();
        }
        public byte Type { get; set; }
        public long DirectoryId { get; set; }
        /// <summary>
        /// Both names are required and limited to 255 characters; UniqueIdentifier below has the
        /// same limit but may be left unset.
        /// </summary>
        [Required]
        [StringLength(255)]
        public string NameEn { get; set; }
        [Required]
        [StringLength(255)]
        public string NameFr { get; set; }
        public string Notes { get; set; }
        [StringLength(255)]
        public string UniqueIdentifier { get; set; }
        /// <summary>
        /// Both bounds are nullable, so an entry may be open-ended on either side.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Decides how this entry and its links get written. It looks up the stored row with the
        /// same Id, sets EntityState on each entity to save and appends it to changes. Only
        /// Categories and DirectoryEntriesFontFamilies are compared here; the other collections are
        /// left alone.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes) {

            // Both link collections are included because the update branch compares them with the
            // incoming ones.
            var persistentData = await context
                .DirectoryEntries
                .Include(t => t.Categories)
                .Include(t => t.DirectoryEntriesFontFamilies)
                .FirstOrDefaultAsync(m => m.Id == Id)
                .ConfigureAwait(false);

            // No stored row means the Id is new, so the whole graph is inserted.
            if (persistentData == null) {
                // Creation
                EntityState = EntityState.Added;
                changes.Add(this);
                foreach (var category in Categories) {
                    category.EntityState = EntityState.Added;
                    changes.Add(category);
                }
                foreach (var entryfont in DirectoryEntriesFontFamilies) {
                    entryfont.EntityState = EntityState.Added;
                    changes.Add(entryfont);
                }
                // So is the row of the entry's kind, which shares its id.
                foreach (var row in new NorleTroEntity[] { DirectoryBuilding, DirectoryCategory, DirectoryDock, DirectoryLocation, DirectoryOffer, DirectoryPartner, DirectoryRoom, DirectoryTenant }.Where(r => r != null)) {
                    row.EntityState = EntityState.Added;
                    changes.Add(row);
                }
            } else {
                // Update or delete
                var listCategoryCreated = new List<DirectoryEntryCategory>();
                var listTagCreated = new List<DirectoryEntriesFontFamilies>();
                // Links are matched by their target key, not by their own Id. A stored category
                // link is deleted when no incoming link has its DirectoryCategoryId. Example:
                // stored {3, 5} and incoming {5, 7} deletes the link to 3.
                foreach (var category in persistentData.Categories.Where(db => !Categories.Any(l =>
                    l.DirectoryCategoryId == db.DirectoryCategoryId))) {
                    category.EntityState = EntityState.Deleted;
                    changes.Add(category);
                    listCategoryCreated.Add(category);
                }
                // Font family links follow the same rule, matched on FontFamilyId.
                foreach (var entryfont in persistentData.DirectoryEntriesFontFamilies.Where(db => !DirectoryEntriesFontFamilies.Any(l =>
                    l.FontFamilyId == db.FontFamilyId))) {
                    entryfont.EntityState = EntityState.Deleted;
                    changes.Add(entryfont);
                    listTagCreated.Add(entryfont);
                }

                // Update
                EntityState = EntityState.Modified;
                changes.Add(this);

                // Continuing the example, 7 has no stored match and is queued as added. 5 already
                // exists, so it is detached: the context stops tracking that incoming object and
                // it is not put in changes, which leaves the stored link as it is. ToList iterates
                // over a snapshot of the collection.
                foreach (var category in Categories.ToList()) {
                    if (!persistentData.Categories.Any(db => db.DirectoryCategoryId == category.DirectoryCategoryId)) {
                        category.EntityState = EntityState.Added;
                        changes.Add(category);
                    } else if (!listCategoryCreated.Contains(category)) {
                        context.Entry(category).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
                // The same add-or-detach pass for font family links, keyed on FontFamilyId.
                foreach (var entryfont in DirectoryEntriesFontFamilies.ToList()) {
                    if (!persistentData.DirectoryEntriesFontFamilies.Any(db => db.FontFamilyId == entryfont.FontFamilyId)) {
                        entryfont.EntityState = EntityState.Added;
                        changes.Add(entryfont);
                    } else if (!listTagCreated.Contains(entryfont)) {
                        context.Entry(entryfont).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
        }

        /// <summary>
        /// One nullable row per entry kind, each keyed by its own Id; the creation branch inserts
        /// whichever of these are set.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryOffer.Id))]
        public DirectoryOffer DirectoryOffer { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryPartner.Id))]
        public DirectoryPartner DirectoryPartner { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryTenant.Id))]
        public DirectoryTenant DirectoryTenant { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryBuilding.Id))]
        public DirectoryBuilding DirectoryBuilding { get; set; }

        /// <summary>
        /// DirectoryFloor, DirectoryDirection and DirectorySupplier are not among the rows that
        /// BeforeTrackAsync inserts on creation.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryFloor.Id))]
        public DirectoryFloor DirectoryFloor { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryLocation.Id))]
        public DirectoryLocation DirectoryLocation { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryRoom.Id))]
        public DirectoryRoom DirectoryRoom { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryCategory.Id))]
        public DirectoryCategory DirectoryCategory { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryDirection.Id))]
        public DirectoryDirection DirectoryDirection { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectorySupplier.Id))]
        public DirectorySupplier DirectorySupplier { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(DirectoryDock.Id))]
        public DirectoryDock DirectoryDock { get; set; }

        /// <summary>
        /// The directory is referenced through DirectoryId, not through its own Id like the kind
        /// rows above.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryId))]
        public Directory Directory { get; set; }
        /// <summary>
        /// Redeclares Deleted on this type with new, reading and writing the base value unchanged.
        /// </summary>
        public new bool Deleted { get => base.Deleted; set => base.Deleted = value; }
        [RelatedEntityList(RelationType.Child, nameof(DirectoryEntryCategory.Id), false)]
        public ICollection<DirectoryEntryCategory> Categories { get; set; }

        /// <summary>
        /// Docks also appear here as a collection, besides the single DirectoryDock above.
        /// </summary>
        [RelatedEntityList(RelationType.Child, nameof(DirectoryDock.Id), false)]
        public ICollection<DirectoryDock> DirectoryDocks { get; set; }

        /// <summary>
        /// These three collections and DirectoryScheduleEntries carry no relation attribute and are
        /// not handled by BeforeTrackAsync.
        /// </summary>
        public ICollection<DirectoryScheduleEntrySubject> DirectoryScheduleEntrySubjects { get; set; }
        public ICollection<DirectoryScheduleEntryCategory> DirectoryScheduleEntryCategories { get; set; }
        public ICollection<DirectoryClipCategoryFilter> DirectoryClipCategoryFilters { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(ScheduleClipResourceFilter.Id))]
        public ICollection<ScheduleClipResourceFilter> ScheduleClipResourceFilters { get; set; }
        public ICollection<DirectoryScheduleEntry> DirectoryScheduleEntries { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(Id))]
        public ICollection<DirectoryEntriesFontFamilies> DirectoryEntriesFontFamilies { get; set; }
    }
}
