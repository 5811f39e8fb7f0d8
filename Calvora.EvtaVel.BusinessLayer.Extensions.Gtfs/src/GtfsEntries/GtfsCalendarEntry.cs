/*
 * Holds one service calendar row read from CSV (weekday flags plus an inclusive start and end
 * date) together with the trips that run under it and its exception dates, and answers which stop
 * times occur for a request. ValidateDate decides whether the service runs on a given day.
 * GetTrips walks a span of days and GetTripsForServiceDay checks a single day. Both filter the
 * attached trips by route filters and requested stops, then ask each trip for its stop times.
 * Trips and Dates are filled through AddTrip and AddDate before any query.
 */
using CsvHelper.Configuration.Attributes;
using Calvora.EvtaVel.BusinessLayer.Transport;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsCalendarEntry
    {
        /// <summary>
        /// Keyed by trip id; AddTrip keeps the first trip seen for an id and ignores later ones
        /// with the same id.
        /// </summary>
        public IDictionary<string,GtfsTripsEntry> Trips { get; private set; } = new Dictionary<string,GtfsTripsEntry>();

        /// <summary>
        /// Exception days: a Remove entry cancels a day the weekday flags would run, and an Add
        /// entry turns on a day they would not.
        /// </summary>
        public IList<GtfsCalendarDatesEntry> Dates { get; private set; } = new List<GtfsCalendarDatesEntry>();

        [Name("service_id")]
        public string ServiceId { get; set; }

        [Name("monday")]
        public bool Monday { get; set; }

        [Name("tuesday")]
        public bool Tuesday { get; set; }

        [Name("wednesday")]
        public bool Wednesday { get; set; }

        [Name("thursday")]
        public bool Thursday { get; set; }

        [Name("friday")]
        public bool Friday { get; set; }

        [Name("saturday")]
        public bool Saturday { get; set; }

        /// <summary>
        /// Builds a new Trips dictionary holding the same trip objects, so AddTrip on the clone
        /// leaves the original's set unchanged. Dates is the same list instance, so AddDate on
        /// either object shows in both.
        /// </summary>
        public GtfsCalendarEntry Clone()
        {
            return new GtfsCalendarEntry
            {
                Dates = Dates,
                EndDate = EndDate,
                Friday = Friday,
                Monday = Monday,
                Saturday = Saturday,
                ServiceId = ServiceId,
                StartDate = StartDate,
                Sunday = Sunday,
                Thursday = Thursday,
                Trips = new Dictionary<string, GtfsTripsEntry>(Trips),
                Tuesday = Tuesday,
                Wednesday = Wednesday
            };
        }

        [Name("sunday")]
        public bool Sunday { get; set; }

        /// <summary>
        /// Parsed from eight-digit year-month-day text, which yields a midnight value; ValidateDate
        /// compares against it inclusively.
        /// </summary>
        [Name("start_date")]
        [TypeConverter(typeof(GtfsDateTimeConverter))]
        public DateTime StartDate { get; set; }

        [Name("end_date")]
        [TypeConverter(typeof(GtfsDateTimeConverter))]
        public DateTime EndDate { get; set; }

        public void AddDate(GtfsCalendarDatesEntry date)
        {
            Dates.Add(date);
        }

        public void AddTrip(GtfsTripsEntry trip)
        {
            if(!Trips.ContainsKey(trip.TripId))
            {
                Trips.Add(trip.TripId, trip);
            }
        }

        /// <summary>
        /// Returns true when the date falls in StartDate..EndDate on a flagged weekday, is not
        /// removed, and lies in a validity range; otherwise true only for a matching Add exception.
        /// </summary>
        public bool ValidateDate(DateTime date, List<(DateTime,DateTime)> validityRanges)
        {
            // The comparison includes the time of day: if EndDate is midnight, a date at 14:30 on
            // that same day is already past it and only an Add exception can make it valid.
            if (date >= StartDate && date <= EndDate)
            {
                bool flag = false;
                switch(date.DayOfWeek)
                {
                    case DayOfWeek.Sunday:
                        flag = Sunday; break;
                    case DayOfWeek.Monday:
                        flag = Monday; break;
                    case DayOfWeek.Tuesday:
                        flag = Tuesday; break;
                    case DayOfWeek.Wednesday:
                        flag = Wednesday; break;
                    case DayOfWeek.Thursday:
                        flag = Thursday; break;
                    case DayOfWeek.Friday:
                        flag = Friday; break;
                    case DayOfWeek.Saturday:
                        flag = Saturday; break;
                }

                // A Remove entry for this exact DateTime returns false here without looking at Add
                // entries. An empty validityRanges list means no restriction.
                if (flag)
                {
                    return !Dates.Any(d => d.ExceptionType == CalendarExceptionType.Remove && d.Date == date)
                        && (!validityRanges.Any() || validityRanges.Any(r => r.Item1 <= date && date <= r.Item2));
                }
            }

            // Reached when the date is outside the range or its weekday is off; the Add entry must
            // match the exact DateTime and, if ranges are given, fall inside one.
            return Dates.Any(d => d.ExceptionType == CalendarExceptionType.Add && d.Date == date && (!validityRanges.Any() || validityRanges.Any(r => r.Item1 <= d.Date && d.Date <= r.Item2)));
        }

        /// <summary>
        /// Collects occurrences at the requested stops for every valid service day from
        /// request.Start minus departureDateBuffer days through request.End's day, keeping only
        /// departures in [Start, End).
        /// </summary>
        public IEnumerable<GtfsTripOccurence> GetTrips(TripsRequest request, int departureDateBuffer, List<(DateTime, DateTime)> validityRanges)
        {
            List<GtfsTripOccurence> result = new List<GtfsTripOccurence>();
            // An empty include set admits every route. A filter whose DirectionId is null matches
            // both directions of its route, and exclusion overrides inclusion.
            HashSet<(string, byte?)> includedRoutes = request.RoutesFilters.Where(r => r.FilterType == Playlist.Clips.RouteFilterType.Include).Select(r => (r.RouteId, r.DirectionId)).ToHashSet();
            HashSet<(string, byte?)> excludedRoutes = request.RoutesFilters.Where(r => r.FilterType == Playlist.Clips.RouteFilterType.Exclude).Select(r => (r.RouteId, r.DirectionId)).ToHashSet();
            // Starting early catches trips of an earlier service day that depart after midnight:
            // with Start on some day at 14:30 and a buffer of 1, iteration begins at midnight of
            // the previous day.
            DateTime iterationDate = request.Start.Date.AddDays(-departureDateBuffer);
            // A do-while always checks at least one day, even when End's day precedes the start
            // day.
            do
            {
                if(ValidateDate(iterationDate,validityRanges))
                {
                    // A trip must pass the route filters and serve at least one requested stop.
                    foreach(GtfsTripsEntry trip in Trips.Values.Where(t => 
                        (!includedRoutes.Any() || includedRoutes.Contains((t.RouteId,t.DirectionId)) || includedRoutes.Contains((t.RouteId,null))) && (!excludedRoutes.Contains((t.RouteId, t.DirectionId))) && (!excludedRoutes.Contains((t.RouteId, null))) && t.Stops.Any(s => request.StopsIdentifiers.Contains(s))))
                    {
                        foreach(string stop in request.StopsIdentifiers)
                        {
                            IEnumerable<GtfsTripOccurence> occurences = trip.GetStopTimes(iterationDate, stop);
                            // The lower bound is inclusive and the upper exclusive, so a departure
                            // exactly at request.End is dropped.
                            result.AddRange(occurences.Where(t => t.DepartureTime >= request.Start && t.DepartureTime < request.End));
                        }
                    }
                }
                iterationDate = iterationDate.AddDays(1);
            }
            while (iterationDate <= request.End.Date);

            return result;
        }

        /// <summary>
        /// Checks only request.ServiceDay, used as given including any time part, and returns every
        /// stop time of the qualifying trips with no time window.
        /// </summary>
        public IEnumerable<GtfsTripOccurence> GetTripsForServiceDay(ServiceDayTripsRequest request, int departureDateBuffer, List<(DateTime, DateTime)> validityRanges)
        {
            List<GtfsTripOccurence> result = new List<GtfsTripOccurence>();
            HashSet<(string, byte?)> includedRoutes = request.RoutesFilters.Where(r => r.FilterType == Playlist.Clips.RouteFilterType.Include).Select(r => (r.RouteId, r.DirectionId)).ToHashSet();
            HashSet<(string, byte?)> excludedRoutes = request.RoutesFilters.Where(r => r.FilterType == Playlist.Clips.RouteFilterType.Exclude).Select(r => (r.RouteId, r.DirectionId)).ToHashSet();
            DateTime iterationDate = request.ServiceDay;
            //Il faut vérifier que la date qui est demandée dans la fonction correspond bien au service. On ne vérifie cependant pas si on est dans les heures. Par exemple, dans la requête, la date est le 23 mars, à 14h30. Dans le fichier GTFS, la date peut être le 23 mars, mais il faut vérifier si à 14h30, le service est offert. C'est un peu particulier par contre pour ce qui est des dates d'exceptions
            if (ValidateDate(iterationDate,validityRanges))
                {
                    foreach(GtfsTripsEntry trip in Trips.Values.Where(t => 
                        (!includedRoutes.Any() || includedRoutes.Contains((t.RouteId,t.DirectionId)) || includedRoutes.Contains((t.RouteId,null))) && (!excludedRoutes.Contains((t.RouteId, t.DirectionId))) && (!excludedRoutes.Contains((t.RouteId, null))) && t.Stops.Any(s => request.StopsIdentifiers.Contains(s))))
                    {
                        foreach(string stop in request.StopsIdentifiers)
                        {
                            IEnumerable<GtfsTripOccurence> occurences = trip.GetStopTimes(iterationDate, stop);
                            result.AddRange(occurences);
                        }
                    }
                }

            return result;
        }
    }
}
