/*
 * One named SQL query belonging to a Report through ReportId; QueryName is capped at 100
 * characters by StringLength validation, and creation and modification timestamps are marked by
 * attributes as on the parent report.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class ReportQuery : NorleTroEntity, INorleTroEntityWithDates
    {
        public long ReportId { get; set; }

        public string Sql { get; set; }

        [StringLength(100)]
        public string QueryName { get; set; }

        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDateAttribute]
        public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(ReportId))]
        public Report Report { get; set; }
    }
}
