/*
 * Defines a calendar clip type, marked as no longer supported, configured by a data provider, a
 * schedule length, a day count and a list of external resource filters kept as component rows. Its
 * refresh rate comes from a settable property, while refreshing on a date change is fixed to true.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data.Schedule;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [ClipType(PlaylistClipType.OutlookCalendar)]
    [Obsolete("No longer supported")]
    public class OutlookCalendarClip : Clip, IEntityWithRefreshRate, INumericalId
    {
        public static bool ValidateType(PlaylistClipType clipType, string clipSubType = null)
        {
            return clipType == PlaylistClipType.OutlookCalendar;
        }

        public OutlookCalendarClip() : base(PlaylistClipType.OutlookCalendar) { }

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<OutlookCalendarClipResourceFilter> OutlookCalendarClipResourceFilters { get; set; } = new List<OutlookCalendarClipResourceFilter>();

        public override bool UseData => true;
        /// <summary>
        /// Example: provider 4, schedule length enum value 1, 7 days, filters "a" and "b" gives
        /// "OutlookCalendar_4_1_7_Resources_a,b". A null provider id leaves its segment empty.
        /// </summary>
        protected override string UniqueIdentifier => $"OutlookCalendar_{DataProviderId}_{(int)ScheduleLengthType}_{NumberOfDays}_Resources_{String.Join(",",OutlookCalendarClipResourceFilters.Select(i=>i.ExternalId))}";

        public int RefreshRate { get; set; }
        public bool RefreshOnDateChange => true;

        public ScheduleLengthType ScheduleLengthType { get; set; }
        public int NumberOfDays { get; set; }

        /// <summary>
        /// Explicit interface mapping, so INumericalId reads and writes the same base Id.
        /// </summary>
        long INumericalId.Id { get => base.Id; set => base.Id = value; }
    }

    /// <summary>
    /// One row per external resource id that the calendar clip is limited to.
    /// </summary>
    [Obsolete("No longer supported")]
    public class OutlookCalendarClipResourceFilter : BaseEntity
    {
       
        public long OutlookCalendarClipId { get; set; }

        [StringLength(255)]
        public string ExternalId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "OutlookCalendarClipId")]
        public OutlookCalendarClip OutlookCalendarClip { get; set; }

    }
}
