/*
 * Schedule provider that reads .ics files from configured URLs. For each URL it gets a stream
 * through the caching store, using the configured refresh rate. It parses each new or cached
 * stream into a calendar and records the latest modification date among them. Those calendars
 * become one IcsScheduleClipData. It exposes no resources.
 */
using Ical.Net;
using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Scheduler;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Playlist.Clips;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Caching;
using Calvora.Common;

namespace Calvora.EvtaVel.BusinessLayer.Data.Schedule;

[DataProviderDefinition("IcsScheduleDataProvider", "edca75ef-c2f7-4c23-aac1-d00c2af3bc33", false)]
public class IcsScheduleDataProvider : BaseScheduleDataProvider<IcsScheduleClipData>
{
    /// <summary>
    /// Configuration keys; the same strings are used by GetConfigurationFields and when reading
    /// values back.
    /// </summary>
    private const string ICS_FILE_URLS = "IcsFileUrls";
    private const string ICS_REFRESH_RATE = "IcsRefreshRate";

    /// <summary>
    /// One URL per line; blank lines are skipped. With no configured value the list is empty and no
    /// files are fetched.
    /// </summary>
    protected List<string> icsFileUrls => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ICS_FILE_URLS)?.Value.Split("\n", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList() ?? [];
    /// <summary>
    /// Refresh interval in seconds, defaulting to 3600 when the key is absent. A non-numeric value
    /// makes Convert.ToInt32 throw.
    /// </summary>
    protected int icsFileRefreshRate => Convert.ToInt32(Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == ICS_REFRESH_RATE)?.Value ?? "3600");
    public override int RefreshRate => icsFileRefreshRate;


    private readonly HttpClient httpClient;
    private readonly ICachingStore cachingStore;

    public static IEnumerable<ConfigurationField> GetConfigurationFields()
    {
        return new List<ConfigurationField>()
        {
            new ConfigurationField
            {
                FieldType = Calvora.EvtaVel.Template.DynamicFieldType.Text,
                KeyName = ICS_FILE_URLS
            },
            new ConfigurationField
            {
                FieldType = Calvora.EvtaVel.Template.DynamicFieldType.Number,
                KeyName = ICS_REFRESH_RATE,
                AllowNegativeValue = false,
                DefaultValue = "3600",
            }
        };
    }

    public IcsScheduleDataProvider(ICachingStore cachingStore, HttpClient httpClient, ICalvoraLogger logger, ExternalDataUpdateTracker updateTracker = null, IScheduler scheduler = null) : base(logger, updateTracker, scheduler)
    {
        this.httpClient = httpClient;
        this.cachingStore = cachingStore;
    }

    /// <summary>
    /// ICS sources expose no directory resources, so this is always an empty list.
    /// </summary>
    public override Task<IEnumerable<DirectoryEntry>> GetResources()
    {
        return Task.FromResult((IEnumerable<DirectoryEntry>)new List<DirectoryEntry>());
    }
    /// <summary>
    /// Returns null when no URL yields a new or cached stream, including when no URLs are
    /// configured.
    /// </summary>
    protected override async Task<IcsScheduleClipData> _GetDataForClipAsync(ScheduleClip clip, IServiceProvider serviceProvider)
    {
        IcsScheduleClipData data = null;
        // One minute shorter than the refresh interval. The default 3600 seconds gives 59 minutes,
        // and this span is passed to GetFileStreamAsync for each URL.
        var refreshRate = TimeSpan.FromSeconds(icsFileRefreshRate).Subtract(TimeSpan.FromMinutes(1));

        var calendars = new List<Calendar>();

        DateTimeOffset? lastUpdate = null;

        foreach (var url in icsFileUrls)
        {
            var stream = await CachingStoreUtils.GetFileStreamAsync(url, cachingStore, httpClient, logger, refreshRate).ConfigureAwait(false);

            // Only streams reported as NEW or CACHED are parsed; any other status is skipped.
            if (stream.Status == StreamStatus.CACHED || stream.Status == StreamStatus.NEW)
            {
                // Disposes the stream once the calendar has been loaded from it.
                using (stream.Stream)
                {
                    var calendar = Calendar.Load(stream.Stream);
                    calendars.Add(calendar);
                    // Keeps the newest modification date across all parsed files.
                    if (!lastUpdate.HasValue || lastUpdate < stream.ModificationDate)
                    {
                        lastUpdate = stream.ModificationDate;
                    }
                }
            }
        }

        if (calendars.Any())
        {
            // Falls back to the current time when no modification date was recorded.
            data = new IcsScheduleClipData(clip, calendars, lastUpdate ?? DateTimeOffset.Now);
        }

        return data;
    }
}
