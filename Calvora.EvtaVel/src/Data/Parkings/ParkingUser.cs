using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Parkings
{
    /// <summary>
    /// Parking User
    /// </summary>
    /// <seealso cref="Calvora.Common.BaseEntity" />
    [CopyRestrictions(CopyRestriction.Never)]
    public class ParkingUser : BaseEntity, IBaseEntityWithDates
    {
        //#Nota: La BD PERMITE que haya 2 usuarios con el mismo login.
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [StringLength(500)]
        public string Description { get; set; }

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
        /// Gets or sets the parkings.
        /// </summary>
        /// <value>
        /// The parkings.
        /// </value>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<ParkingUserParking> Parkings { get; set; }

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
    }
}
