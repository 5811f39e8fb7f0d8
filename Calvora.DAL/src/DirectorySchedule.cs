/*
 * Holds the directory-specific part of a schedule and reconciles its subject-type and
 * resource-type child rows before saving. BeforeTrackAsync loads the stored schedule with both
 * child lists and compares them with the incoming sets by their byte value, not by row identity.
 * Stored rows missing from the incoming set are queued as deleted, and incoming values not yet
 * stored are queued as added. Values present on both sides are detached and left out of the
 * changes. The entity itself is queued last: as modified when a stored record was found, and as
 * added otherwise.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.DAL.Entities;
using Microsoft.EntityFrameworkCore;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.DAL.Entities
{
    public class DirectorySchedule : NorleTroEntity
    {
        /// <summary>
        /// Both child lists start empty, so a schedule built without children reconciles as having
        /// none, and all its stored children are queued for deletion.
        /// </summary>
        public DirectorySchedule() 
        {
            SubjectTypes = new HashSet<DirectoryScheduleSubjectType>();
            ResourceTypes = new HashSet<DirectoryScheduleResourceType>();
        }
        public long DirectoryId { get; set; }
        /// <summary>
        /// The lookup in BeforeTrackAsync finds the schedule whose Id equals this entity's Id, so
        /// the two share a key.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(Schedule.Id))]
        public Schedule Schedule { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(DirectoryId))]
        public Directory Directory { get; set; }
        [RelatedEntityList(RelationType.Child, nameof(Id))]
        public ICollection<DirectoryScheduleSubjectType> SubjectTypes { get; set; }
        [RelatedEntityList(RelationType.Child, nameof(Id))]
        public ICollection<DirectoryScheduleResourceType> ResourceTypes { get; set; }

        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // An Id of zero returns at once without queuing anything, not even this entity.
            if (Id == 0)
            {
                return;
            }
            var original = await context.Schedules
                .Include(s=>s.DirectorySchedule.SubjectTypes)
                .Include(s=>s.DirectorySchedule.ResourceTypes)
                .FirstOrDefaultAsync(m => m.Id == Id)
                .ConfigureAwait(false);
            if (original != null && original.DirectorySchedule != null)
            {
                var subjectTypesChanged = new List<DirectoryScheduleSubjectType>();
                // Example: stored subject types {1, 2} against incoming {2, 3} queue 1 as deleted
                // here, queue 3 as added below, and detach the incoming 2.
                foreach (var db in original.DirectorySchedule.SubjectTypes.Where(db => !SubjectTypes.Any(l => l.SubjectType == db.SubjectType)))
                {
                    db.EntityState = EntityState.Deleted;
                    changes.Add(db);
                    subjectTypesChanged.Add(db);
                }
                var resourceTypesChanged = new List<DirectoryScheduleResourceType>();
                foreach (var db in original.DirectorySchedule.ResourceTypes.Where(db => !ResourceTypes.Any(l => l.ResourceType == db.ResourceType)))
                {
                    db.EntityState = EntityState.Deleted;
                    changes.Add(db);
                    resourceTypesChanged.Add(db);
                }
                foreach (DirectoryScheduleSubjectType filter in SubjectTypes.ToList())
                {
                    if (!original.DirectorySchedule.SubjectTypes.Any(db => db.SubjectType == filter.SubjectType))
                    {
                        filter.EntityState = EntityState.Added;
                        changes.Add(filter);
                    }
                    else if (!subjectTypesChanged.Contains(filter))
                    {
                        context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
                foreach (DirectoryScheduleResourceType filter in ResourceTypes.ToList())
                {
                    if (!original.DirectorySchedule.ResourceTypes.Any(db => db.ResourceType == filter.ResourceType))
                    {
                        filter.EntityState = EntityState.Added;
                        changes.Add(filter);
                    }
                    else if (!resourceTypesChanged.Contains(filter))
                    {
                        context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
                Id = original.Id;
                EntityState = EntityState.Modified;
            }
            else
            {
                // Either no stored schedule exists or it has no directory part, so every incoming
                // child is treated as new.
                foreach (DirectoryScheduleSubjectType db in SubjectTypes)
                {
                    db.EntityState = EntityState.Added;
                    changes.Add(db);
                }
                foreach (DirectoryScheduleResourceType db in ResourceTypes)
                {
                    db.EntityState = EntityState.Added;
                    changes.Add(db);
                }
                EntityState = EntityState.Added;
            }
            // Runs on both branches after the children, so this entity always follows its children
            // in changes.
            changes.Add(this);
        }
    }
}
