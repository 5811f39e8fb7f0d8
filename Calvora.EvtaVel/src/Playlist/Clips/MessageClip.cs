/*
 * Defines the clip type that shows messages from one message collection. GetDataAsync keeps the
 * collection's active messages, either all of them or only those picked in MessagesToShow. It
 * copies each kept message's fields into a MessageItemData, turning file fields into file names,
 * and wraps the list in a MessageCollectionData. LastDataUpdate and GetDataAsync read only the
 * MessageCollection navigation property, not MessageCollectionId, so with the collection not
 * loaded they yield MinValue and an empty list. MessageClipItem is the link row that records one
 * picked message.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips.Datasources;
using Calvora.EvtaVel.Template;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [DataProviderInterface(typeof(IMessageClipDataProvider), PlaylistClipSubType.NoSubType, false)]
    [ClipType(PlaylistClipType.Message)]
    public class MessageClip : Clip
    {

       
        /// <summary>
        /// The subtype argument is ignored; only the clip type is compared.
        /// </summary>
        public static bool ValidateType(PlaylistClipType clipType, string clipSubType = null)
        {
            return clipType == PlaylistClipType.Message;
        }
        public override bool UseData => true;
        /// <summary>
        /// Example: collection 7, single slide on, show all off, picked items 3 then 5 gives
        /// "MessageCollection_7_True_False_3_5". Item order follows list order, so reordering the
        /// same items changes the key, and ReadResourceType takes no part in it.
        /// </summary>
        protected override string UniqueIdentifier => $"MessageCollection_{MessageCollectionId}_{PlayAllInASingleSlide}_{DisplayAllCollectionMessages}_{String.Join("_",MessagesToShow.Select(m => m.MessageItemId))}";

        [RelatedEntityList(RelationType.Component, "Id")]
        public List<MessageClipItem> MessagesToShow { get; set; } = new List<MessageClipItem>();
        public MessageClip() : base(PlaylistClipType.Message) { }

        public enum MessageClipReadResourceType { Message, Label }

        /// <summary>
        /// Whether the template reads the messages or their labels.
        /// </summary>
        public MessageClipReadResourceType ReadResourceType { get; set; }
        public MessageClip(PlaylistClipSubType clipSubType) : base(PlaylistClipType.Message, clipSubType) { }
        /// <summary>
        /// Inactive and unpicked messages also count here, so editing a message that GetDataAsync
        /// filters out still moves this value; it is never null despite the nullable type.
        /// </summary>
        public override DateTimeOffset? LastDataUpdate
        {
            get
            {
                DateTimeOffset lastUpdate = DateTimeOffset.MinValue;
                if (MessageCollection != null)
                {
                    if (MessageCollection.LastUpdate > lastUpdate)
                        lastUpdate = MessageCollection.LastUpdate;
                    foreach (MessageItem msg in MessageCollection.Messages)
                    {
                        if (msg.LastUpdate > lastUpdate)
                            lastUpdate = msg.LastUpdate;
                    }

                }


                return lastUpdate;
            }
        }

        public bool PlayAllInASingleSlide {get; set;}
        
        /// <summary>
        /// When DisplayAllCollectionMessages is true, GetDataAsync ignores MessagesToShow entirely.
        /// </summary>
        public long MessageCollectionId { get; set; } = 0;

        public bool DisplayAllCollectionMessages { get; set; }

		/// <summary>
		/// Builds a new list on every read, so adding to the returned list leaves MessagesToShow
		/// unchanged.
		/// </summary>
		[Obsolete]
        public List<long> MessageClipItems { get => MessagesToShow.Select(m => m.MessageItemId).ToList(); }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "MessageCollectionId")]
        public MessageCollection MessageCollection { get; set; }

        public override Dictionary<string, string> DataUniqueIdentifiers => new Dictionary<string, string> { { "items", UniqueIdentifier } };
        public async override Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            MessageCollectionData result;
            MessageListItem data = new MessageListItem();

            // A null collection, null messages or an empty list all fall through to an empty
            // result that is still wrapped and returned.
            if (MessageCollection?.Messages?.Any() == true)
            {
                // Inactive messages are dropped even when every collection message is to be shown;
                // the check against MessagesToShow scans that list once per message.
                foreach (var item in MessageCollection.Messages.Where(m => (DisplayAllCollectionMessages || MessagesToShow.Any(mi => mi.MessageItemId == m.Id)) && m.Active))
                {
                    var msgItemData = new MessageItemData();
                    msgItemData.Active = item.Active;
                    msgItemData.Id = item.Id;
                    msgItemData.Title = item.Title;

                    // Messages marked to always show keep the item's default start and end dates,
                    // so no date window is passed on for them.
                    if (item.AlwaysShow == false)
                    {
                        msgItemData.IncludeItemStartDate = item.StartDate;
                        msgItemData.IncludeItemEndDate = item.EndDate;
                    }

                    foreach (var fieldItem in item.Fields)
                    {
                        // Value precedence: the loaded File's real file name, else a name fetched
                        // from the provider by FileId, else the raw field Value; each lookup is
                        // awaited in turn, one field at a time.
                        msgItemData.Structure.Add(fieldItem.Definition.Name, fieldItem.File != null ? fieldItem.File.RealFileName : fieldItem.FileId != null ? await filenameProvider.GetFilenameByIdAsync(fieldItem.FileId.Value).ConfigureAwait(false) : fieldItem.Value);

                        // Records each file id once per message, including ids whose File was
                        // already loaded.
                        if (fieldItem.FileId!=null && !msgItemData.Files.Contains(fieldItem.FileId.Value) )
                            msgItemData.Files.Add(fieldItem.FileId.Value);
                    }

                    data._Message.Add(msgItemData);
                }
            }

            result = new MessageCollectionData(this, data);

            return result;
        }

        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            IDictionary<string, ICollection<object>> entityUsage = base.GetEntitiesInUse();
            
            // Null-conditional comparison is false when no collection is loaded, so only a
            // positive template id of a loaded collection is reported.
            if(MessageCollection?.TemplateId > 0)
            {
                AddEntityUsage(entityUsage, typeof(TemplateDefinition).FullName, MessageCollection.TemplateId);
            }
            return entityUsage;
        }
    }

    /// <summary>
    /// Link row tying one MessageItem to one MessageClip, in the order kept by MessagesToShow.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Always, MappingRestriction.NoRestriction)]
    public class MessageClipItem : BaseEntity
    {
        
        [RelatedEntity(RelationType.Parent, "MessageClipId")]
        [IgnoreDataMember]
        public MessageClip MessageClip { get; set; }

        public long MessageClipId { get; set; }

        public long MessageItemId { get; set; }

        
        [RelatedEntity(RelationType.Parent,"MessageItemId")]
        [IgnoreDataMember]
        public MessageItem MessageItem { get; set; }


    }
}
