using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Parkings
{
    /// <summary>
    /// Data access class representing the parking configuration
    /// </summary>
    /// <seealso cref="Calvora.Common.BaseEntity" />
    [CopyRestrictions(CopyRestriction.Always)]
    public class Parking : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// Gets or sets the parking key.
        /// Parking key.
        /// </summary>
        /// <value>
        /// The parking key.
        /// </value>
        [StringLength(50)]
        [CopyAction(CopyAction.NewGuid)]
        public string ParkingKey { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Gets or sets the name.
        /// Name
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(256)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the address.
        /// Address
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        [StringLength(500)]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the expected refresh rate.
        /// Expected Refresh Rate (in seconds)
        /// </summary>
        /// <value>
        /// The expected refresh rate.
        /// </value>
        public int? ExpectedRefreshRate { get; set; }

        /// <summary>
        /// Minutes until an alert message is sent
        /// </summary>
        /// <value>
        /// The minutes until the alert is sent
        /// </value>
        public int MinutesToSendAlert { get; set; }

        /// <summary>
        /// Values in minutes to send a reminder. if 0, there won't be a reminder.
        /// </summary>
        /// <value>
        /// The reminder configuration
        /// </value>
        public int MinutesToSendAlertReminder { get; set; }

        /// <summary>
        /// Gets or sets the telephone.
        /// Telephone
        /// </summary>
        /// <value>
        /// The telephone.
        /// </value>
        [StringLength(20)]
        public string Telephone { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// Email
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        [StringLength(254)]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the contact.
        /// Contact
        /// </summary>
        /// <value>
        /// The contact.
        /// </value>
        [StringLength(255)]
        public string Contact { get; set; }

        /// <summary>
        /// Gets or sets the comments.
        /// Comments
        /// </summary>
        /// <value>
        /// The comments.
        /// </value>
        public string Comments { get; set; }

        /// <summary>
        /// Gets or sets the last alert sent.
        /// </summary>
        /// <value>
        /// The last alert sent.
        /// </value>
        [IgnoreDataMember]
        public DateTimeOffset? LastAlertSent { get; set; }

        /// <summary>
        /// Gets or sets the GPS latitude.
        /// Latitude
        /// </summary>
        /// <value>
        /// The GPS latitude.
        /// </value>
        [Display(Name = "Latitude", ResourceType = typeof(Resources))]
        public decimal? GPSLatitude { get; set; }

        /// <summary>
        /// Gets or sets the GPS longitude.
        /// Longitude
        /// </summary>
        /// <value>
        /// The GPS longitude.
        /// </value>
        [Display(Name = "Longitude", ResourceType = typeof(Resources))]
        public decimal? GPSLongitude { get; set; }

        /// <summary>
        /// Is the parking updates blocked from receiving updates?
        /// </summary>
        /// <value>
        ///   <c>true</c> if blocked; otherwise, <c>false</c>.
        /// </value>
        public bool Blocked { get; set; }

        /// <summary>
        /// Gets or sets the ID of the Account Group associated to the item
        /// </summary>
        /// <value>
        /// The account group identifier.
        /// </value>
        public long AccountGroupId { get; set; }

        /// <summary>
        /// Navigational property to the associated Account Group
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.ParentContainer, nameof(AccountGroupId))]
        public AccountGroup AccountGroup { get; set; }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>
        /// The creation date.
        /// </value>
        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the last update.
        /// </summary>
        /// <value>
        /// The last update.
        /// </value>
        [ModificationDateAttribute]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Does the config is active?
        /// </summary>
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        [IgnoreDataMember]
        public bool Active { get; set; } = true;

#pragma warning disable CA2227
        /// <summary>
        /// Gets or sets the parking alert emails.
        /// </summary>
        /// <value>
        /// The parking alert emails.
        /// </value>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<ParkingAlertEmail> ParkingAlertEmails { get; set; } = new List<ParkingAlertEmail>();

        /// <summary>
        /// Gets or sets the parking entries.
        /// </summary>
        /// <value>
        /// The parking entries.
        /// </value>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        [IgnoreDataMember]
        public List<ParkingEntry> ParkingEntries { get; set; } = new List<ParkingEntry>();
#pragma warning restore CA2227

    }
}
