using System;

namespace Calvora.EvtaVel.Data.Parkings
{
    /// <summary>
    /// Data class representing the parking configuration and entry
    /// </summary>
    public class ParkingData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingData"/> class.
        /// </summary>
        public ParkingData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingData"/> class
        /// with the specified parking configuration and entry.
        /// </summary>
        /// <param name="parking">The parking configuration.</param>
        /// <param name="entry">The parking entry (optional).</param>
        public ParkingData(Parking parking, ParkingEntry entry = default)
        {
            ParkingKey = parking.ParkingKey;
            Name = parking.Name;
            Address = parking.Address;
            // With no entry, both place counts and Status fall back to 0, and Timestamp stays
            // null.
            TotalPlaces = entry?.TotalPlaces ?? 0;
            AvailablePlaces = entry?.AvailablePlaces ?? 0;
            Timestamp = entry?.Timestamp;
            Status = (byte)(entry?.Status ?? 0);
            // LastUpdate is whichever is newer: the entry's creation or the parking's own edit. A
            // parking edited at 09:00 with an entry created at 10:05 gives 10:05, while an edit at
            // 11:00 would win instead.
            var lastUpdate = entry != null && entry.CreationDate > parking.LastUpdate
                ? entry.CreationDate
                : parking.LastUpdate;
            // DateTimeOffset.DateTime drops the offset and yields Kind Unspecified, so the two
            // fields hold the same instant as a server-local reading and a UTC reading.
            LastUpdate = lastUpdate.ToLocalTime().DateTime;
            LastUpdateUTC = lastUpdate.ToUniversalTime().DateTime;
        }

        /// <summary>
        /// Gets or sets the parking key.
        /// </summary>
        /// <value>
        /// The parking key.
        /// </value>
        public string ParkingKey { get; set; }

        /// <summary>
        /// Gets or sets the name of the parking.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the address of the parking.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the total number of parking places.
        /// </summary>
        /// <value>
        /// The total places.
        /// </value>
        public int TotalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the number of available parking places.
        /// </summary>
        /// <value>
        /// The available places.
        /// </value>
        public int AvailablePlaces { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the parking entry.
        /// </summary>
        /// <value>
        /// The timestamp.
        /// </value>
        public DateTime? Timestamp { get; set; }
        /// <summary>
        /// Gets or sets the status of the parking entry.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public byte Status { get; set; }

        /// <summary>
        /// Gets or sets the last update time.     
        /// </summary>
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// Gets or sets the last update time in UTC.
        /// </summary>
        public DateTime LastUpdateUTC { get; set; }
    }
}
