/*
 * Carries the message list shown by a message clip. It is built either from a message clip or from
 * an urgent message config, and each constructor sets only its own source id, leaving the other at
 * zero. GetEntitiesInUse, UniqueIdentifierPrefix and UniqueIdentifier branch on which id is
 * positive. The messages in the list supply both the file ids reported as in use and the
 * DataIdentifier.
 */
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Template;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.Playlist.Clips.Datasources
{
    public class MessageCollectionData : BaseDatasourceData
    {
        /// <summary>
        /// Set only by the clip constructor. When it is present, UniqueIdentifier is taken from the
        /// clip's first data unique identifier instead of the computed prefix form.
        /// </summary>
        private readonly MessageClip clip;

        public MessageListItem MessageList { get; set; } = new MessageListItem();

        public MessageCollectionData(UrgentMessageConfig urgentMessageConfig, MessageListItem messageList) 
        {
            this.UrgentMessageId = urgentMessageConfig.Id;
            this.GroupName = urgentMessageConfig.Name;
            this.LastUpdate = urgentMessageConfig.LastUpdate;
            this.MessageList = messageList;
        }
        public MessageCollectionData(MessageClip clip, MessageListItem messageList)
        {
            this.clip = clip;
            this.MessageCollectionId = clip.MessageCollectionId;
            // GroupName stays null when the clip's MessageCollection navigation is not loaded.
            this.GroupName = clip.MessageCollection?.Name;
            // Requires the clip's LastDataUpdate to have a value; reading .Value on a null
            // nullable throws InvalidOperationException.
            this.LastUpdate = clip.LastDataUpdate.Value;
            this.MessageList = messageList;
        }
        public long MessageCollectionId { get; set; }
        public long UrgentMessageId { get; set; }
        public string GroupName { get; set; }

        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            var list = new Dictionary<string, ICollection<object>>();
            // Individual messages are registered as MessageItem usages only on the collection
            // path. Urgent-message data reports just the config id plus the file ids.
            if (this.MessageCollectionId > 0)
            {
                AddEntityUsage(list, typeof(MessageCollection).FullName, this.MessageCollectionId);
                this.MessageList?._Message.ForEach(e => AddEntityUsage(list, typeof(MessageItem).FullName, e.Id));
            }
            if (this.UrgentMessageId > 0)
            {
                AddEntityUsage(list, typeof(UrgentMessageConfig).FullName, this.UrgentMessageId);
            }
            // File ids from every message are reported on both paths. They are passed to
            // AddEntityUsage one by one as they occur, with no de-duplication here.
            foreach (var fileId in this.MessageList?._Message.SelectMany(m => m.Files) ?? Enumerable.Empty<long>())
            {
                AddEntityUsage(list, typeof(Files.File).FullName, fileId);
            }

            return list;
        }

        /// <summary>
        /// Example: collection id 12 gives "MessageCollection_12". Collection id 0 with urgent id 5
        /// gives "UrgentMessage_5". When both ids are zero, UniqueIdentifier produces "NoData_0".
        /// </summary>
        protected virtual string UniqueIdentifierPrefix => this.MessageCollectionId > 0 ? "MessageCollection" : this.UrgentMessageId != 0 ? "UrgentMessage" : "NoData";
        public override string UniqueIdentifier => this.clip?.DataUniqueIdentifiers.Values.First() ?? $"{this.UniqueIdentifierPrefix}_{(this.MessageCollectionId > 0 ? this.MessageCollectionId : this.UrgentMessageId)}";
        /// <summary>
        /// Example: messages with ids 7, 3 and 9 give "3,7,9". Reordering the list leaves the value
        /// unchanged, but adding or removing a message changes it.
        /// </summary>
        public override string DataIdentifier => String.Join(",", this.MessageList?._Message.OrderBy(m => m.Id).Select(m => m.Id) ?? Enumerable.Empty<long>());
    }

    public class MessageListItem
    {
        public List<MessageItemData> _Message = new List<MessageItemData>();
    }

    public class MessageItemData
    {
        public bool Active { get; set; }

        /// <summary>
        /// Null dates are left out of the JSON output instead of being written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? IncludeItemStartDate
        {
            get; set;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? IncludeItemEndDate
        {
            get; set;
        }

        [System.ComponentModel.DataAnnotations.Key]
        public long Id { get; set; }
        public string Title { get; set; }
        public Dictionary<string, string> Structure { get; set; } = new Dictionary<string, string>();
        public List<long> Files { get; set; } = new List<long>();
    }
}
