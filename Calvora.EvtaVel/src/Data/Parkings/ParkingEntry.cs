using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Parkings
{
    /// <summary>
    /// Data access object representing the parking entries sent by MQTT protocol
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always)]
    public class ParkingEntry : BaseEntity
    {
        /// <summary>
        /// Gets or sets the ID of the related Parking configuration
        /// </summary>
        /// <value>
        /// The parking identifier.
        /// </value>
        public long ParkingId { get; set; }

        /// <summary>
        /// Gets or sets the total places.
        /// </summary>
        /// <value>
        /// The total places.
        /// </value>
        public int TotalPlaces { get; set; }

        /// <summary>
        /// Gets or sets the available places.
        /// </summary>
        /// <value>
        /// The available places.
        /// </value>
        public int AvailablePlaces { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public ParkingStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the date of the entry. It will be assigned upon server reception if not provided by client.
        /// </summary>
        /// <value>
        /// The timestamp.
        /// </value>
        public DateTime Timestamp { get; set; } = DateTime.Now;

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>
        /// The creation date.
        /// </value>
        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Gets or sets the parking user identifier. No has sentido a nivel de base de datos, pero sí a nivel de DAL y de funcionamiento.
        /// </summary>
        /// <value>
        /// The parking user identifier.
        /// </value>
        [IgnoreDataMember]
        public long ParkingUserId { get; set; }

        /// <summary>
        /// Gets or sets the parking configuration.
        /// </summary>
        /// <value>
        /// The parking.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ParkingId))]
        public Parking Parking { get; set; }

        /// <summary>
        /// Gets or sets the parking user.
        /// </summary>
        /// <value>
        /// The parking user.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ParkingUserId), false, true)]
        public ParkingUser ParkingUser { get; set; }
    }
}
