/*
 * Produces a schedule clip's entries from the schedule attached to the clip, limited by the clip's
 * resource filters and then by its schedule length, timezone and day count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Data.Schedule;

public class DefaultSchedulingData : SchedulingData<ScheduleEntry>
{
    private readonly Calvora.EvtaVel.Data.Schedule.Schedule schedule;

    private readonly ScheduleClip scheduleClip;

    public DefaultSchedulingData(ScheduleClip scheduleClip)
    {
        schedule = scheduleClip.Schedule;
        this.scheduleClip = scheduleClip;
    }

    /// <summary>
    /// Recomputed on each read. An entry is kept when the schedule uses no resources, when the clip
    /// has no resource filters, or when the entry carries a resource whose ResourceId equals some
    /// filter's DirectoryEntryId.
    /// </summary>
    [DataMember]
    public override IEnumerable<ScheduleEntry> Entries => Calvora.EvtaVel.Data.Schedule.Schedule.FilterEntries(
        schedule.Entries
            .Where(e => (!schedule.UsesResources ||
                        scheduleClip.ScheduleClipResourceFilters.Count == 0 ||
                        (e is IScheduleEntryWithResource &&
                        scheduleClip.ScheduleClipResourceFilters.Any(f =>
                            f.DirectoryEntryId == (e as IScheduleEntryWithResource)?.ResourceId)))).ToList(), scheduleClip.ScheduleLengthType, schedule.Timezone, scheduleClip.NumberOfDays);
}
