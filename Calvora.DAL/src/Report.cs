/*
 * A report owned by a group account, holding its definition as an XML string and a collection of
 * child ReportQuery rows that carry their own SQL.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;

namespace Calvora.DAL.Entities
{
    public class Report : NorleTroEntity, INorleTroEntityWithDates
    {
        public Report()
        {
            // Starts with an empty set so queries can be added to a new report without a null
            // check.
            ReportQueries = new HashSet<ReportQuery>();
        }

        public string ReportKey { get; set; }

        public string Name { get; set; }

        public long GroupAccountId { get; set; }
        public string ReportXml { get; set; }

        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDateAttribute]
        public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(RelationType.ParentContainer, nameof(GroupAccountId))]
        public GroupAccount GroupAccount { get; set; }

        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<ReportQuery> ReportQueries { get; set; }

        public override object GetIdentifier()
        {
            return Id;
        }
    }
}
