/*
 * Gathers schedule clip data through subclasses, which supply the fetch in _GetDataForClipAsync
 * and a refresh rate. The public GetDataForClipAsync stamps that rate on the clip, delegates the
 * fetch, and then hands the clip to the update tracker if one was given, whether or not the fetch
 * throws. GetDatasForClipAsync wraps that single result in a one-element list. A provider counts
 * as reading stored schedules only if its type implements the marker interface.
 */
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Data.Transport
{
    public abstract class BaseScheduleDataProvider<DataType> : BaseDataProvider, IScheduleClipDataProvider
        where DataType : ScheduleClipData<ScheduleEntry>
    {
        public abstract int RefreshRate { get; }
        ExternalDataUpdateTracker updateTracker;

        protected abstract Task<DataType> _GetDataForClipAsync(ScheduleClip clip, IServiceProvider serviceProvider);

        public abstract Task<IEnumerable<DirectoryEntry>> GetResources();

        public virtual bool UsesBaseSchedule => TypeUsesBaseSchedule(GetType());

        /// <summary>
        /// Static so a type can be checked without an instance; true also when the interface comes
        /// through a base type or another interface.
        /// </summary>
        public static bool TypeUsesBaseSchedule(Type type)
        {
            return typeof(IScheduleClipDataProviderWithBaseSchedule).IsAssignableFrom(type);
        }
        public BaseScheduleDataProvider(ICalvoraLogger logger, ExternalDataUpdateTracker updateTracker = null, IScheduler scheduler = null) : base( logger, scheduler)
        {
            this.logger = logger;
            this.updateTracker = updateTracker;
        }

        /// <summary>
        /// The default does nothing, so providers that ignore the schedule id need not override it.
        /// </summary>
        public virtual Task SetScheduleId(long scheduleId)
        {
            return Task.CompletedTask;
        }

        public async Task<List<ScheduleClipData<ScheduleEntry>>> GetDatasForClipAsync(ScheduleClip clip, IServiceProvider serviceProvider)
        {
            return new List<ScheduleClipData<ScheduleEntry>>() { await GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false) };
        }

        public async Task<ScheduleClipData<ScheduleEntry>> GetDataForClipAsync(ScheduleClip clip, IServiceProvider serviceProvider)
        {
            // Set before the fetch, so the clip carries this provider's rate both during the
            // subclass call and when passed to the tracker.
            clip.RefreshRate = RefreshRate;
            try
            {
                return await _GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false);
            }
            finally
            {
                // The tracker is optional, as the constructor defaults it to null.
                if (updateTracker != null)
                {
                    updateTracker.AddOrUpdate(clip);
                }
            }
        }

    }

    /// <summary>
    /// Marks a schedule provider that reads the schedules stored in the application itself.
    /// </summary>
    public interface IScheduleClipDataProviderWithBaseSchedule : IScheduleClipDataProvider
    {
    }
}
