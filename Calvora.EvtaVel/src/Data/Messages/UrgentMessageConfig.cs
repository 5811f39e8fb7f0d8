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
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Clip = Calvora.EvtaVel.Playlist.Clips.Clip;

namespace Calvora.EvtaVel.Data.Messages
{
    /// <summary>
    /// Urgent message clip configuration which will be shown between any other clip
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always)]
    public class UrgentMessageConfig : BaseEntity, IBaseEntityWithDates, IEntityWithFonts, IEntitySoftDelete
    {
        /// <summary>
        /// Gets or sets the urgent message field.
        /// </summary>
        /// <value>
        /// The urgent message field.
        /// </value>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<UrgentMessageField> UrgentMessageField { get; set; } = new List<UrgentMessageField>();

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
        /// Gets or sets a value indicating whether this <see cref="UrgentMessageConfig"/> is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if active; otherwise, <c>false</c>.
        /// </value>
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="UrgentMessageConfig"/> is a default message
        /// </summary>
        /// <value>
        ///   <c>true</c> if default message; otherwise, <c>false</c>.
        /// </value>
        public bool DefaultMessage { get; set; }

        /// <summary>
        /// Gets or sets the last date the message was active in any screen
        /// </summary>
        /// <value>
        /// The last active date.
        /// </value>
        public DateTimeOffset LastActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this message is temporary
        /// </summary>
        /// <value>
        ///   <c>true</c> if temporary message; otherwise, <c>false</c>.
        /// </value>
        public bool Temporary { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [StringLength(100)]
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the template identifier.
        /// </summary>
        /// <value>
        /// The template identifier.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the display identifier.
        /// </summary>
        /// <value>
        /// The display identifier.
        /// </value>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        public long DisplayId { get; set; }

        /// <summary>
        /// Gets or sets the template.
        /// </summary>
        /// <value>
        /// The template.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
        public TemplateDefinition Template { get; set; }

        /// <summary>
        /// Gets or sets the display.
        /// </summary>
        /// <value>
        /// The display.
        /// </value>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(DisplayId))]
        public DisplayDefinition Display { get; set; }

        /// <inheritdoc />
        public bool ContainFonts => UrgentMessageConfigFontFamilies.Count > 0;

        /// <summary>
        /// Urgent message unique identifier
        /// </summary>
        public string UniqueIdentifier => $"UrgentMessage_{Id}";

        /// <summary>
        /// Gets the data with properties converted to string to simplify processing
        /// </summary>
        /// <param name="filenameProvider">The filename provider.</param>
        /// <returns></returns>
        public async Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            // The result always wraps exactly one message item built from this configuration.
            var messageList = new MessageListItem();

            // Active is forced to true whatever this configuration's own Active flag holds. The
            // item carries the configuration's Id, and its Name as the title.
            MessageItemData messageItem = new()
            {
                Active = true,
                Id = Id,
                Title = Name,
            };

            foreach (var field in UrgentMessageField)
            {
                // Each field's value resolves in this order: the loaded File's real file name,
                // then a lookup by FileId through the provider, then the raw Value. Definition
                // must be loaded, since its Name is the key. The lookups run one after another,
                // awaited per field.
                messageItem.Structure.Add(field.Definition.Name, field.File is not null ? field.File.RealFileName :
                    (field.FileId.HasValue ? await filenameProvider.GetFilenameByIdAsync(field.FileId.Value).ConfigureAwait(false) : field.Value));

                // Each file id is listed once. Two fields pointing at file 42 add 42 a single
                // time.
                if (field.FileId.HasValue && !messageItem.Files.Contains(field.FileId.Value))
                {
                    messageItem.Files.Add(field.FileId.Value);
                }
            }

            messageList._Message.Add(messageItem);

            return new MessageCollectionData(this, messageList);
        }

        /// <summary>
        /// Gets the entities in use. All of them are in use
        /// </summary>
        /// <returns></returns>
        public IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            var list = new Dictionary<string, ICollection<object>>();

            // The template is always recorded by id, even when the Template navigation is not
            // loaded.
            Clip.AddEntityUsage(list, typeof(TemplateDefinition).FullName!, TemplateId);
            // Template files are added only when Template is loaded; otherwise they go unrecorded.
            Template?.Files.ForEach(f =>
                Clip.AddEntityUsage(list, typeof(Calvora.EvtaVel.Files.File).FullName!, f.FileId)
            );

            // Fields without a FileId add nothing, and the File navigation is not consulted here.
            foreach (var field in UrgentMessageField.Where(f => f.FileId.HasValue))
            {
                // The filter above guarantees that FileId has a value here.
                Clip.AddEntityUsage(list, typeof(Calvora.EvtaVel.Files.File).FullName!, field.FileId!.Value);
            }

            // Neither DisplayId nor the font families are added to this usage map.
            return list;
        }
        /// <summary>
        /// Gets the urgent message configuration font families.
        /// </summary>
        /// <value>
        /// The urgent message configuration font families.
        /// </value>
        [RelatedEntityList(RelationType.Component, nameof(Id))]
        public List<UrgentMessageConfigFontFamily> UrgentMessageConfigFontFamilies { get; set; } = new List<UrgentMessageConfigFontFamily>();

    }

}
