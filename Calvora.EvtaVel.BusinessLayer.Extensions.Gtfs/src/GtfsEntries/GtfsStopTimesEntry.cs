/*
 * Represents one stop time linking a trip to a stop, with times as offsets from the service day
 * that may exceed 24 hours. GtfsTimeConverter parses and formats those times as
 * hours:minutes:seconds text. Clone copies a stop time, optionally moving it onto a duplicated
 * trip with shifted times.
 */
using CsvHelper.Configuration.Attributes;
using CsvHelper.TypeConversion;
using Calvora.EvtaVel.Transit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsStopTimesEntry
    {
        public GtfsTripsEntry Trip { get; set; }

        /// <summary>
        /// Derived from Trip, so Trip must be set before reading it.
        /// </summary>
        public string TripId
        {
            get
            {
                return Trip.TripId;
            }
        }

        public GtfsStopsEntry Stop { get; set; }

        /// <summary>
        /// Derived from Stop, so Stop must be set first.
        /// </summary>
        public string StopId
        {
            get
            {
                return Stop.StopId;
            }
        }

        public TimeSpan? BaseArrivalTime { get; set; }

        public TimeSpan? BaseDepartureTime { get; set; }

        public int StopSequence { get; set; }

        /// <summary>
        /// Clone copies this reference, so the clone and the source share one list.
        /// </summary>
        public List<TranslationValue> StopHeadsign { get; set; } = new();

        public int? PickupType { get; set; }

        public int? DropOffType { get; set; }

        public ContinuousType ContinuousPickup { get; set; } = ContinuousType.Unavailable;

        public ContinuousType ContinuousDropOff { get; set; } = ContinuousType.Unavailable;

        public Timepoint Timepoint { get; set; } = Timepoint.PassThrough;

        public bool LastTripOfSchedule { get; set; } = false;

        /// <summary>
        /// Without duplicatedTrip the clone keeps the same trip and times. With it, the first stop
        /// takes departureTime as both arrival and departure when that value is not zero, and every
        /// other stop is shifted by offset.
        /// </summary>
        public GtfsStopTimesEntry Clone(GtfsTripsEntry duplicatedTrip = null, TimeSpan? departureTime = null, TimeSpan? offset = null, bool isFirststop = false)
        {
            GtfsStopTimesEntry clone = new GtfsStopTimesEntry
            {
                BaseArrivalTime = BaseArrivalTime,
                BaseDepartureTime = BaseDepartureTime,
                DropOffType = DropOffType,
                PickupType = PickupType,
                StopHeadsign = StopHeadsign,
                Stop = Stop,
                StopSequence = StopSequence,
                LastTripOfSchedule = LastTripOfSchedule,
                Trip = Trip
            };
            if (duplicatedTrip != null)
            {
                clone.Trip = duplicatedTrip;
                // Example: BaseArrivalTime 08:10 with offset 00:30 gives 08:40; a null base time
                // stays null because lifted addition yields null.
                TimeSpan? arrivalTime = isFirststop && departureTime != TimeSpan.Zero ? departureTime : BaseArrivalTime + (offset ?? TimeSpan.Zero);
                TimeSpan? departTime = isFirststop && departureTime != TimeSpan.Zero ? departureTime : BaseDepartureTime + (offset ?? TimeSpan.Zero);
                clone.BaseArrivalTime = arrivalTime;
                clone.BaseDepartureTime = departTime;
            }
            return clone;
        }
    }

    public class GtfsTimeConverter : ITypeConverter
    {
        public object ConvertFromString(string text, CsvHelper.IReaderRow row, CsvHelper.Configuration.MemberMapData memberMapData)
        {
            return ConvertFromString(text);
        }

        public string ConvertToString(object value, CsvHelper.IWriterRow row, CsvHelper.Configuration.MemberMapData memberMapData)
        {
            TimeSpan? timeSpan = (TimeSpan?)value;
            if (!timeSpan.HasValue)
            {
                return "";
            }
            // Math.Floor of TotalHours keeps hours past a day: 25 h 15 min prints "25:15:00",
            // where the Hours property would print 01.
            return $"{Math.Floor(timeSpan.Value.TotalHours):00}:{timeSpan.Value.Minutes:00}:{timeSpan.Value.Seconds:00}";
        }

        public static TimeSpan? ConvertFromString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            // Expects exactly hours, minutes and seconds separated by colons. "25:15:00" gives
            // 25·3600 + 15·60 = 90900 seconds, a span of one day and 1:15.
            int[] parts = text.Split(':').Select(s => int.Parse(s)).ToArray();
            return TimeSpan.FromSeconds(parts[0] * 60 * 60 + parts[1] * 60 + parts[2]);
        }
    }
}
