/*
 * Produces the data a parking clip displays. GetDataForClipAsync first resolves each clip parking
 * and settles the clip's refresh rate. It then asks the subclass's _GetDataForClipAsync for raw
 * parking data, drops parkings that fail the clip's filters, and sets a status from what remains.
 * The clip's minimum places, minimum ratio and status filters are checked in ValidateParking and
 * again in GetStatus. When an update tracker is given, it is told about the clip whether or not
 * fetching succeeded.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.Extensions.DependencyInjection;

#endregion

namespace Calvora.EvtaVel.BusinessLayer.Data.Parkings;

public abstract class
    BaseParkingDataProvider<DataType> : BaseDataProvider, IParkingClipDataProvider,
    IClipDataProvider<ParkingClip, ParkingClipData>
    where DataType : ParkingClipData
{
    /// <summary>
    /// Optional; when null, no clip updates are recorded.
    /// </summary>
    private readonly ExternalDataUpdateTracker updateTracker;

    public BaseParkingDataProvider(ICalvoraLogger logger, ExternalDataUpdateTracker updateTracker = null,
        IScheduler scheduler = null) : base(logger, scheduler)
    {
        this.logger = logger;
        this.updateTracker = updateTracker;
    }


    public virtual int RefreshRate { get; private set; }


    public abstract Task<IEnumerable<Parking>> GetParkings();


    /// <summary>
    /// Default does nothing; subclasses that need a parking id override it.
    /// </summary>
    public virtual Task SetParkingId(long parkingId)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// True when the runtime type, including any subclass, implements the marker interface declared
    /// below.
    /// </summary>
    public virtual bool UsesBaseParking => TypeUsesBaseParking(GetType());

    public static bool TypeUsesBaseParking(Type type)
    {
        return typeof(IParkingClipDataProviderWithBaseParking).IsAssignableFrom(type);
    }


    /// <summary>
    /// Wraps the single result of GetDataForClipAsync in a one-element list.
    /// </summary>
    public async Task<List<ParkingClipData>> GetDatasForClipAsync(ParkingClip clip,
        IServiceProvider serviceProvider)
    {
        return new List<ParkingClipData>
        {
            await GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false)
        };
    }


    public async Task<ParkingClipData> GetDataForClipAsync(ParkingClip clip,
        IServiceProvider serviceProvider)
    {
        // Starts from the clip's own expected rate, or 0 when it has none, and the loop only ever
        // raises it. Trace: a clip at 30 with parkings at 60 and 120 ends at 120. A clip with no
        // rate takes the largest parking rate.
        clip.RefreshRate = clip.ExpectedRefreshRate.GetValueOrDefault();
        // The try exists so the finally records the clip with the tracker even when loading or the
        // subclass call throws.
        try
        {
            ParkingsServices parkingsServices = null;
            foreach (var parking in clip.ParkingClipParkings)
            {
                if (parking.Parking == null)
                {
                    // Only positive ids are looked up. The services object is resolved from the
                    // service provider once, on the first parking that needs it, and the loaded
                    // parking is stored back on the clip parking.
                    if (parking.ParkingId > 0)
                    {
                        parkingsServices ??=
                            serviceProvider.GetService(typeof(ParkingsServices)) as ParkingsServices;

                        parking.Parking = await parkingsServices.GetParkingByIdAsync(parking.ParkingId, false)
                            .ConfigureAwait(false);
                    }
                }

                // Parkings that stay unresolved or have no expected rate leave the clip's rate
                // unchanged.
                if (parking.Parking == null || !parking.Parking.ExpectedRefreshRate.HasValue)
                {
                    continue;
                }

                if (clip.RefreshRate != 0 && clip.RefreshRate >= parking.Parking.ExpectedRefreshRate)
                {
                    continue;
                }

                clip.RefreshRate = parking.Parking.ExpectedRefreshRate.Value;
            }

            var data = await _GetDataForClipAsync(clip, serviceProvider).ConfigureAwait(false);
            // Filtering runs before GetStatus, so the status only sees parkings that passed
            // ValidateParking.
            data.Parkings = data.Parkings.Where(p => ValidateParking(clip, p)).ToList();
            data.DatasourceStatus = GetStatus(clip, data);
            return data;
        }
        finally
        {
            // ReSharper disable once ConstantConditionalAccessQualifier
            updateTracker?.AddOrUpdate(clip);
        }
    }

    protected abstract Task<DataType> _GetDataForClipAsync(ParkingClip clip, IServiceProvider serviceProvider);


    /// <summary>
    /// Keeps a parking only when it meets every filter set on the clip. An unset minimum or an
    /// empty status-filter list imposes nothing.
    /// </summary>
    private bool ValidateParking(ParkingClip clip, ParkingClipData.ParkingWithEntry data)
    {
        if (clip.MinimumAvailablePlaces.HasValue)
        {
            if (data.AvailablePlaces < clip.MinimumAvailablePlaces.Value)
            {
                return false;
            }
        }

        // This is a ratio, not a percent: 25 free of 100 gives 0.25, which is compared with the
        // clip value as is. With TotalPlaces 0, the double division yields infinity or NaN instead
        // of throwing.
        var availableProcent = (double)data.AvailablePlaces / data.TotalPlaces;
        if (clip.MinimumAvailablePlacesPercent.HasValue)
        {
            if (availableProcent < clip.MinimumAvailablePlacesPercent.Value)
            {
                return false;
            }
        }

        if (clip.ParkingStatusFilters.Any() &&
            !clip.ParkingStatusFilters.Any(s => s.Status == data.Status))
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Available as soon as one current parking passes all filters, DownloadError if any was stale,
    /// and NoValue otherwise, including for an empty list.
    /// </summary>
    protected virtual DataSourceStatus GetStatus(ParkingClip clip, ParkingClipData data)
    {
        var status = DataSourceStatus.NoValue;
        foreach (var parkingData in data.Parkings)
        {
            // Looks up the clip's own parking with the same key, which supplies the blocked flag
            // and the fallback rate. The clip's expected rate, when set, wins over the parking's.
            var parking = clip.ParkingClipParkings.Select(p => p.Parking)
                .FirstOrDefault(p => p.ParkingKey == parkingData.ParkingKey);
            var expectedRefreshRate = clip.ExpectedRefreshRate ?? parking.ExpectedRefreshRate;

            if (!parking.Blocked && expectedRefreshRate.HasValue)
            {
                // Age is in seconds, so refresh rates are seconds. Example: an update 90 s old
                // against a rate of 60 gives DownloadError.
                var diff = DateTimeOffset.Now.Subtract(parkingData.LastUpdate).TotalSeconds;
                if (diff > expectedRefreshRate)
                {
                    status = DataSourceStatus.DownloadError;
                    // A stale parking only sets DownloadError and the loop goes on, so a later
                    // current parking that passes the filters still returns Available. Blocked
                    // parkings skip the age check entirely.
                    continue;
                }
            }

            if (clip.MinimumAvailablePlaces.HasValue)
            {
                if (parkingData.AvailablePlaces < clip.MinimumAvailablePlaces.Value)
                {
                    continue;
                }
            }

            var availableProcent = (double)parkingData.AvailablePlaces / parkingData.TotalPlaces;
            if (clip.MinimumAvailablePlacesPercent.HasValue)
            {
                if (availableProcent < clip.MinimumAvailablePlacesPercent.Value)
                {
                    continue;
                }
            }

            if (!clip.ParkingStatusFilters.Any() ||
                clip.ParkingStatusFilters.Any(s => s.Status == parkingData.Status))
            {
                return DataSourceStatus.Available;
            }
        }

        return status;
    }
}

/// <summary>
/// Marks a parking provider that reads the parkings stored in the application itself.
/// </summary>
public interface IParkingClipDataProviderWithBaseParking : IParkingClipDataProvider
{
}
