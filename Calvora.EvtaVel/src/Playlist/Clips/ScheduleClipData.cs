/*
 * Base for schedule clip data payloads, parameterised by the schedule entry type. It wraps the
 * ScheduleClip it was built from and exposes that clip's length type and an effective day count,
 * next to the Scheduling data that is set from outside the constructor. Identifiers come from the
 * clip and from the entries' update times. GetEntitiesInUse lists the schedule and its entries
 * and, for directory schedules, the directory and its entries as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    public abstract class ScheduleClipData<ScheduleEntryType> : BaseDatasourceData where ScheduleEntryType : ScheduleEntry
    {
        protected ScheduleClip ScheduleClip;
        public ScheduleClipData(Clip clip)
        {
            // The "as" cast leaves this null for a non-schedule clip. In that case
            // UniqueIdentifier and ScheduleLengthType throw, while GetEntitiesInUse returns an
            // empty dictionary.
            this.ScheduleClip = clip as ScheduleClip;
        }

        public override string UniqueIdentifier => this.ScheduleClip.DataUniqueIdentifiers.Values.First();

        /// <summary>
        /// Entries are ordered by id so the string does not depend on list order. Any entry's
        /// update time changing alters the identifier.
        /// </summary>
        public override string DataIdentifier => string.Join(",", this.Scheduling.Entries.OrderBy(e => e.Id).Select(e => e.LastUpdate));

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public ScheduleLengthType ScheduleLengthType => this.ScheduleClip.ScheduleLengthType;

        [DataMember]
        public int NumberOfDays
        {
            get
            {
                switch (this.ScheduleLengthType)
                {
                    case ScheduleLengthType.CURRENT_MONTH:
                        // Uses the server's local clock, not the schedule's time zone, to pick the
                        // month, giving 28 to 31 days.
                        return DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
                    case ScheduleLengthType.CURRENT_DAY:
                        return 1;
                    default:
                        // Every other length type, including CUSTOM and both week types, uses the
                        // count configured on the clip.
                        return this.ScheduleClip.NumberOfDays;
                }
            }
        }

        [DataMember]
        public virtual SchedulingData<ScheduleEntryType> Scheduling { get; set; }

        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            var list = new Dictionary<string, ICollection<object>>();
            if (this.ScheduleClip?.Schedule != null)
            {
                AddEntityUsage(list, this.ScheduleClip.Schedule);
                this.ScheduleClip.Schedule.Entries.ForEach(e => AddEntityUsage(list, e));

                if (this.ScheduleClip.Schedule is DirectorySchedule ds)
                {
                    AddEntityUsage(list, ds.Directory);
                    ds.Directory.Entries.ForEach(e => AddEntityUsage(list, e,true));
                }
            }
            return list;
        }
    }
}
