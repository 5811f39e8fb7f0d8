/*
 * Holds the settings for one cache put: the destination plus an optional modification date,
 * version and time to live.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Caching
{
    public class CachingOptions
    {
        public CachingDestination Destination { get; set; }
        public DateTimeOffset? LastModificationDate { get; set; }
        public string Version { get; set; }
        public TimeSpan? TimeToLive { get; set; }

        public CachingOptions(CachingDestination destination)
        {
            Destination = destination;
        }

        public CachingOptions(CachingDestination destination, DateTimeOffset? lastModificationDate) : this(destination)
        {
            LastModificationDate = lastModificationDate;
        }

        /// <summary>
        /// No constructor sets both Version and TimeToLive, so assign the other property after
        /// construction. A call with only a destination and a date resolves to the two-argument
        /// constructor.
        /// </summary>
        public CachingOptions(CachingDestination destination, DateTimeOffset? lastModificationDate, TimeSpan? timeToLive = default) : this(destination)
        {
            LastModificationDate = lastModificationDate;
            TimeToLive = timeToLive;
        }

        public CachingOptions(CachingDestination destination, DateTimeOffset? lastModificationDate, string version) : this(destination, lastModificationDate)
        {
            Version = version;
        }
    }
}
