using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Amilia.Api
{
    /// <summary>
    /// Answers of the Amilia organisation API, read with Newtonsoft.Json (names match the JSON
    /// keys case-insensitively). Each list answer carries its items under Items.
    /// </summary>
    public class AmiliaLocationsResponse
    {
        public List<LocationItem> Items { get; set; }
    }

    public class AmiliaActivitiesResponse
    {
        public List<ActivityItem> Items { get; set; }
    }

    public class AmiliaActivityResponse
    {
        public List<ActivityOccurrence> Items { get; set; }
    }

    public class AmiliaReservationsResponse
    {
        public List<ReservationItem> Items { get; set; }
    }

    public class LocationItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
    }

    public class ActivityItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// "Hidden" marks an activity whose occurrences show as closed.
        /// </summary>
        public string Status { get; set; }
    }

    public class ActivityOccurrence
    {
        public int Id { get; set; }
        public int ActivityId { get; set; }
        public DateTimeOffset Start { get; set; }
        public DateTimeOffset End { get; set; }
        public LocationItem Location { get; set; }
        /// <summary>
        /// "Normal" for an occurrence that takes place.
        /// </summary>
        public string State { get; set; }
    }

    public class ReservationItem
    {
        public string ReservationId { get; set; }
        public string Title { get; set; }
        public DateTimeOffset Start { get; set; }
        public DateTimeOffset End { get; set; }
        public bool AllDay { get; set; }
        public LocationItem Location { get; set; }
        public ActivityItem Activity { get; set; }
        public AdminBooking AdminBooking { get; set; }
        public BookingType BookingType { get; set; }
    }

    public class AdminBooking
    {
        public string Description { get; set; }
    }

    public class BookingType
    {
        public string Name { get; set; }
    }
}
