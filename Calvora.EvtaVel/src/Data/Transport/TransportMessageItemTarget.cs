/*
 * One target of a message item, pairing a target type with a value of up to 255 characters, linked
 * back to the item by id.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageItemTarget : BaseEntity
   {
      public long TransportMessageItemId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageItemId")]
      public TransportMessageItem TransportMessageItem { get; set; }
      public TransportMessageItemTargetType Type { get; set; }
      [StringLength(255)]
      public string Value { get; set; }
   }
}
