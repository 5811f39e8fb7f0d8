/*
 * Clip data typed for directory schedule entries; its constructor only passes the clip to the base
 * and leaves DirectoryLocation to be set by the caller.
 */
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Data.Schedule;

public class DirectoryScheduleClipData : ScheduleClipData<DirectoryScheduleEntry>
{
    public DirectoryScheduleClipData(ScheduleClip scheduleClip) : base(scheduleClip)
    {
    }

    public DirectoryLocation DirectoryLocation { get; set; }
}
