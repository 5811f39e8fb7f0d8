/*
 * One validity range of a message item; either bound may be null for an open side, as read by
 * TransportMessageItem.GetValidDates.
 */
using Calvora.Common;
using System;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageItemDate : BaseEntity
   {
      public long TransportMessageItemId { get; set; }
      
      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageItemId")]
      public TransportMessageItem TransportMessageItem { get; set; }
      public DateTime? EndDate { get; set; }
      public DateTime? StartDate { get; set; }
   }
}
