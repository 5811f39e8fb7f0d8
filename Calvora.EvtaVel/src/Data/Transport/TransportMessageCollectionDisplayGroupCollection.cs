/*
 * Link row joining a transport message collection to a display-group collection; both navigation
 * properties are left out of serialization, so only the ids travel.
 */
using Calvora.Common;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageCollectionDisplayGroupCollection : LinkBaseEntity
   {
      public long TransportMessageCollectionId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
      public TransportMessageCollection TransportMessageCollection { get; set; }

      public long TransportMessageDisplayGroupCollectionId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageDisplayGroupCollectionId")]
      public TransportMessageDisplayGroupCollection TransportMessageDisplayGroupCollection { get; set; }

      public override object GetIdentifier()
      {
         // Composite identifier, e.g. 3_8 for collection 3 and display-group collection 8.
         return $"{TransportMessageCollectionId}_{TransportMessageDisplayGroupCollectionId}";
      }
   }
}
