/*
 * A playlist clip that shows a schedule for a directory location, with its resource filters stored
 * as child entities. UniqueIdentifier is built from the data provider, schedule, length type, day
 * count and filters. LastDataUpdate finds the latest moment the shown data may have changed: it
 * combines the schedule and entry timestamps with the start of the current day, week or month in
 * the schedule's time zone. ScheduleClipData reads the length type, day count and Schedule from
 * this clip.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Files;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [DataProviderInterface(typeof(IScheduleClipDataProvider))]
    [ClipType(PlaylistClipType.Schedule)]
    public class ScheduleClip : Clip, IEntityWithRefreshRate, INumericalId
    {
        public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null) => clipType == PlaylistClipType.Schedule;

        /// <summary>
        /// Child rows keyed to this clip's Id. Both the obsolete ResourceFilters and
        /// UniqueIdentifier are derived from this list.
        /// </summary>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<ScheduleClipResourceFilter> ScheduleClipResourceFilters { get; set; } = new List<ScheduleClipResourceFilter>();

         public ScheduleClip() : base(PlaylistClipType.Schedule)
         {
         }

        public long ScheduleId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ScheduleId))]
        public Data.Schedule.Schedule Schedule { get; set; }


        public long LocationId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(LocationId))]
        public DirectoryLocation DirectoryLocation { get; set; }

        public Data.Schedule.ScheduleLengthType ScheduleLengthType { get; set; }

        public int NumberOfDays { get; set; }

        /// <summary>
        /// Este campo vai ser eliminado em prol dos ScheduleClipResourceFilters
        /// </summary>
        [Obsolete("Use ScheduleClipResourceFilters instead")]
        public List<long> ResourceFilters => this.ScheduleClipResourceFilters.Where(c => c.DirectoryEntryId > 0)
            .Select(c => c.DirectoryEntryId)
            .ToList();

        public override bool UseData => true;

        /// <summary>
        /// Example: a null provider, schedule 4, CURRENT_DAY, 1 day, and filters (10, "a") and (0,
        /// null) give "Schedule_0_4|CURRENT_DAY|1|Resources|10;a,0;". Filters are joined in list
        /// order, so reordering them changes the identifier.
        /// </summary>
        protected override string UniqueIdentifier => $"Schedule_{this.DataProviderId ?? 0}_{this.ScheduleId}|{this.ScheduleLengthType}|{this.NumberOfDays}|Resources|{string.Join(",", this.ScheduleClipResourceFilters.Select(i => $"{i.DirectoryEntryId};{i.ExternalId}"))}";
        public override DateTimeOffset? LastDataUpdate
        {
            get
            {
                // Starts at MinValue, so a clip with no loaded Schedule returns MinValue, never
                // null.
                var dateTime = DateTimeOffset.MinValue;

                if (this.Schedule != null)
                {
                    if (this.Schedule.LastUpdate > dateTime)
                    {
                        dateTime = this.Schedule.LastUpdate;
                    }

                    // Truncates the schedule-local current time to midnight. The period starts
                    // computed below are all measured from this value.
                    var scheduleTime = this.Schedule.GetTimeInTimezone(DateTime.UtcNow).Date;


                    // Day-based lengths make the result move forward at each local midnight, which
                    // marks the data as changed once per day.
                    if ((this.ScheduleLengthType == ScheduleLengthType.CURRENT_DAY || this.ScheduleLengthType == ScheduleLengthType.CUSTOM)
                        && scheduleTime > dateTime)
                    {
                        dateTime = scheduleTime;
                    }

                    if (this.ScheduleLengthType == ScheduleLengthType.CURRENT_MONTH)
                    {
                        // The first day of the current local month, so month-long data counts as
                        // changed when a new month begins.
                        var monthTime = new DateTime(scheduleTime.Year, scheduleTime.Month, 1);
                        if (monthTime > dateTime)
                        {
                            dateTime = monthTime;
                        }
                    }

                    if (this.ScheduleLengthType == ScheduleLengthType.CURRENT_WEEK_MONDAY)
                    {
                        // DayOfWeek numbers Sunday as 0, so Sunday is mapped to 7 to keep it in
                        // the week that started the Monday before. Example: Sunday gives 7 and
                        // Monday lands six days back; Wednesday gives 3 and Monday lands two days
                        // back.
                        var daysUntilMonday = scheduleTime.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)scheduleTime.DayOfWeek;
                        var monday = scheduleTime.AddDays(-daysUntilMonday + 1);
                        if (monday > dateTime)
                        {
                            dateTime = monday;
                        }
                    }
                    if (this.ScheduleLengthType == ScheduleLengthType.CURRENT_WEEK_SUNDAY)
                    {
                        // Subtracting the DayOfWeek number lands on the latest Sunday: a Sunday
                        // maps to itself and a Saturday goes back six days.
                        DateTime lastSunday = scheduleTime.AddDays(-(int)scheduleTime.DayOfWeek);
                        if (lastSunday > dateTime)
                        {
                            dateTime = lastSunday;
                        }
                    }

                    // Each entry's own update time can push the result later. So can the resource
                    // or subjects update time, on entries that carry them.
                    foreach (var item in this.Schedule.Entries)
                    {
                        if (item.LastUpdate > dateTime)
                        {
                            dateTime = item.LastUpdate;
                        }

                        if (item is IScheduleEntryWithResource withResource)
                        {
                            if (withResource.ResourceLastUpdate != null && withResource.ResourceLastUpdate > dateTime)
                            {
                                dateTime = (DateTimeOffset)withResource.ResourceLastUpdate;
                            }
                        }
                        if (item is IScheduleEntryWithSubjects withSubject)
                        {
                            if (withSubject.SubjectsLastUpdate != null && withSubject.SubjectsLastUpdate > dateTime)
                            {
                                dateTime = (DateTimeOffset)withSubject.SubjectsLastUpdate;
                            }
                        }
                    }
                }

                return dateTime;
            }
        }

        public int RefreshRate { get; set; }
        /// <summary>
        /// Always true here, while TransportClip and WeatherClip return false.
        /// </summary>
        public bool RefreshOnDateChange => true;

        /// <summary>
        /// The explicit implementation maps INumericalId.Id onto the clip's own Id.
        /// </summary>
        long INumericalId.Id { get => this.Id; set => this.Id = value; }
    }
}
