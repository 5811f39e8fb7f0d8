/*
 * Records a class name of up to 200 characters, together with the application sessions, logs and
 * log entity names that refer to it.
 */
using Calvora.Common;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class EntityType : NorleTroEntity
    {
        /// <summary>
        /// All three collections start as empty HashSets, so they are non-null on a fresh instance.
        /// </summary>
        public EntityType()
        {
            this.ApplicationSessions = new HashSet<ApplicationSession>();
            this.Logs = new HashSet<Log>();
            this.LogsEntityNames = new HashSet<LogsEntityName>();
        }

        [StringLength(200)]
        public string ClassName { get; set; }

        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<ApplicationSession> ApplicationSessions { get; set; }
        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<Log> Logs { get; set; }
        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<LogsEntityName> LogsEntityNames { get; set; }
    }
}
