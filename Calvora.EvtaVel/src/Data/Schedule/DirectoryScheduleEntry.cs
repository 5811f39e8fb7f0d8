/*
 * Schedule entry that may point to one directory entry as its resource and links subject and
 * category rows; two computed timestamps report the latest update of the loaded subjects and of
 * the resource.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Calvora.EvtaVel.Data.Schedule
{
   public class DirectoryScheduleEntry : ScheduleEntry, IScheduleEntryWithResource, IScheduleEntryWithSubjects
   {
      /// <summary>
      /// Nullable, so an entry can have no resource; ResourceLastUpdate then reads null and ignores
      /// writes.
      /// </summary>
      public long? ResourceId { get; set; }
      [RelatedEntity(RelationType.Requirement, "ResourceId")]
      public DirectoryEntry Resource { get; set; }
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<DirectoryScheduleEntrySubject> Subjects { get; set; } = new List<DirectoryScheduleEntrySubject>();
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<DirectoryScheduleEntryCategory> Categories { get; set; } = new List<DirectoryScheduleEntryCategory>();
      public DateTimeOffset? SubjectsLastUpdate
      {
         get
         {
            DateTimeOffset? subject = null;

            // Link rows whose directory entry is not loaded are skipped, so only loaded subjects
            // count; with none the result stays null.
            foreach (DirectoryEntry directorySubject in Subjects.Where(e => e.DirectoryEntry != null).Select(e => e.DirectoryEntry))
            {
               // Keeps the latest date, e.g. subjects updated at 10:00 and 12:00 give 12:00.
               if (!subject.HasValue || directorySubject.LastUpdate > subject.Value)
               {
                  subject = directorySubject.LastUpdate;
               }
            }

            return subject;
         }

      }

      public DateTimeOffset? ResourceLastUpdate
      {
         get
         {
            return Resource?.LastUpdate;
         }
         set
         {
            // Writes through to the loaded resource; a null value or a missing resource leaves
            // everything unchanged.
            if (Resource != null && value.HasValue)
            {
               Resource.LastUpdate = value.Value;
            }
         }
      }
   }
}
