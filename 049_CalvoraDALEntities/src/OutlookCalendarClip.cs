using Calvora.Common;
using Calvora.DAL;
namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Obsolete calendar clip. It shows a template over a schedule that is set by the length type
    /// and the day count.
    /// </summary>
    [Obsolete]
    public class OutlookCalendarClip : NorleTroEntity
    {
        public long PlaylistElementId { get; set; }
        public long TemplateId { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
        public Template Template { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; }
        public byte ScheduleLengthType { get; set; }
        public int NumberOfDays { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(OutlookCalendarClipResourceFilter.Id))]
        public ICollection<OutlookCalendarClipResourceFilter> OutlookCalendarClipResourceFilters { get; set; } = new HashSet<OutlookCalendarClipResourceFilter>();
    }
}
