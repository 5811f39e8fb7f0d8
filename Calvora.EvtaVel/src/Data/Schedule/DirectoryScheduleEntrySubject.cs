/*
 * Link row joining a schedule entry to a directory entry used as one of its subjects; its
 * identifier combines both ids.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Schedule
{
   public class DirectoryScheduleEntrySubject : LinkBaseEntity
   {
      public DirectoryScheduleEntrySubject()
      {
      }


      public long ScheduleEntryId { get; set; }

      public long DirectoryEntryId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "ScheduleEntryId")]

      public ScheduleEntry ScheduleEntry { get; set; }

      [RelatedEntity(RelationType.Requirement, "DirectoryEntryId")]
      public DirectoryEntry DirectoryEntry { get; set; }

      public override object GetIdentifier()
      {
         // Composite key such as 5_12 for schedule entry 5 and directory entry 12, so each pair
         // maps to one identifier.
         return $"{ScheduleEntryId}_{DirectoryEntryId}";
      }
   }
}
