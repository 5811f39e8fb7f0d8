/*
 * Maps a schedule entry row with its occurrence statuses, subjects and categories, and works out
 * which child rows to add or delete before the entry is tracked. BeforeTrackAsync loads the stored
 * entry by Id together with its three collections and compares them with the incoming ones. It
 * marks each child with the Calvora EntityState and appends it to the caller's changes list, then
 * appends the entry itself. Statuses are matched by Id, while subjects and categories are matched
 * by DirectoryEntryId.
 */
using Microsoft.EntityFrameworkCore;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using System.Threading.Tasks;

namespace Calvora.DAL.Entities
{
    [Table("ScheduleEntries")]
    public class ScheduleEntry : NorleTroEntity, INorleTroEntityWithDates
    {
        /// <summary>
        /// The collections start empty so that BeforeTrackAsync can enumerate them on a newly built
        /// entry without null checks.
        /// </summary>
        public ScheduleEntry()
        {
            ScheduleEntriesOccurenceStatuses =
                new HashSet<ScheduleEntriesOccurrencesStatus>();
            ChildScheduleEntries = new HashSet<ScheduleEntry>();
            Subjects = new HashSet<DirectoryScheduleEntrySubject>();
            Categories = new HashSet<DirectoryScheduleEntryCategory>();
        }

        public long ScheduleId { get; set; }

        [Required]
        [StringLength(120)]
        public string Title { get; set; }

        [StringLength(500)]
        public string Description { get; set; }

        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDateAttribute]
        public DateTimeOffset LastUpdate { get; set; }

        [StringLength(500)]
        public string RecurrenceRule { get; set; }

        [StringLength(500)]
        public string RecurrenceException { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool IsAllday { get; set; }

        /// <summary>
        /// Nullable, so an entry may stand alone without pointing at another entry.
        /// </summary>
        public long? OriginalScheduleEntryId { get; set; }

        public ScheduleEntry? OriginalScheduleEntry { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(ScheduleId))]
        public Schedule Schedule { get; set; }

        [RelatedEntityList(RelationType.Link, nameof(Id))]
        public ICollection<ScheduleEntriesOccurrencesStatus>
            ScheduleEntriesOccurenceStatuses
        { get; set; }

        public ICollection<ScheduleEntry> ChildScheduleEntries { get; set; }

        public ICollection<DirectoryScheduleEntrySubject> Subjects { get; set; }

        public ICollection<DirectoryScheduleEntryCategory> Categories { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(Id))]
        public DirectoryScheduleEntry DirectoryScheduleEntry { get; set; }

        /// <summary>
        /// Diffs the incoming child collections against the stored ones and records each outcome in
        /// changes, so the caller receives the whole set of row operations for this entry.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context,
         List<IDataBaseEntity<IxraNix>> changes)
        {
            var sqlContext = context as IxraNix;
            // The three Includes load the stored children; without them this query would not load
            // those collections, and every incoming child would look new.
            ScheduleEntry originalEntry =
             await sqlContext.ScheduleEntries.Include(s =>
              s.ScheduleEntriesOccurenceStatuses)
              .Include(s => s.Subjects)
              .Include(s => s.Categories)
              .FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
            // A stored row with this Id exists, so this is an update and the children must be
            // diffed.
            if (originalEntry != null)
            {
                List<ScheduleEntriesOccurrencesStatus> addedScheduleEntriesOccurrencesStatuses =
                        new List<ScheduleEntriesOccurrencesStatus>();
                // Stored statuses whose Id is missing from the incoming set are deleted. For
                // example, stored Ids {1,2} and incoming {2,3} give 1 deleted, 2 detached and 3
                // added.
                foreach (var status in originalEntry.ScheduleEntriesOccurenceStatuses.Where(db =>
                 !ScheduleEntriesOccurenceStatuses.Any(l => l.Id == db.Id)))
                {
                    status.EntityState = EntityState.Deleted;
                    changes.Add(status);
                    // This records the stored statuses already marked Deleted, so the next loop
                    // does not detach them.
                    addedScheduleEntriesOccurrencesStatuses.Add(status);
                }
                // ToList snapshots the collection before the loop changes tracking state.
                foreach (var status in ScheduleEntriesOccurenceStatuses.ToList())
                {
                    if (originalEntry.ScheduleEntriesOccurenceStatuses.Any(db => db.Id == status.Id))
                    {
                        if (!addedScheduleEntriesOccurrencesStatuses.Contains(status))
                        {
                            // The status already exists in the database, so detaching it keeps the
                            // context from saving it again.
                            context.Entry(status).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        }
                    }
                    else
                    {
                        // The status has no stored counterpart, so it is inserted.
                        status.EntityState = EntityState.Added;
                        changes.Add(status);
                    }
                }
                List<DirectoryScheduleEntrySubject> addedSubjects =
                        new List<DirectoryScheduleEntrySubject>();
                // Subjects are compared by DirectoryEntryId rather than Id, so a re-sent subject
                // for the same directory entry counts as unchanged.
                foreach (var subject in originalEntry.Subjects.Where(db =>
                 !Subjects.Any(l => l.DirectoryEntryId == db.DirectoryEntryId)))
                {
                    subject.EntityState = EntityState.Deleted;
                    changes.Add(subject);
                    addedSubjects.Add(subject);
                }
                foreach (var subject in Subjects.ToList())
                {
                    if (originalEntry.Subjects.Any(db => db.DirectoryEntryId == subject.DirectoryEntryId))
                    {
                        if (!addedSubjects.Contains(subject))
                        {
                            // The subject is already stored, so it is detached instead of being
                            // written again.
                            context.Entry(subject).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        }
                    }
                    else
                    {
                        subject.EntityState = EntityState.Added;
                        changes.Add(subject);
                    }
                }
                List<DirectoryScheduleEntryCategory> addedCategories =
                        new List<DirectoryScheduleEntryCategory>();
                // Categories follow the same delete, detach and add steps as subjects, also keyed
                // by DirectoryEntryId.
                foreach (var categorie in originalEntry.Categories.Where(db =>
                 !Categories.Any(l => l.DirectoryEntryId == db.DirectoryEntryId)))
                {
                    categorie.EntityState = EntityState.Deleted;
                    changes.Add(categorie);
                    addedCategories.Add(categorie);
                }
                foreach (var categorie in Categories.ToList())
                {
                    if (originalEntry.Categories.Any(db => db.DirectoryEntryId == categorie.DirectoryEntryId))
                    {
                        if (!addedCategories.Contains(categorie))
                        {
                            context.Entry(categorie).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        }
                    }
                    else
                    {
                        categorie.EntityState = EntityState.Added;
                        changes.Add(categorie);
                    }
                }
                // The query filtered on Id, so this assignment keeps the value the entry already
                // had.
                Id = originalEntry.Id;
                // Marking the entry Modified updates its own columns, such as Title and the dates.
                EntityState = EntityState.Modified;
            }
            else
            {
                // No stored row exists, so every incoming child is new and is added without
                // comparison.
                foreach (var status in ScheduleEntriesOccurenceStatuses)
                {
                    status.EntityState = EntityState.Added;
                    changes.Add(status);
                }
                foreach (var subject in Subjects)
                {
                    subject.EntityState = EntityState.Added;
                    changes.Add(subject);
                }
                foreach (var categorie in Categories)
                {
                    categorie.EntityState =
                        EntityState.Added;
                    changes.Add(categorie);
                }
                // The entry itself is inserted together with all of its children.
                EntityState = EntityState.Added;
            }
            // The entry is appended in both branches, after any child changes that were recorded
            // above.
            changes.Add(this);
        }

    }
}
