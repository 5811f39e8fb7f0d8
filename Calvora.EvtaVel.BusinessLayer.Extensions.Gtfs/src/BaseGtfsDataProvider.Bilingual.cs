using Calvora.Common.Threading;
using Calvora.Common.Utils;
using Calvora.EvtaVel.BusinessLayer.Data.Transport;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Transport;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TimeZoneConverter;
using TransitRealtime;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

public abstract partial class BaseGtfsDataProvider<TransportDataType, TripDataType, RouteDataType, ServiceDisruptionType, MessageDataType> : BaseTransportDataProvider<TransportDataType>
	where TransportDataType : BaseGtfsTransportData<RouteDataType, TripDataType, ServiceDisruptionType, MessageDataType>
	where TripDataType : GtfsTripData, new()
	where RouteDataType : GtfsRouteData<TripDataType>, new()
	where ServiceDisruptionType : GtfsServiceDisruption, new()
	where MessageDataType : GtfsTransportMessage, new()
{
	protected static RoundRobinLock GtfsLock = new RoundRobinLock(10);

	protected static RoundRobinLock FeedMessageLock = new RoundRobinLock(10);
	private static readonly ConcurrentDictionary<string, (FeedMessage? Message, DateTimeOffset timeCreated, ulong size)> _feedMessageCache = [];
	protected static bool IsWithinAllowedClosingWindow(DateTimeOffset time, TimeSpan? start, TimeSpan? end)
	{
		// A missing bound means there is no restriction.
		if (!start.HasValue || !end.HasValue)
			return true;

		var now = time.TimeOfDay;

		// Equal bounds take this branch and match no time of day, so fetching never happens.
		if (start <= end)
		{
			// Same-day range (e.g. 09:00–17:00)
			return now >= start && now < end;
		}
		else
		{
			// Overnight range (e.g. 18:00–02:00)
			return now >= start || now < end;
		}
	}
#if OTHER_VARIANT // another variant of this method, built on types this tree lacks; not compiled
	public override async Task<TransportComponentData?> GetDataForComponentAsync(TransportComponent component)
	{
		string? zipDownloadTimeOfDayStr = null;
		zipDownloadTimeOfDayStr = TransportParent.DataProviderConfigurationValues.FirstOrDefault(c => c.Key == ZIP_DOWNLOAD_TIME_OF_DAY)?.Value;
		// The window is checked against the local time of day.
		var now = DateTimeOffset.Now;
		// The setting is "start-end" in milliseconds since midnight. For example,
		// "64800000-7200000" means 18:00 to 02:00. A non-numeric part throws, fewer than two parts
		// skips the window check, and extra parts are ignored.
		var zipDownloadTimeOfDay = zipDownloadTimeOfDayStr?.Split('-').Select(c => Int32.Parse(c)).ToArray();

		if (zipDownloadTimeOfDay is [var startTime, var endTime, ..])
		{

			// Outside the window no feed is fetched, and a shallow copy of the component's current
			// data is returned.
			if (!IsWithinAllowedClosingWindow(now, TimeSpan.FromMilliseconds(startTime), TimeSpan.FromMilliseconds(endTime)))
				return new GtfsRouteAndStopInfoCollection()
				{
					Data = component.TransportData<TransportData>() with
					{ }
				};

		}


		var data = await base.GetDataForComponentAsync(component);



		return data;
	}
#endif

	protected void ApplyBilingualChanges(TransportDataType data)
	{
		var groupDelimiter = bilingualGroupDelimiter ?? string.Empty;
		var subgroupDelimiter = bilingualSubgroupDelimiter;

		// An empty subgroup delimiter turns off all merging, even when the bilingual flags are
		// set.
		if (string.IsNullOrEmpty(subgroupDelimiter))
			return;

		if (bilingualRoutes)
		{
			// Merge route_short_name and route_long_name for all trips and routes
			foreach (var trip in data.Trips.Concat(data.Routes.SelectMany(r => r.Trips)).Distinct())
			{
				// Only the first two translations are merged. With fewer, the label stays as it
				// is.
				if (trip.RouteLabelTranslations?.Count >= 2)
					trip.RouteLabel = DelimitedStringMerger.Merge(
						trip.RouteLabelTranslations[0].Value,
						trip.RouteLabelTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);

				if (trip.RouteShortNameTranslations?.Count >= 2)
					trip.RouteShortName = DelimitedStringMerger.Merge(
						trip.RouteShortNameTranslations[0].Value,
						trip.RouteShortNameTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);
			}

			foreach (var route in data.Routes)
			{
				if (route.RouteLabelTranslations?.Count >= 2)
					route.RouteLabel = DelimitedStringMerger.Merge(
						route.RouteLabelTranslations[0].Value,
						route.RouteLabelTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);

				if (route.RouteShortNameTranslations?.Count >= 2)
					route.RouteShortName = DelimitedStringMerger.Merge(
						route.RouteShortNameTranslations[0].Value,
						route.RouteShortNameTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);

				if (route.RouteDescriptionTranslations?.Count >= 2)
					route.RouteDescription = DelimitedStringMerger.Merge(
						route.RouteDescriptionTranslations[0].Value,
						route.RouteDescriptionTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);
			}
		}

		if (bilingualTrips)
		{
			// Merge trip_headsign and trip_short_name for all trips and routes
			foreach (var trip in data.Trips.Concat(data.Routes.SelectMany(r => r.Trips)).Distinct())
			{
				if (trip.DestinationTranslations?.Count >= 2)
					trip.Destination = DelimitedStringMerger.Merge(
						trip.DestinationTranslations[0].Value,
						trip.DestinationTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);

				if (trip.TripShortNameTranslations?.Count >= 2)
					trip.TripShortName = DelimitedStringMerger.Merge(
						trip.TripShortNameTranslations[0].Value,
						trip.TripShortNameTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);

				if (trip.HeadsignTranslations?.Count >= 2)
					trip.Headsign = DelimitedStringMerger.Merge(
						trip.HeadsignTranslations[0].Value,
						trip.HeadsignTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);
			}

			foreach (var route in data.Routes)
			{
				if (route.HeadsignTranslations?.Count >= 2)
					route.Headsign = DelimitedStringMerger.Merge(
						route.HeadsignTranslations[0].Value,
						route.HeadsignTranslations[1].Value,
						groupDelimiter,
						subgroupDelimiter);
			}
		}
	}

	private static string? GetValueAndOverride(
	string fieldName,
	string languageCode,
	string? fallBackValue,
	string? defaultValue,
	ref (string? overrideValue, Dictionary<(string, string), string?>? overrides, IReadOnlyDictionary<string, List<TranslationValue>>? overridesTranslationsByField) _
	)
	{
		// An override wins only when its key exists and its value is non-null. A null entry, left
		// by a regex group that did not match, falls back to fallBackValue and then to
		// defaultValue. TryGetValue also writes the looked-up value into the shared tuple.
		return _.overrides?.TryGetValue((fieldName, languageCode), out _.overrideValue) == true && _.overrideValue != null
			? _.overrideValue
			: fallBackValue ?? defaultValue;
	}

	private static List<TranslationValue> GetTranslationsAndOverride(string fieldName, IEnumerable<TranslationValue> defaultTranslations, ref (string? overrideValue, Dictionary<(string, string), string?>? overrides, IReadOnlyDictionary<string, List<TranslationValue>>? overridesTranslationsByField) _)
	{
		// When present, the stored list itself is returned, so changes to it affect the stored
		// list. Otherwise the defaults are copied.
		return _.overridesTranslationsByField != null && _.overridesTranslationsByField.TryGetValue(fieldName, out var translations)
				? translations
				: defaultTranslations.ToList() ?? [];
	}

	private static void ApplyRegexToTranslations(Regex? regex, List<TranslationValue> input, ref (string? overrideValue, Dictionary<(string, string), string?>? overrides, IReadOnlyDictionary<string, List<TranslationValue>>? overridesTranslationsByField) _)
	{
		if (regex != null && input.Any())
		{
			foreach (var translation in input)
			{
				var match = regex.Match(translation.Value);
				foreach (var group in match.Groups.Cast<Group>())
				{
					// Every group is recorded per language, including group "0" for the whole
					// match. A later translation with the same language code overwrites an earlier
					// one. The overrides dictionary must be non-null whenever a regex and input
					// are given.
					if (group.Success)
						_.overrides![(group.Name, translation.LanguageCode)] = group.Value;
					else
						_.overrides![(group.Name, translation.LanguageCode)] = null;

				}
			}
		}
	}
}
