/*
 * Maps one frequency row: a trip repeated every HeadwaySecs seconds between StartTime and EndTime,
 * which are read through GtfsTimeConverter so hours past 24 parse.
 */
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using Calvora.EvtaVel.Transit;
using System;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsFrequenciesEntry
    {
        [Name("trip_id")]
        public string TripId { get; set; }

        [Name("start_time")]
        [TypeConverter(typeof(GtfsTimeConverter))]
        public TimeSpan StartTime { get; set; }

        [Name("end_time")]
        [TypeConverter(typeof(GtfsTimeConverter))]
        public TimeSpan EndTime { get; set; }

        /// <summary>
        /// Seconds between successive departures of the trip.
        /// </summary>
        [Name("headway_secs")]
        public int HeadwaySecs { get; set; }

        /// <summary>
        /// Used when the cell is empty.
        /// </summary>
        [Name("exact_times")]
        [Default(ExactTimes.Schedule)]
        public ExactTimes ExactTimes { get; set; }
    }
}
