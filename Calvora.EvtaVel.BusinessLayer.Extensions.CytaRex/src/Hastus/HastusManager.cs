using Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;
using Calvora.EvtaVel.BusinessLayer.Transport;
using Calvora.EvtaVel.Data.Transport;
using CsvHelper;
using CsvHelper.Configuration;
using System.Globalization;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.CytaRex.Hastus
{
    /// <summary>
    /// The timetable exported from Hastus as TIS files: the calendar and calendar dates files (in
    /// the GTFS calendar layout) tell on which days a service runs, the data file lists each trip's
    /// passing time at each stop. Parse the calendars before the trips.
    /// </summary>
    public class HastusManager
    {
        private Dictionary<string, GtfsCalendarEntry> calendars = new Dictionary<string, GtfsCalendarEntry>();
        private List<HastusTrip> trips = new List<HastusTrip>();

        public List<IStop> Stops { get; private set; } = new List<IStop>();
        public List<IRoute> Routes { get; private set; } = new List<IRoute>();

        public void ParseCalendar(Stream stream)
        {
            foreach (GtfsCalendarEntry calendar in ParseCsv<GtfsCalendarEntry>(stream))
            {
                calendars[calendar.ServiceId] = calendar;
            }
        }

        /// <summary>
        /// A service found only in the calendar dates file gets an empty calendar, so it runs on
        /// its added dates alone.
        /// </summary>
        public void ParseCalendarDates(Stream stream)
        {
            foreach (GtfsCalendarDatesEntry date in ParseCsv<GtfsCalendarDatesEntry>(stream))
            {
                if (!calendars.TryGetValue(date.ServiceId, out GtfsCalendarEntry calendar))
                {
                    calendar = new GtfsCalendarEntry { ServiceId = date.ServiceId, StartDate = DateTime.MinValue, EndDate = DateTime.MinValue };
                    calendars.Add(calendar.ServiceId, calendar);
                }
                calendar.AddDate(date);
            }
        }

        public void ParseTrips(Stream stream)
        {
            trips = ParseCsv<HastusTrip>(stream);
            Stops = trips.GroupBy(t => t.StopNumber)
                .Select(g => (IStop)new Stop() { Key = g.Key, Code = g.Key, StopNumber = g.Key })
                .ToList();
            Routes = trips.GroupBy(t => t.RouteNumber)
                .Select(g => (IRoute)new Route() { Key = g.Key, RouteNumber = g.Key, RouteName = g.Key, Directions = g.Select(t => t.RouteDestination).Distinct().ToList() })
                .ToList();
        }

        /// <summary>
        /// Passing times at the requested stops from request.Start (included) to request.End
        /// (excluded), in time order. Service days start the day before Start so trips past
        /// midnight (times of 24:00 and more) are found.
        /// </summary>
        public IEnumerable<HastusTripOccurence> GetTrips(TripsRequest request)
        {
            DateTime start = request.Start.DateTime;
            DateTime end = request.End.DateTime;
            HashSet<string> stops = new HashSet<string>(request.StopsIdentifiers);
            List<HastusTripOccurence> occurences = new List<HastusTripOccurence>();

            for (DateTime day = start.Date.AddDays(-1); day <= end.Date; day = day.AddDays(1))
            {
                foreach (HastusTrip trip in trips.Where(t => t.Time.HasValue && stops.Contains(t.StopNumber)))
                {
                    DateTime dateTime = day.Add(trip.Time.Value);
                    if (dateTime >= start && dateTime < end
                        && calendars.TryGetValue(trip.ServiceId, out GtfsCalendarEntry calendar)
                        && calendar.ValidateDate(day, new List<(DateTime, DateTime)>()))
                    {
                        occurences.Add(new HastusTripOccurence() { Trip = trip, DateTime = dateTime });
                    }
                }
            }

            return occurences.OrderBy(o => o.DateTime).ToList();
        }

        private static List<T> ParseCsv<T>(Stream stream)
        {
            CsvConfiguration csvConfig = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true,
                HeaderValidated = null,
                MissingFieldFound = null
            };
            using (StreamReader reader = new StreamReader(stream))
            using (CsvReader csv = new CsvReader(reader, csvConfig))
            {
                return csv.GetRecords<T>().ToList();
            }
        }
    }
}
