using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Parkings
{
    /// <summary>
    /// Link between a parking user and a parking
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public class ParkingUserParking : LinkBaseEntity
    {

        /// <summary>
        /// Gets or sets the parking user identifier.
        /// </summary>
        /// <value>
        /// The parking user identifier.
        /// </value>
        public long ParkingUserId { get; set; }

        /// <summary>
        /// Gets or sets the parking identifier.
        /// </summary>
        /// <value>
        /// The parking identifier.
        /// </value>
        public long ParkingId { get; set; }

        /// <summary>
        /// Gets or sets the parking user.
        /// </summary>
        /// <value>
        /// The parking user.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ParkingUserId))]
        public ParkingUser ParkingUser { get; set; }

        /// <summary>
        /// Gets or sets the parking.
        /// </summary>
        /// <value>
        /// The parking.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ParkingId))]
        public Parking Parking { get; set; }

        /// <inheritdoc/>
        public override object GetIdentifier()
        {
            // The link has no identity of its own; the user-parking pair is its key. User 12 with
            // parking 7 gives "12_7", and the underscore keeps pairs such as 1/27 and 12/7 apart.
            return $"{ParkingUserId}_{ParkingId}";
        }
    }
}
