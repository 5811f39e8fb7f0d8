/*
 * One target of a display group: a target type plus a value of up to 255 characters, linked back
 * to its group by id.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageDisplayGroupTarget : BaseEntity
   {
      public long TransportMessageDisplayGroupId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageDisplayGroupId")]
      public TransportMessageDisplayGroup TransportMessageDisplayGroup { get; set; }
      /// <summary>
      /// Same enum as TransportMessageItemTarget, so group and item targets share one set of types.
      /// </summary>
      public TransportMessageItemTargetType Type { get; set; }
      [StringLength(255)]
      public string Value { get; set; }

   }
}
