/*
 * Loads a zipped GTFS timetable into in-memory dictionaries and serves lookups and per-request
 * sessions over it. ParseGtfsData checks the required files, then reads them in a fixed order:
 * agency, calendars, routes, trips, stops, stop times, translations and frequencies. Each table is
 * filtered against the ones read before it, so only trips whose service is active in the requested
 * range, and their stop times and frequencies, are kept. PrepareTrips and PrepareStops then link
 * and enrich the parsed rows. StartSession gives each caller its own copy of the active calendars,
 * so real-time trip updates and vehicle positions can be attached without touching the shared
 * data.
 */
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using CsvHelper;
using CsvHelper.Configuration;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.BusinessLayer.Transport;
using Calvora.EvtaVel.Data.Transport;
using Microsoft.Extensions.Logging;
using TimeZoneConverter;
using TransitRealtime;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs;

using Route = Calvora.EvtaVel.Data.Transport.Route;
using Stop = Calvora.EvtaVel.Data.Transport.Stop;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.EvtaVel.Transit;
using System.IO;

public class GtfsManager
{
    public const string FILENAME_AGENCY = "agency.txt";
    public const string FILENAME_CALENDAR = "calendar.txt";
    public const string FILENAME_CALENDAR_DATES = "calendar_dates.txt";
    public const string FILENAME_ROUTES = "routes.txt";
    public const string FILENAME_TRIPS = "trips.txt";
    public const string FILENAME_STOPS = "stops.txt";
    public const string FILENAME_STOP_TIMES = "stop_times.txt";
    public const string FILENAME_FREQUENCIES = "frequencies.txt";
    public const string FILENAME_TRANSLATIONS = "translations.txt";

    private const string TEMP_ZIP_FILE_NAME = "gtfsProvidedData";
    private const string CSV_DELIMITER = ",";
    /// <summary>
    /// Keyed by agency_id; ToDictionary throws on a duplicate id, and the outer catch in
    /// ParseGtfsData then logs it and leaves every later table unparsed.
    /// </summary>
    private Dictionary<string, GtfsAgencyEntry> agencyEntries = new Dictionary<string, GtfsAgencyEntry>();
    /// <summary>
    /// Holds only the calendars that PrepareCalendars found active between the day before `from`
    /// and `to`. Trip filtering and trip mapping both read this field, not the full set parsed from
    /// the file.
    /// </summary>
    private Dictionary<string, GtfsCalendarEntry> calendarEntries = new Dictionary<string, GtfsCalendarEntry>();
    private List<GtfsFrequenciesEntry> frequenciesEntries = new List<GtfsFrequenciesEntry>();
    private Dictionary<string, GtfsRoutesEntry> routesEntries = new Dictionary<string, GtfsRoutesEntry>();
    /// <summary>
    /// Holds only the rows whose trip_id survived ValidateStopTimeRow, so every TripId here is a
    /// key of tripsEntries when PrepareTrips indexes into it.
    /// </summary>
    private List<GtfsStopTimesEntry> stopTimesEntries = new List<GtfsStopTimesEntry>();
    private Dictionary<string, GtfsStopsEntry> stopsEntries = new Dictionary<string, GtfsStopsEntry>();
    private List<GtfsTranslationsEntry> translationsEntries = new List<GtfsTranslationsEntry>();
    /// <summary>
    /// Groups stops by the value of the first entry of their StopCode list. Stops with no code or
    /// an empty first code are left out, and several stops may share one code.
    /// </summary>
    private Dictionary<string, List<GtfsStopsEntry>> stopsByCode = new Dictionary<string, List<GtfsStopsEntry>>();
    private Dictionary<string, GtfsTripsEntry> tripsEntries = new Dictionary<string, GtfsTripsEntry>();

    /// <summary>
    /// Starts empty and is only extended by SetValidity. It is passed to every calendar date check,
    /// so ranges added after parsing affect later queries but not which calendars were kept at load
    /// time.
    /// </summary>
    public List<(DateTime start, DateTime end)> ValidityRanges { get; private set; } = [];
    /// <summary>
    /// Builds a new Stop for each enumeration. The name is the first StopName entry, which is the
    /// file's own column value unless a translation was added first.
    /// </summary>
    public IEnumerable<IStop> Stops => stopsEntries.Values.Select(t => new Stop
    {
        Key = t.StopId,
        StopName = t.StopName.Count > 0 ? t.StopName.FirstOrDefault().Value : string.Empty
    });

    /// <summary>
    /// Both the name and the number take the first entry of their translation lists, or an empty
    /// string when the list is empty.
    /// </summary>
    public IEnumerable<IRoute> Routes => routesEntries.Values.Select(t => new Route
    {
        Key = t.RouteId,
        RouteName = t.RouteLongName.Count > 0 ? t.RouteLongName.FirstOrDefault().Value : string.Empty,
        RouteNumber = t.RouteShortName.Count > 0 ? t.RouteShortName.FirstOrDefault().Value : string.Empty
    });

    public DateTime FromDate { get; private set; }

    /// <summary>
    /// Set from the first agency's agency_timezone and applied to every trip in PrepareTrips.
    /// </summary>
    public TimeZoneInfo Timezone { get; private set; }

    /// <summary>
    /// The feed's agency when it names exactly one.
    /// </summary>
    public string AgencyId => Agencies.Count() == 1 ? Agencies.First().AgencyId : null;

    /// <summary>
    /// Set from the first agency row before the other tables are read, so every class map built
    /// afterwards passes this code to its TranslationListConverter.
    /// </summary>
    public string Language { get; private set; }

    public IEnumerable<GtfsAgencyEntry> Agencies
    {
        get { return agencyEntries.Values; }
    }

    private ICalvoraLogger logger;

    public GtfsManager(ICalvoraLogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Errors are logged and not rethrown, so callers get no failure signal. A failed load leaves
    /// whatever tables were filled before the error.
    /// </summary>
    public async Task ParseGtfsDataAsync(Stream zipStream, DateTime from, DateTime to)
    {
        // On crée un nouveau dossier temporaire pour décompresser le contenu du zip
        var tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // A random folder name keeps concurrent loads from writing to the same temporary file.
        Directory.CreateDirectory(tempDirectory);

        try
        {
            // On génère un id pour le fichier temporaire contenant les données
            var tempFilePath = Path.Combine(tempDirectory, TEMP_ZIP_FILE_NAME);
            using (var tempFileStream = File.Open(tempFilePath, FileMode.Create, FileAccess.Write))
            {
                // ZipFile.OpenRead needs a file path, so the incoming stream is written to disk
                // first and the archive is read from there.
                await zipStream.CopyToAsync(tempFileStream).ConfigureAwait(false);
            }

            using (ZipArchive archive = ZipFile.OpenRead(tempFilePath))
            {
                // ParseGtfsData runs inside the using block because its ZipArchive entries can
                // only be opened while the archive is open.
                ParseGtfsData(archive, from, to);
            }
        }
        catch (Exception e)
        {
            logger.Log(LogLevel.Error, e, "Failed to load scheduled data");
        }
        finally
        {
            // Tente de supprimer le dossier temporaire et tous ses fichiers
            try
            {
                // Recursive delete removes the copied zip together with the folder. A failure here
                // is swallowed so that it cannot replace the result of the load.
                Directory.Delete(tempDirectory, true);
            }
            catch (Exception)
            {
                // Ignorer les erreurs de nettoyage
            }
        }
    }

    /// <summary>
    /// Matches on the entry's Name, the last segment of its path, so a file inside a folder of the
    /// archive also passes this check.
    /// </summary>
    private void ValidateFileExists(ZipArchive zipFile, string filename)
    {
        if (!zipFile.Entries.Any(e => e.Name == filename))
        {
            throw new InvalidOperationException("Missing required file " + filename);
        }
    }

    /// <summary>
    /// The order of the reads below is required. Language must be set before the maps are built,
    /// and calendars before trips, because ValidateTripRow and TripEntryMap read the filtered
    /// field. Routes must precede trips, and trips and stops must precede stop times, frequencies
    /// and translations, since each of those is resolved or filtered against the earlier
    /// dictionaries.
    /// </summary>
    public void ParseGtfsData(ZipArchive zipFile, DateTime from, DateTime to)
    {
        FromDate = from;

        try
        {
            // Validation : fichiers obligatoires
            ValidateFileExists(zipFile, FILENAME_AGENCY);
            ValidateFileExists(zipFile, FILENAME_STOPS);
            ValidateFileExists(zipFile, FILENAME_ROUTES);
            ValidateFileExists(zipFile, FILENAME_TRIPS);
            ValidateFileExists(zipFile, FILENAME_STOP_TIMES);
            // calendar.txt OU calendar_dates.txt requis
            if (!zipFile.Entries.Any(e => e.Name == FILENAME_CALENDAR))
            {
                if (!zipFile.Entries.Any(e => e.Name == FILENAME_CALENDAR_DATES))
                {
                    throw new InvalidOperationException("Missing both calendar.txt and calendar_dates.txt");
                }
            }

            // Read once as GtfsAgencyInfo only to learn the language. At that point Language still
            // holds its previous value, which may be null.
            var agencyInfo = ParseCsv<GtfsAgencyInfo>(zipFile.GetEntry(FILENAME_AGENCY)!.Open());
            // Falls back to "en" when the first agency has no language or agency.txt has no rows.
            Language = agencyInfo.FirstOrDefault()?.AgencyLang ?? "en";

            // The file is opened again because the first stream was consumed and disposed by the
            // previous ParseCsv call.
            agencyEntries = ParseCsv<GtfsAgencyEntry>(zipFile.GetEntry(FILENAME_AGENCY)!.Open())
                .ToDictionary(a => a.AgencyId, a => a);

            Timezone = TZConvert.GetTimeZoneInfo(agencyEntries.Values.FirstOrDefault()?.AgencyTimezone);

            var calendarEntry = zipFile.GetEntry(FILENAME_CALENDAR);
            // This local shadows the field of the same name. It holds every parsed calendar, and
            // PrepareCalendars copies only the active ones into the field.
            var calendarEntries = new Dictionary<string, GtfsCalendarEntry>();
            if (calendarEntry != null)
            {
                calendarEntries = ParseCsv<GtfsCalendarEntry>(calendarEntry!.Open())
                    .ToDictionary(c => c.ServiceId, c => c);
            }

            var calendarDatesEntry = zipFile.GetEntry(FILENAME_CALENDAR_DATES);
            var calendarDatesEntries = new List<GtfsCalendarDatesEntry>();
            if (calendarDatesEntry != null)
            {
                calendarDatesEntries = ParseCsv<GtfsCalendarDatesEntry>(calendarDatesEntry!.Open());
            }

            // Must run before trips are parsed, since ValidateTripRow and TripEntryMap look
            // services up in the filtered field this call fills.
            PrepareCalendars(calendarEntries, calendarDatesEntries, from, to);

            routesEntries = ParseCsv<GtfsRoutesEntry>(zipFile.GetEntry(FILENAME_ROUTES)!.Open())
                .ToDictionary(r => r.RouteId, r => r);

            // ValidateTripRow drops trips whose service or route is unknown at this point, so
            // every kept trip resolves its Route and Calendar in TripEntryMap.
            tripsEntries = ParseCsv<GtfsTripsEntry>(zipFile.GetEntry(FILENAME_TRIPS)!.Open(), ValidateTripRow)
                .ToDictionary(t => t.TripId, t => t);

            stopsEntries = ParseCsv<GtfsStopsEntry>(zipFile.GetEntry(FILENAME_STOPS)!.Open())
                .ToDictionary(s => s.StopId, s => s);

            // Built once here so that GetStopsByCode is a dictionary lookup instead of a scan over
            // all stops.
            stopsByCode = stopsEntries.Values
                .Where(s => s.StopCode is not null && s.StopCode.Any() && !string.IsNullOrEmpty(s.StopCode.First().Value))
                .GroupBy(s => s.StopCode.First().Value)
                .ToDictionary(g => g.Key, g => g.ToList());

            // Stop-time rows for trips dropped above are skipped before mapping. This matters
            // because StopTimeEntryMap indexes tripsEntries directly and would throw on an unknown
            // id.
            stopTimesEntries = ParseCsv<GtfsStopTimesEntry>(zipFile.GetEntry(FILENAME_STOP_TIMES)!.Open(), ValidateStopTimeRow);

            var translationEntries = zipFile.GetEntry(FILENAME_TRANSLATIONS);
            if (translationEntries != null)
            {
                translationsEntries = ParseCsv<GtfsTranslationsEntry>(translationEntries.Open());
                // Runs after stop times are loaded, because translations for stop_times are
                // matched against those rows.
                ApplyTranslations();
            }

            // Le fichier frequencies.txt est optionnel, on vérifie qu'il existe avant de le parser
            var frequenciesEntry = zipFile.GetEntry(FILENAME_FREQUENCIES);
            if (frequenciesEntry != null)
            {
                frequenciesEntries = ParseCsv<GtfsFrequenciesEntry>(frequenciesEntry!.Open(), ValidateFrequencyRow);
            }

            // PrepareTrips indexes calendarEntries by each trip's ServiceId, and every kept trip
            // passed that same key check in ValidateTripRow.
            PrepareTrips();
            PrepareStops();
        }
        catch (Exception e)
        {
            logger.Log(LogLevel.Error, e, "Failed to load scheduled data");
        }
    }

    /// <summary>
    /// ShouldSkipRecord callback for trips.txt, where returning true skips the row. Rows with fewer
    /// than two fields are dropped before any lookup.
    /// </summary>
    private bool ValidateTripRow(ShouldSkipRecordArgs args)
    {
        // Valide qu'au moins 2 colonnes sont présentes : route_id et service_id
        if (args.Row.Parser.Count < 2) return true;

        // Row peut contenir le header, on l'ignore
        if (args.Row.HeaderRecord == null) return false;
        // Returning true skips the row. Only trips whose service is active in the loaded range and
        // whose route exists are kept. Columns are found by their header names.
        return !calendarEntries.ContainsKey(args.Row.GetField("service_id")) ||
               !routesEntries.ContainsKey(args.Row.GetField("route_id"));
    }

    /// <summary>
    /// Reads the trip id from the first column by position, not by header name. A row whose first
    /// field is the literal "trip_id" is treated as the header and kept.
    /// </summary>
    private bool ValidateStopTimeRow(ShouldSkipRecordArgs args)
    {
        // Valide qu'au moins 1 colonne est présente : trip_id (index 0)
        if (args.Row.Parser.Count < 1) return true;

        // Row peut contenir le header, on l'ignore
        if (args.Row[0] == "trip_id") return false;
        return !tripsEntries.ContainsKey(args.Row[0]);
    }

    /// <summary>
    /// Same rule as ValidateStopTimeRow: a frequency row is kept only if its first column names a
    /// trip that survived trip filtering.
    /// </summary>
    private bool ValidateFrequencyRow(ShouldSkipRecordArgs args)
    {
        // Valide qu'au moins 1 colonne est présente : trip_id (index 0)
        if (args.Row.Parser.Count < 1) return true;

        // Row peut contenir le header, on l'ignore
        if (args.Row[0] == "trip_id") return false;
        return !tripsEntries.ContainsKey(args.Row[0]);
    }
    
    /// <summary>
    /// Links the parsed tables in three passes. Stop times go onto trips, and each stop id is added
    /// once in file order. Frequencies also go onto trips. Each trip then gets the feed timezone
    /// and is registered on its calendar. A final pass marks stop times that are the last call at a
    /// stop for their service, route and direction.
    /// </summary>
    private void PrepareTrips()
    {
        foreach (var stopTime in stopTimesEntries)
        {
            var trip = tripsEntries[stopTime.TripId];

            // A trip that visits the same stop twice records the stop id only once, while both
            // stop times are still added below.
            if (!trip.Stops.Contains(stopTime.StopId))
            {
                trip.Stops.Add(stopTime.StopId);
            }

            // On calcule les horaires à la journée
            trip.AddStopTime(stopTime);
        }
        
        foreach (var frequency in frequenciesEntries)
        {
            var trip = tripsEntries[frequency.TripId];

            trip.AddFrequency(frequency);
        }
        
        foreach (var trip in tripsEntries.Values)
        {
            trip.SetTimezone(Timezone);
            var calendar = calendarEntries[trip.ServiceId];
            calendar.AddTrip(trip);
        }

        // Trips without stop times are left out, since their first arrival cannot be read for the
        // ordering below.
        var groupedBySvtRtPreDir = tripsEntries.Values.Where(t => t.StopTimes.Any()).GroupBy(t => (t.ServiceId, t.RouteId, t.DirectionId));
        foreach (var g in groupedBySvtRtPreDir)
        {
            var stops = new HashSet<string>();
            // Trips are visited from the latest first arrival to the earliest, and each trip's
            // stops from latest to earliest arrival. Example: trips A at 08:00 and B at 09:00 both
            // serve stop X. B is visited first, so B's call at X is marked and A's call at X is
            // not.
            foreach (var t in g.OrderByDescending(t => t.StopTimes.First(s => s.BaseArrivalTime.HasValue).BaseArrivalTime!.Value))
            {
                foreach (var s in t.StopTimes.OrderByDescending(s => s.BaseArrivalTime))
                {
                    if (!stops.Contains(s.StopId))
                    {
                        // The HashSet ensures each stop gets exactly one mark per group: on the
                        // latest-starting trip that serves it.
                        s.LastTripOfSchedule = true;
                        stops.Add(s.StopId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parse un fichier CSV GTFS en conservant uniquement les résultats du stream fourni.
    /// </summary>
    /// <typeparam name="T">Le type de données à parser.</typeparam>
    /// <param name="stream">Le stream du fichier à parser.</param>
    private List<T> ParseCsv<T>(Stream stream, Func<ShouldSkipRecordArgs, bool> shouldSkipRecord = null)
    {
        // Reads a whole CSV entry into a list of T. The optional callback filters rows before they
        // are mapped.
        var results = new List<T>();
        var csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            HasHeaderRecord = true,
            HeaderValidated = null,
            MissingFieldFound = null,
            Delimiter = CSV_DELIMITER
        };

        if (shouldSkipRecord != null)
            csvConfig.ShouldSkipRecord = shouldSkipRecord.Invoke;

        using (var reader = new StreamReader(stream))
        using (var csv = new CsvReader(reader, csvConfig))
        {
            // All five maps are registered on every call, whatever T is, and CsvHelper uses the
            // one that matches T. Types without a map here, such as calendars, frequencies and
            // translations, use CsvHelper's automatic mapping.
            csv.Context.RegisterClassMap(new AgencyEntryMap(Language));
            csv.Context.RegisterClassMap(new RouteEntryMap(Language));
            csv.Context.RegisterClassMap(new StopEntryMap(Language));
            csv.Context.RegisterClassMap(new StopTimeEntryMap(this));
            csv.Context.RegisterClassMap(new TripEntryMap(this));

            // ToList forces the lazy GetRecords enumeration while the reader is still open.
            // Disposing the reader also disposes the zip entry stream.
            results = csv.GetRecords<T>().ToList();
        }

        return results;
    }

    /// <summary>
    /// A stop with no wheelchair value, or a value of 0, takes its parent station's value. Any
    /// other value is left untouched. Only one level of parent is read, and a parent that is absent
    /// from stops.txt leaves the stop unchanged.
    /// </summary>
    public void PrepareStops()
    {
        foreach (var stop in stopsEntries.Values)
        {
            if (stop.WheelchairBoarding != null && stop.WheelchairBoarding != 0) continue;

            GtfsStopsEntry parentStopEntry;
            if (!string.IsNullOrEmpty(stop.ParentStation) &&
                stopsEntries.TryGetValue(stop.ParentStation, out parentStopEntry))
            {
                stop.WheelchairBoarding = parentStopEntry.WheelchairBoarding;
            }
        }
    }

    /// <summary>
    /// Merges calendar.txt and calendar_dates.txt into the local dictionary, then copies into the
    /// field only calendars valid on at least one day in the loaded window. A service with a
    /// calendar_dates row but no calendar row gets a placeholder with MinValue start and end dates,
    /// so its dates come only from the exception rows.
    /// </summary>
    private void PrepareCalendars(Dictionary<string, GtfsCalendarEntry> calendarEntries, List<GtfsCalendarDatesEntry> calendarDatesEntries, DateTime from, DateTime to)
    {
        // When calendar.txt is missing or empty, one empty calendar is created per service found
        // in calendar_dates.txt. The next block then adds the dates to those calendars.
        if (calendarDatesEntries.Any() && !calendarEntries.Any())
        {
            // Si seule calendar_dates.txt est disponible on crée un calendrier vide
            foreach (var serviceCalendar in calendarDatesEntries.GroupBy(d => d.ServiceId))
            {
                var calendar = new GtfsCalendarEntry
                {
                    EndDate = DateTime.MinValue,
                    ServiceId = serviceCalendar.Key,
                    StartDate = DateTime.MinValue
                };
                calendarEntries.Add(calendar.ServiceId, calendar);
            }
        }

        // This block also runs after the branch above has filled calendarEntries, so
        // calendar_dates rows are applied in both cases.
        if (calendarDatesEntries != null && calendarEntries.Any())
        {
            // D'abord on ajoute les dates exceptionnelles qui modifient les services pour les couvrir tous
            foreach (var entry in calendarDatesEntries)
            {
                if (!calendarEntries.TryGetValue(entry.ServiceId, out var calendar))
                {
                    calendar = new GtfsCalendarEntry
                    {
                        ServiceId = entry.ServiceId,
                        StartDate = DateTime.MinValue,
                        EndDate = DateTime.MinValue
                    };
                    calendarEntries.Add(calendar.ServiceId, calendar);
                }

                calendar.AddDate(entry);
            }

            // On supprime les entrées temporaires
            calendarDatesEntries = null;
        }

        // Calendar est considéré comme un défaut, on peut commencer une journée plus tôt
        var date = from.Date.AddDays(-1);
        do
        {
            foreach (var calendar in calendarEntries.Values)
            {
                // The field may already hold this service from an earlier day, or from an earlier
                // load on the same instance, so it is skipped instead of added twice.
                if (this.calendarEntries.ContainsKey(calendar.ServiceId)) continue;
                if (!calendar.ValidateDate(date, ValidityRanges)) continue;
                
                this.calendarEntries.Add(calendar.ServiceId, calendar);
            }

            date = date.AddDays(1);
        } while (date <= to.Date);
    }

    /// <summary>
    /// Dispatches each translation row by table_name to the matching dictionary. Rows for any other
    /// table are ignored.
    /// </summary>
    public void ApplyTranslations()
    {
        // Stop times have no single id, so they are keyed as tripId_stopSequence, the same form
        // AddTranslation builds from record_id and record_sub_id. Two rows with the same pair make
        // ToDictionary throw.
        var stopTimesDict = stopTimesEntries.ToDictionary(st => $"{st.TripId}_{st.StopSequence}");

        foreach (var translation in translationsEntries)
        {
            // switch sur le nom de table du fichier de traduction où chaque case va chercher la propriété à traduire dans la bonne entrée
            switch (translation.TableName)
            {
                case "agency":
                    AddTranslation(translation, agencyEntries);
                    break;
                case "routes":
                    AddTranslation(translation, routesEntries);
                    break;
                case "stops":
                    AddTranslation(translation, stopsEntries);
                    break;
                case "trips":
                    AddTranslation(translation, tripsEntries);
                    break;
                case "stop_times":
                    AddTranslation(translation, stopTimesDict);
                    break;
            }
        }
    }

    /// <summary>
    /// Finds the rows a translation applies to and adds or replaces a language entry in that row's
    /// translation list. Rows are found either by record key, or by field_value when record_id is
    /// empty. Properties that are not List&lt;TranslationValue&gt; are left unchanged.
    /// </summary>
    private static void AddTranslation<T>(GtfsTranslationsEntry translation, Dictionary<string, T> tableEntries)
        where T : class
    {
        // On vérifie d'abord si la propriété existe dans l'entrée correspondante (le nom du champ doit de correspondre à une propriété de la classe)
        // le nom dans le fichier de trad est en snakecase, il faut le convertir en camelcase et mettre la première lettre en majuscule
        var propertyName = string.Concat(translation.FieldName.Split('_')
            .Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1)));

        // On recherche l'id à traduire dans la table correspondante
        var entriesToTranslate = new List<T>();

        // Pour stop_times, RecordId contient le trip_id mais il faut aussi vérifier que le RecordSubId existe
        // car la clé pour stop_times est tripId_stopSequence
        string recordKey;
        // Any other table, or stop_times with an empty record_id, uses record_id as the key. An
        // empty key then falls through to the field_value search below.
        if (translation.TableName == "stop_times" && !string.IsNullOrEmpty(translation.RecordId))
        {
            if (!string.IsNullOrEmpty(translation.RecordSubId))
            {
                recordKey = translation.RecordId + "_" + translation.RecordSubId;
            }
            else
            {
                // Si RecordSubId manque pour stop_times (format invalide), on skip
                return;
            }
        }
        else
        {
            recordKey = translation.RecordId;
        }

        if (!string.IsNullOrEmpty(recordKey) &&
            tableEntries.TryGetValue(recordKey, out T entryToTranslate) && entryToTranslate != null)
        {
            entriesToTranslate.Add(entryToTranslate);
        }
        else if (string.IsNullOrEmpty(translation.RecordId) && !string.IsNullOrEmpty(translation.FieldValue))
        {
            // Le record ID est vide, il faut chercher l'objet correspondant à la valeur
            var propertyInfo = typeof(T).GetProperty(propertyName);
            if (propertyInfo is not null)
            {
                foreach (var entry in tableEntries.Values)
                {
                    var entryValue = propertyInfo.GetValue(entry);
                    bool isMatchingEntry;

                    switch (entryValue)
                    {
                        case string entryText:
                            isMatchingEntry = entryText == translation.FieldValue;
                            break;
                        case List<TranslationValue> translations:
                            isMatchingEntry = translations.Any(tv => tv.Value == translation.FieldValue);
                            break;
                        default:
                            isMatchingEntry = false;
                            break;
                    }

                    if (isMatchingEntry)
                    {
                        entriesToTranslate.Add(entry);
                    }
                }
            }
        }

        // Après les 2 recherches on vérifie si on a trouvé des entrées à traduire
        if (entriesToTranslate.Count > 0)
        {
            foreach (var entry in entriesToTranslate)
            {
                if (entry.GetType().GetProperty(propertyName)?.GetValue(entry) is List<TranslationValue> translations)

                {
                    var translationToEdit = translations.FirstOrDefault(v => v.LanguageCode == translation.Language);
                    // An existing entry in the target language is overwritten only for rows found
                    // by field_value. With a record key, an existing entry is kept and only a
                    // missing language is added.
                    if (!translationToEdit.Equals(default(TranslationValue)) &&
                        string.IsNullOrEmpty(recordKey))
                    {
                        translationToEdit.Value = translation.Translation;
                        // The edited value is written back into the list at the index of the same
                        // language code, which replaces the original entry.
                        translations[translations.FindIndex(v => v.LanguageCode == translation.Language)] = translationToEdit;
                    }
                    else if (translationToEdit.Equals(default(TranslationValue)))
                    {
                        // la traduction n'existe pas encore, on la crée
                        translations.Add(new TranslationValue
                            { LanguageCode = translation.Language, Value = translation.Translation });
                    }
                }
            }
        }
    }

    public GtfsRoutesEntry GetRoute(string id)
    {
        if (!routesEntries.ContainsKey(id))
            return null;

        return routesEntries[id];
    }
    
    /// <summary>
    /// Compares only the first short-name entry of each route and returns the first match in
    /// dictionary order.
    /// </summary>
    public GtfsRoutesEntry GetRouteByShortName(string name)
    {
        return routesEntries.Values.
            FirstOrDefault(r => r.RouteShortName.FirstOrDefault().Value == name);
    }

    public GtfsTripsEntry GetTrip(string id)
    {
        if (!tripsEntries.ContainsKey(id))
            return null;

        return tripsEntries[id];
    }

    public GtfsAgencyEntry GetAgency(string id)
    {
        if (agencyEntries.TryGetValue(id, out var gtfsAgency))
        {
            return gtfsAgency;
        }

        return null;
    }

    /// <summary>
    /// Returns the stop's own list rather than a copy, so changes to it by a caller are seen by the
    /// manager. An unknown id gives a fresh empty list.
    /// </summary>
    public List<TranslationValue> GetStopLabel(string stopId)
    {
        if (stopsEntries.TryGetValue(stopId, out var stopEntry))
        {
            return stopEntry.StopName;
        }

        return new List<TranslationValue>();
    }

    public List<TranslationValue> GetStopPlatform(string stopId)
    {
        if (stopsEntries.TryGetValue(stopId, out var stopEntry))
        {
            return stopEntry.PlatformCode;
        }

        return new List<TranslationValue>();
    }

    /// <summary>
    /// Each session clones the active calendars, so live data applied through one session is not
    /// seen by others or by the manager.
    /// </summary>
    public GtfsSession StartSession(List<FeedEntity> liveData = null, bool applyRtDelayToArrivalAndDeparture = false,
        bool strictTripIdMatching = false)
    {
        return new GtfsSession(this, liveData, applyRtDelayToArrivalAndDeparture, strictTripIdMatching);
    }

    /// <summary>
    /// Get stops by StopCode
    /// </summary>
    /// <param name="code">StopCode</param>
    /// <returns>List of GtfsStopsEntry, empty if none</returns>
    public List<GtfsStopsEntry> GetStopsByCode(string code)
    {
        if (stopsByCode.TryGetValue(code, out var stops))
        {
            return stops;
        }

        return new List<GtfsStopsEntry>();
    }

    /// <summary>
    /// Get a stop by its stopId
    /// </summary>
    /// <param name="stopId">Stop id as key</param>
    /// <returns>GtfsStopsEntry</returns>
    public GtfsStopsEntry GetStopById(string stopId)
    {
        if (stopsEntries.TryGetValue(stopId, out var stop))
        {
            return stop;
        }

        return null;
    }

    /// <summary>
    /// Returns a list of calendars valid for the given date
    /// </summary>
    /// <param name="date">Date to check</param>
    public List<GtfsCalendarEntry> GetValidCalendarsForDate(DateTime date)
    {
        var listOfCalendars = new List<GtfsCalendarEntry>();
        foreach (var calendar in calendarEntries.Values)
        {
            for (var dt = date.Date.AddDays(-1); dt <= date.Date.AddDays(1); dt = dt.AddDays(1))
            {
                if (!calendar.ValidateDate(dt, ValidityRanges)) continue;

                listOfCalendars.Add(calendar);
                break;
            }
        }

        return listOfCalendars;
    }

    /// <summary>
    /// Appends to the existing ranges and never clears them, so repeated calls accumulate ranges.
    /// </summary>
    public void SetValidity(List<(DateTime start, DateTime end)> valididtyRanges)
    {
        ValidityRanges.AddRange(valididtyRanges);
    }

    /// <summary>
    /// CsvHelper mapping for agency.txt; text fields that can be translated become translation
    /// lists in the feed language.
    /// </summary>
    public class AgencyEntryMap : ClassMap<GtfsAgencyEntry>
    {
        public AgencyEntryMap(string languageCode)
        {
            Map(m => m.AgencyId).Name("agency_id");
            Map(m => m.AgencyName).Name("agency_name").TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.AgencyUrl).Name("agency_url").TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.AgencyTimezone).Name("agency_timezone");
            Map(m => m.AgencyLang).Name("agency_lang");
            Map(m => m.AgencyPhone).Name("agency_phone").TypeConverter(new TranslationListConverter(languageCode));
        }
    }

    /// <summary>
    /// Continuous pickup and drop-off fall back to Forbidden when the column is absent or empty,
    /// and route_sort_order may be missing.
    /// </summary>
    public class RouteEntryMap : ClassMap<GtfsRoutesEntry>
    {
        public RouteEntryMap(string languageCode)
        {
            Map(m => m.RouteId).Name("route_id");
            Map(m => m.RouteShortName).Name("route_short_name")
                .TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.RouteLongName).Name("route_long_name")
                .TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.RouteDesc).Name("route_desc").TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.RouteType).Name("route_type");
            Map(member => member.RouteUrl).Name("route_url");
            Map(m => m.RouteColor).Name("route_color");
            Map(m => m.RouteTextColor).Name("route_text_color");
            Map(m => m.RouteSortOrder).Name("route_sort_order").Optional();
            Map(m => m.ContinuousPickup).Name("continuous_pickup").Default(ContinuousType.Forbidden, false);
            Map(m => m.ContinuousDropOff).Name("continuous_drop_off").Default(ContinuousType.Forbidden, false);
        }
    }

    /// <summary>
    /// Text columns that translations.txt can target are read as translation lists. This includes
    /// StopCode, which stopsByCode and GetStopsByCode rely on.
    /// </summary>
    public class StopEntryMap : ClassMap<GtfsStopsEntry>
    {
        public StopEntryMap(string languageCode)
        {
            Map(m => m.StopId).Name("stop_id");
            Map(m => m.StopCode).Name("stop_code").TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.StopName).Name("stop_name").TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.StopDesc).Name("stop_desc").TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.StopLat).Name("stop_lat");
            Map(m => m.StopLon).Name("stop_lon");
            Map(m => m.ZoneId).Name("zone_id");
            Map(m => m.StopUrl).Name("stop_url").TypeConverter(new TranslationListConverter(languageCode));
            Map(m => m.LocationType).Name("location_type");
            Map(m => m.ParentStation).Name("parent_station");
            Map(m => m.WheelchairBoarding).Name("wheelchair_boarding");
            Map(m => m.PlatformCode).Name("platform_code").TypeConverter(new TranslationListConverter(languageCode));
        }
    }

    /// <summary>
    /// Takes the manager, not just a language code, because Trip and Stop are resolved by indexing
    /// its dictionaries while each row is read. A stop_id that is not in stops.txt throws
    /// KeyNotFoundException.
    /// </summary>
    public class StopTimeEntryMap : ClassMap<GtfsStopTimesEntry>
    {
        public StopTimeEntryMap(GtfsManager gtfsManager)
        {
            // GtfsTimeConverter is also used by FindTrip to parse real-time start times, so both
            // sides compare the same time representation.
            Map(m => m.BaseArrivalTime).Name("arrival_time").TypeConverter<GtfsTimeConverter>();
            Map(m => m.BaseDepartureTime).Name("departure_time").TypeConverter<GtfsTimeConverter>();
            Map(m => m.StopSequence).Name("stop_sequence");
            Map(m => m.StopHeadsign).Name("stop_headsign").TypeConverter(new TranslationListConverter(gtfsManager.Language));
            Map(m => m.PickupType).Name("pickup_type");
            Map(m => m.DropOffType).Name("drop_off_type");
            Map(m => m.ContinuousPickup).Name("continuous_pickup").Default(ContinuousType.Forbidden, false);
            Map(m => m.ContinuousDropOff).Name("continuous_drop_off").Default(ContinuousType.Forbidden, false);
            Map(m => m.Timepoint).Name("timepoint").Default(Timepoint.Exact, false);
            Map(m => m.Trip).Convert(row =>
            {
                return gtfsManager.tripsEntries[row.Row.GetField("trip_id")];
            });
            Map(m => m.Stop).Convert(row =>
            {
                return gtfsManager.stopsEntries[row.Row.GetField("stop_id")];
            });
        }
    }

    /// <summary>
    /// Route and Calendar are looked up by id in the manager's dictionaries. Rows reaching this map
    /// have already passed ValidateTripRow, so both ids are present.
    /// </summary>
    public class TripEntryMap : ClassMap<GtfsTripsEntry>
    {
        public TripEntryMap(GtfsManager gtfsManager)
        {
            Map(m => m.TripId).Name("trip_id");
            Map(m => m.TripHeadsign).Name("trip_headsign")
                .TypeConverter(new TranslationListConverter(gtfsManager.Language));
            Map(m => m.DirectionId).Name("direction_id").Optional();
            Map(m => m.WheelchairAccessible).Name("wheelchair_accessible");
            Map(m => m.BikesAllowed).Name("bikes_allowed");
            Map(m => m.TripShortName).Name("trip_short_name")
                .TypeConverter(new TranslationListConverter(gtfsManager.Language));
            Map(m => m.NoteFr).Name("note_fr").Default(null, false);
            Map(m => m.NoteEn).Name("note_en").Default(null, false);
            Map(m => m.Route).Convert(row =>
            {
                var id = row.Row.GetField("route_id");
                return gtfsManager.routesEntries[id];
            });
            // Reads the manager's calendarEntries field, the range-filtered set, not the local
            // dictionary built in ParseGtfsData.
            Map(m => m.Calendar).Convert(row =>
            {
                var id = row.Row.GetField("service_id");
                return gtfsManager.calendarEntries[id];
            });
        }
    }

    /// <summary>
    /// Per-request view of the schedule. It owns cloned calendars, so attaching real-time updates
    /// and replacing trips affects only this session.
    /// </summary>
    public class GtfsSession : IDisposable
    {
        private GtfsManager gtfsManager;
        private List<FeedEntity> liveData;
        private Dictionary<string, GtfsCalendarEntry> calendarEntries;
        private readonly bool applyRtDelayToArrivalAndDeparture;
        private readonly bool strictTripIdMatching;

        public GtfsSession(GtfsManager gtfsManager, List<FeedEntity> liveData = null,
            bool applyRtDelayToArrivalAndDeparture = false, bool strictTripIdMatching = false)
        {
            this.gtfsManager = gtfsManager;
            this.applyRtDelayToArrivalAndDeparture = applyRtDelayToArrivalAndDeparture;
            this.strictTripIdMatching = strictTripIdMatching;
            // The calendars are cloned at construction, before any live data is applied, so trips
            // already registered on the manager's calendars are not modified through this session.
            calendarEntries = gtfsManager.calendarEntries.ToDictionary(c => c.Key, c => c.Value.Clone());

            if (liveData != null)
            {
                this.liveData = liveData;
                // Live data is applied once here. Later queries on the session see the trips it
                // changed.
                ApplyLiveData();
            }
        }

        private void ApplyLiveData()
        {
            foreach (var entity in liveData)
            {
                if (entity.TripUpdate is { })
                {
                    if (applyRtDelayToArrivalAndDeparture)
                    {
                        // When enabled, a stop update that has only an arrival or only a departure
                        // gets the other set to the same value, so the delay is applied to both
                        // times.
                        foreach (var stu in entity.TripUpdate.StopTimeUpdates)
                        {
                            if (stu?.Arrival is not null && stu?.Departure is null)
                                stu.Departure = stu.Arrival;

                            if (stu?.Arrival is null && stu?.Departure is not null)
                                stu.Arrival = stu.Departure;
                        }
                    }

                    // Scheduled and Canceled updates are attached to the matched trip. Duplicated
                    // updates rely on FindTrip itself to create and register the copy. Other
                    // relationships are not handled here.
                    switch (entity.TripUpdate.Trip.schedule_relationship)
                    {
                        case TripDescriptor.ScheduleRelationship.Scheduled:
                        case TripDescriptor.ScheduleRelationship.Canceled:
                            FindTrip(tripUpdate: entity.TripUpdate)?.TripUpdates.Add(entity.TripUpdate);
                            break;
                        case TripDescriptor.ScheduleRelationship.Duplicated:
                            FindTrip(tripUpdate: entity.TripUpdate);
                            break;
                    }
                }

                if (entity.Vehicle is not null)
                {
                    var tExist = FindTrip(vehicle: entity.Vehicle);
                    if (tExist is not null)
                        tExist.Vehicles.Add(entity.Vehicle);
                }
            }
        }

        /// <summary>
        /// Searches each session calendar for the trip a real-time descriptor refers to, and
        /// returns a clone that replaces the original in that calendar. Errors inside one calendar,
        /// such as several trips matching, are logged and the search moves on to the next calendar.
        /// </summary>
        private GtfsTripsEntry? FindTrip(TripUpdate? tripUpdate = null, VehiclePosition? vehicle = null)
        {
            var tripDescriptor = tripUpdate?.Trip ?? vehicle?.Trip;
            var trip = tripUpdate?.trip_properties;
            if (tripDescriptor is null) return null;

            foreach (var calendar in calendarEntries.Values)
            {
                try
                {
                    IEnumerable<GtfsTripsEntry> qTrip = calendar.Trips.Select(t => t.Value);

                    // Filtre pour les trip_ids strictes
                    if (!string.IsNullOrEmpty(tripDescriptor.TripId))
                    {
                        // With a trip_id, only calendars that contain that exact id are searched,
                        // and the candidate set is that single trip.
                        if (!calendar.Trips.ContainsKey(tripDescriptor.TripId)) continue;

                        qTrip = new List<GtfsTripsEntry>() { calendar.Trips[tripDescriptor.TripId] };
                    }


                    GtfsTripsEntry matchingTrip;
                    // Il ne peut y avoir qu'un seul trip par journée donc on effectue le filtre uniquement si strictTripIdMatching est désactivé
                    if (!strictTripIdMatching || qTrip.Count() > 1)
                    {
                        if (!string.IsNullOrEmpty(tripDescriptor.RouteId))
                        {
                            qTrip = qTrip.Where(t => t.RouteId == tripDescriptor.RouteId);
                        }

                        // ShouldSerializeDirectionId is true only when the descriptor carries a
                        // direction, so an absent direction does not filter on a default value.
                        if (tripDescriptor.ShouldSerializeDirectionId())
                        {
                            qTrip = qTrip.Where(t => t.DirectionId == tripDescriptor.DirectionId);
                        }

                        // Captures the query before the start-time filter, to be used as a
                        // fallback when the start time matches nothing.
                        var qTripQueryable = qTrip.AsQueryable();

                        if (!string.IsNullOrEmpty(tripDescriptor.StartTime))
                        {
                            var timeSpan =
                                GtfsTimeConverter.ConvertFromString(tripDescriptor.StartTime)!.Value;

                            // Example: a StartTime of "08:15:00" keeps only trips whose first stop
                            // time departs at 08:15:00. Trips with no first departure time are
                            // dropped.
                            qTrip = qTrip.Where(t =>
                            {
                                var v = t.StopTimes.FirstOrDefault();

                                if (v == null || v.BaseDepartureTime == null) return false;
                                return v.BaseDepartureTime == timeSpan;
                            });
                        }

                        // SingleOrDefault throws when more than one trip matches. The catch below
                        // logs it, and the next calendar is tried.
                        matchingTrip = qTrip.SingleOrDefault();

                        if (matchingTrip == null)
                        {
                            // Falls back to the route and direction matches without the start
                            // time, and yields null unless exactly one trip remains.
                            matchingTrip = qTripQueryable.SingleOrDefault();
                        }
                    }
                    else
                    {
                        matchingTrip = qTrip.SingleOrDefault();
                    }


                    // Si un trip a été trouvé on le duplique dans ce SERVICE ID pour ne pas impacter les autres requêtes concurrentes
                    if (matchingTrip != null)
                    {
                        // The clone replaces the trip under its own key in this session's
                        // calendar, so updates attached by the caller affect only this session.
                        matchingTrip = matchingTrip.Clone();
                        // On réassigne le trip cloné à la bonne clé
                        calendar.Trips[matchingTrip.TripId] = matchingTrip;

                        // ACTIVE le clonage du trip IDU pour les trip ajouté (SCHEDULE_RELATIONSHIP = 6 => DUPLICATED)
                        if (tripDescriptor.schedule_relationship == TripDescriptor.ScheduleRelationship.Duplicated &&
                            trip is not null)
                        {
                            // The duplicate is created only when trip_properties carries a start
                            // date in yyyyMMdd form; otherwise a warning is logged and only the
                            // matched trip is returned.
                            if (!string.IsNullOrEmpty(trip.StartDate)
                                && DateTime.TryParseExact(trip.StartDate, "yyyyMMdd", CultureInfo.InvariantCulture,
                                    DateTimeStyles.None, out DateTime dateValue))
                            {
                                // The copy built from trip_properties carries this trip update and
                                // is added as a new trip of the same calendar.
                                var duppTrip = matchingTrip.Clone(trip);
                                duppTrip.TripUpdates.Add(tripUpdate);
                                calendar.AddTrip(duppTrip);
                            }
                            else
                            {
                                gtfsManager.logger.Log(LogLevel.Warning,
                                    "Could not duplicate the trip {@TripId} in GTFS", tripDescriptor.TripId ?? "");
                            }
                        }
                    }

                    if (matchingTrip != null)
                        return matchingTrip;
                }
                catch (Exception e)
                {
                    gtfsManager.logger.Log(LogLevel.Warning, e, "Could not find trip");
                }
            }

            // Reached when no calendar produced a match, including when a calendar's search threw.
            gtfsManager.logger.Log(LogLevel.Debug, "Could not find trip {@TripId} in GTFS", tripDescriptor?.TripId ?? "");

            return null;
        }

        /// <summary>
        /// Gathers trip occurrences from every session calendar, including live changes and
        /// duplicated trips, and sorts the combined list by arrival time.
        /// </summary>
        public IEnumerable<GtfsTripOccurence> GetTrips(TripsRequest request, int departureDateBuffer = 1)
        {
            var list = new List<GtfsTripOccurence>();

            foreach (var calendar in calendarEntries.Values)
            {
                list.AddRange(calendar.GetTrips(request, departureDateBuffer, gtfsManager.ValidityRanges));
            }

            // Ordonne ici
            return list.OrderBy(t => t.ArrivalTime);
        }

        /// <summary>
        /// Same as GetTrips but filter trip by their service day start and service day end. Typically When you request a navitia journey between 23:00 and 02:00, 
        /// ods was not able to detect the 23:00-23:59:59 service day trip occurence.
        /// </summary>
        public IEnumerable<GtfsTripOccurence> GetTripsForServiceDay(ServiceDayTripsRequest request, int departureDateBuffer = 1)
        {
            var list = new List<GtfsTripOccurence>();

            foreach (var calendar in calendarEntries.Values)
            {
                list.AddRange(calendar.GetTripsForServiceDay(request, departureDateBuffer, gtfsManager.ValidityRanges));
            }

            // Ordonne ici
            return list.OrderBy(t => t.ArrivalTime);
        }

        /// <summary>
        /// Only records that the session was disposed; no resources are released and the other
        /// methods do not check the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        
        private bool disposedValue;
    }
}
