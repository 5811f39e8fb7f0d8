using Calvora.Common;
using Calvora.Common.Fonts;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Clips.Datasources;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Clip = Calvora.EvtaVel.Playlist.Clips.Clip;

namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Individual message item
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always, MappingRestriction = MappingRestriction.NoRestriction)]
    public class MessageItem : BaseEntity, IBaseEntityWithDates, IEntityWithFonts, IEntityWithActivation
    {
        /// <summary>
        /// Primitive to establish the maximum number of days that a non-active message should wait before being reactivated
        /// </summary>
        public const int ACTIVE_DAYS_LIMIT = 7;

        /// <summary>
        /// Gets or sets the fields.
        /// </summary>
        /// <value>
        /// The fields.
        /// </value>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<MessageField> Fields { get; set; } = new List<MessageField>();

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
        /// Gets or sets the end date.
        /// </summary>
        /// <value>
        /// The end date.
        /// </value>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Gets or sets the start date.
        /// </summary>
        /// <value>
        /// The start date.
        /// </value>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(100)]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        public int Order { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageItem"/> class.
        /// </summary>
        public MessageItem()
        {
        }

        /// <summary>
        /// Gets or sets the message collection identifier.
        /// </summary>
        /// <value>
        /// The message collection identifier.
        /// </value>
        public long MessageCollectionId { get; set; }

        /// <summary>
        /// Gets or sets the message collection.
        /// </summary>
        /// <value>
        /// The message collection.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(MessageCollectionId))]
        public MessageCollection MessageCollection { get; set; }


        /// <inheritdoc />
        public bool ContainFonts => MessageItemFontFamilies.Count > 0;

        /// <inheritdoc />
        [IgnoreDataMember]
        public bool IsActive
        {
            // Only two things make a message inactive: Active set to false, or an EndDate older
            // than the cutoff while AlwaysShow is false. StartDate is never checked, so a start in
            // the future still counts as active.
            get
            {
                // The cutoff is seven days before the current UTC instant. Comparing EndDate with
                // it converts EndDate implicitly: a Utc kind is read with offset zero, and a Local
                // or Unspecified kind with the server's offset. With AlwaysShow false, an EndDate
                // eight days ago makes the message inactive, while one six days ago keeps it
                // active.
                var ActiveDaysFallBackLimit = DateTimeOffset.UtcNow.AddDays(-ACTIVE_DAYS_LIMIT);

                // Remember that Active message might use always show, start, end or all to evaluate the status.

                bool isActive;

                // Check if available
                if (!Active)
                {
                    // A false Active wins over AlwaysShow and over any dates.
                    isActive = false;
                }
                // Check end date, only if available and always show IS FALSE
                else
                if (AlwaysShow is false && EndDate is not null && EndDate < ActiveDaysFallBackLimit)
                {
                    // #Nota: Remember, since EndDate and StartDate is "one value" DateTime and the limit is Datetimeoffset, we need to have a fallback limt

                    isActive = false;
                }
                else
                {
                    // By default, everything is good. Message is Active
                    isActive = true;
                }

                // A null EndDate never deactivates, so an open-ended message stays active until
                // Active is cleared.
                return isActive;
            }
        }


        /// <summary>
        /// Property wich indicates if the message is availabe or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public bool Active { get; set; } = true;

        /// <summary>
        /// Property wich indicates if the message must be always show always in the display or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public bool AlwaysShow { get; set; } = true;

        /// <summary>
        /// Gets or sets the message item font families.
        /// </summary>
        /// <value>
        /// The message item font families.
        /// </value>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<MessageItemFontFamily> MessageItemFontFamilies { get; set; } = new List<MessageItemFontFamily>();
    }
}
