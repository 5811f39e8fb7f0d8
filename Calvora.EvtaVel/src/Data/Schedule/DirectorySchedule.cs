/*
 * Defines a schedule bound to a single directory, with element-type lists that pick which
 * directory entries serve as subjects and which as resources.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.EvtaVel.Data.Schedule
{
   public class DirectorySchedule : Schedule
   {
      public DirectorySchedule()
      {
         // Set here so a new instance reports the directory schedule type without callers setting
         // it.
         EntityType = ScheduleTypes.Directory;
      }

      public long DirectoryId { get; set; }

      [RelatedEntity(RelationType.Requirement, "DirectoryId")]
      public Directory.Directory Directory { get; set; }

      public List<Directory.DirectoryElementType> SubjectTypes { get; set; } = new List<Directory.DirectoryElementType>();
      public List<Directory.DirectoryElementType> ResourceTypes { get; set; } = new List<Directory.DirectoryElementType>();
   }
}
