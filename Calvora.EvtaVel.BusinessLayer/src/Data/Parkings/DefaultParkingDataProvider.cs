/*
 * Supplies parking clip data from the parkings stored in the application, through
 * ParkingsServices. For each clip parking it reads the latest entry and the parking itself, and
 * pairs them. It also moves the data's LastUpdate forward to the newest time seen; the base class
 * then filters the result and sets its status. GetParkings lists the parkings that the services
 * report as accessible, and the provider declares no configuration fields.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Playlist.Clips;

#endregion

namespace Calvora.EvtaVel.BusinessLayer.Data.Parkings;

[DataProviderDefinition("DefaultParkingDataProvider", "a5dd71c1-669d-490d-8e33-37338e719f82", false, Base = true)]
public class DefaultParkingDataProvider : BaseParkingDataProvider<ParkingClipData>,
    IParkingClipDataProviderWithBaseParking
{
    /// <summary>
    /// Set by SetParkingId.
    /// </summary>
    private long parkingId;

    private readonly ParkingsServices parkingsServices;

    public DefaultParkingDataProvider(ParkingsServices parkingsServices, ICalvoraLogger logger,
        ExternalDataUpdateTracker updateTracker = null, IScheduler scheduler = null) : base(logger, updateTracker, scheduler)
    {
        this.parkingsServices = parkingsServices;
    }
    
    public static IEnumerable<ConfigurationField> GetConfigurationFields()
    {
        return new List<ConfigurationField>();
    }
    
    public override Task SetParkingId(long parkingId)
    {
        this.parkingId = parkingId;
        return Task.CompletedTask;
    }

    public override async Task<IEnumerable<Parking>> GetParkings()
    {
        return await parkingsServices.GetAllAccessibleParkingsAsync().ConfigureAwait(false);
    }

    protected override async Task<ParkingClipData> _GetDataForClipAsync(ParkingClip clip,
        System.IServiceProvider serviceProvider)
    {
        var data = new ParkingClipData(clip);
        // Starts from the clip's last update and only moves forward. For example, a clip at time
        // 100, a parking at 105 and an entry at 103 give 105.
        var lastUpdate = clip.LastUpdate;
        foreach (var parkingClipParking in clip.ParkingClipParkings)
        {
            // Asks for a single entry, the latest. When none exists, the entry is null and the
            // parking is still added together with it.
            var parkingEntries =
                await parkingsServices.GetLastParkingEntriesByParkingIdAsync(parkingClipParking.ParkingId, 1, true)
                    .ConfigureAwait(false);
            var parkingEntry = parkingEntries.FirstOrDefault();
            var parking = await parkingsServices.GetParkingByIdAsync(parkingClipParking.ParkingId, true).ConfigureAwait(false);
            data.Parkings.Add(new ParkingClipData.ParkingWithEntry(parking, parkingEntry));
            if (parking.LastUpdate > lastUpdate)
            {
                lastUpdate = parking.LastUpdate;
            }

            // The null check lets a parking without entries still contribute its own update time.
            if (parkingEntry != null && parkingEntry.CreationDate > lastUpdate)
            {
                lastUpdate = parkingEntry.CreationDate;
            }
        }

        data.LastUpdate = lastUpdate;

        return data;
    }
}
