/*
 * A named schedule, mapped to the Schedules table and optionally owned by a group account, with
 * four flags for whether it uses subjects, resources, status and categories. It carries child
 * entries and clips, links to display on/off and upgrade schedules keyed by its own Id, and
 * directory component configs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    [Table("Schedules")]
    public class Schedule : NorleTroEntity, INorleTroEntityWithDates
    {
        public Schedule()
        {
            // All three collections start empty so children can be added to a new schedule without
            // null checks.
            ScheduleEntries = new HashSet<ScheduleEntry>();
            ScheduleClips = new HashSet<ScheduleClip>();
            DirectoryComponentConfigs = new HashSet<DirectoryComponentConfig>();
        }

        /// <summary>
        /// Nullable, so a schedule may exist without an owning group account.
        /// </summary>
        public long? GroupAccountId { get; set; }

        [Required]
        [StringLength(255)]
        public string Name { get; set; }

        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDateAttribute]
        public DateTimeOffset LastUpdate { get; set; }
        public bool UsesSubjects { get; set; }
        public bool UsesResources { get; set; }
        public bool UsesStatus { get; set; }
        public bool UsesCategories { get; set; }

        /// <summary>
        /// Held as free text of up to 64 characters; no format is enforced here.
        /// </summary>
        [StringLength(64)]
        public string Timezone { get; set; }

        public int EntityType { get; set; }

        [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
        public GroupAccount GroupAccount { get; set; }

        public DirectorySchedule DirectorySchedule { get; set; }

        [RelatedEntity(RelationType.Parent, "Id")]
        public PlayerDisplayOnOffSchedule PlayerDisplayOnOffSchedule { get; set; }

        [RelatedEntity(RelationType.Parent, "Id")]
        public PlayerUpgradeSchedule PlayerUpgradeSchedule { get; set; }


        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<ScheduleEntry> ScheduleEntries { get; set; }

        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<ScheduleClip> ScheduleClips { get; set; }

        public ICollection<DirectoryComponentConfig> DirectoryComponentConfigs { get; set; }
    }
}
