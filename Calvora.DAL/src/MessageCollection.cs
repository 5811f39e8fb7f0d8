/*
 * Entity for a message collection that may belong to an account group and is tied to a template.
 * It lists the clips that use it and the message items it links to, and its creation and update
 * timestamps carry attributes for the data layer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Calvora.Common;

namespace Calvora.DAL.Entities
{
    /// <summary>
    /// Record of a message campaign used in MessageClip and having
    /// one or more MessageItems as a contents.
    /// </summary>
    public class MessageCollection : NorleTroEntity, INorleTroEntityWithDates
    {

        public MessageCollection()
        {
            // Both collections start empty rather than null, so callers can add to them or
            // enumerate them without null checks.
            MessageClips = new HashSet<MessageClip>();
            MessageItems = new HashSet<MessageItem>();
        }

        public string Name { get; set; }
        
        public long? AccountGroupId { get; set; }

        public byte Generated {  get; set; }
        public long TemplateId { get; set; }

        public long? MappedFrom { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        [RelatedEntity(RelationType.ParentContainer, "AccountGroupId")]
        public GroupAccount AccountGroup { get; set; }
        [RelatedEntity(RelationType.Parent, "TemplateId")]

        public Template Template {  get; set; }


        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<MessageClip> MessageClips { get; set; }
        [RelatedEntityList(RelationType.Link, "Id")]
        public ICollection<MessageItem> MessageItems { get; set; }
    }
}
