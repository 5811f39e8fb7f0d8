/*
 * Holds one external resource id, up to 255 characters, for an OutlookCalendarClip; saving that
 * clip replaces its whole set of these rows.
 */
using Calvora.Common;
using Calvora.DAL;
using System.ComponentModel.DataAnnotations;
namespace Calvora.DAL.Entities
{
    [Obsolete]
    public class OutlookCalendarClipResourceFilter : NorleTroEntity
    {
        public long OutlookCalendarClipId { get; set; }

        [StringLength(255)]
        public string ExternalId { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(OutlookCalendarClipId))]
        public OutlookCalendarClip OutlookCalendarClip { get; set; }
    }
}
