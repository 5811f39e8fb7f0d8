/*
 * Default schedule provider: it serves clip data built straight from the clip's own schedule and
 * lists directory resources for directory schedules. A caller sets the schedule id with
 * SetScheduleId before calling GetResources, because that method reads the stored id. Clip data
 * needs no fetch: _GetDataForClipAsync wraps the clip in a DefaultScheduleClipData at once. It
 * takes no configuration fields and reports a refresh rate of 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Directory;
using Calvora.EvtaVel.BusinessLayer.Schedule;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.BusinessLayer.Data.Schedule;

[DataProviderDefinition("DefaultScheduleDataProvider",
    "0b6b8217-5011-4ecc-b14f-d4aeb807c4a0", false, Base = true)]
public class DefaultScheduleDataProvider : BaseScheduleDataProvider<ScheduleClipData<ScheduleEntry>>, IScheduleClipDataProviderWithBaseSchedule
{
    /// <summary>
    /// Written only by SetScheduleId; until then it holds 0, and GetResources asks for schedule 0.
    /// </summary>
    private long scheduleId;

    readonly DirectoryServices directoryServices;
    readonly ScheduleServices scheduleServices;

    public override int RefreshRate => 0;

    public DefaultScheduleDataProvider(ScheduleServices scheduleServices, DirectoryServices directoryServices, ICalvoraLogger logger,
        ExternalDataUpdateTracker updateTracker = null, IScheduler scheduler = null) : base(logger, updateTracker, scheduler)
    {
        this.scheduleServices = scheduleServices;
        this.directoryServices = directoryServices;
    }

    public static IEnumerable<ConfigurationField> GetConfigurationFields()
    {
        return new List<ConfigurationField>();
    }
    public override Task SetScheduleId(long scheduleId)
    {
        this.scheduleId = scheduleId;
        return Task.CompletedTask;
    }


    /// <summary>
    /// Returns an empty list unless the loaded schedule is a DirectorySchedule. In that case it
    /// keeps the entries of that schedule's directory whose Type appears in the schedule's
    /// ResourceTypes.
    /// </summary>
    public override async Task<IEnumerable<DirectoryEntry>> GetResources()
    {
        var resources = new List<DirectoryEntry>();
        var schedule = await scheduleServices.GetScheduleAsync(scheduleId).ConfigureAwait(false);

        // Exact type comparison, so a subclass of DirectorySchedule does not match and yields no
        // resources.
        if (schedule.GetType() == typeof(DirectorySchedule))
        {
            var resourceTypeList = ((DirectorySchedule)schedule).ResourceTypes.ToList();

            var directoryResources = await directoryServices.GetDirectoryEntriesAsync(((DirectorySchedule)schedule).DirectoryId).ConfigureAwait(false);

            resources.AddRange(directoryResources.Where(d => resourceTypeList.Contains(d.Type)));
        }

        return resources;
    }

    /// <summary>
    /// Synchronous: the data comes from the clip already in memory, so the result is wrapped in a
    /// completed task.
    /// </summary>
    protected override Task<ScheduleClipData<ScheduleEntry>> _GetDataForClipAsync(ScheduleClip clip, System.IServiceProvider serviceProvider)
    {
        return Task.FromResult((ScheduleClipData<ScheduleEntry>)new DefaultScheduleClipData(clip));
    }
}
