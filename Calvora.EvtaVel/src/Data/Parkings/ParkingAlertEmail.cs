using Calvora.Common;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Parkings
{
    /// <summary>
    /// Data access class which represent parking alert emails
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always)]
    public class ParkingAlertEmail : BaseEntity
    {
        /// <summary>
        /// Gets or sets the ID associated with the parking configuration
        /// </summary>
        /// <value>
        /// The parking identifier.
        /// </value>
        public long ParkingId { get; set; }

        /// <summary>
        /// Gets or sets the email address for notifications
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        [StringLength(254)]
        public string Email { get; set; }

        /// <summary>
        /// Navigational property to the parking configuration
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ParkingId))]
        public Parking Parking { get; set; }
    }
}
