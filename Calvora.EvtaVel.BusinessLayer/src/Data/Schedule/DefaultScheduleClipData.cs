/*
 * Builds the default clip data from a schedule clip. It copies the clip's last data update and
 * directory location, and hands the clip to DefaultSchedulingData to produce the entries.
 */
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Data.Schedule;

public class DefaultScheduleClipData : ScheduleClipData<ScheduleEntry>
{
    public DefaultScheduleClipData(ScheduleClip scheduleClip) : base(scheduleClip)
    {
        Scheduling = new DefaultSchedulingData(scheduleClip);
        LastUpdate = scheduleClip.LastDataUpdate.Value;
        DirectoryLocation = scheduleClip.DirectoryLocation;
    }

    public DirectoryLocation DirectoryLocation { get; set; }
}
