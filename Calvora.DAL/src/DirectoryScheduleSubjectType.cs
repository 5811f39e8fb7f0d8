/*
 * One subject-type value allowed by a directory schedule. DirectorySchedule.BeforeTrackAsync
 * reconciles these rows on SubjectType alone.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.Entities
{
    [Table("DirectoryScheduleSubjectTypes")]
    public class DirectoryScheduleSubjectType : LinkNorleTroEntity
    {
        public long ScheduleId { get; set; }
        public byte SubjectType { get; set; }
        [RelatedEntity(RelationType.Requirement)]
        public DirectorySchedule DirectorySchedule { get; set; }
        /// <summary>
        /// The identifier pairs the schedule and the value; ScheduleId 7 with SubjectType 4 gives
        /// "7_4".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{ScheduleId}_{SubjectType}";
        }
    }
}
