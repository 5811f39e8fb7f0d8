/*
 * Link row joining a message collection to another collection acting as its library; both ends are
 * typed as TransportMessageCollection and only the ids are serialized.
 */
using Calvora.Common;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageCollectionLibrary : LinkBaseEntity
   {
      public long TransportMessageCollectionId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
      public TransportMessageCollection TransportMessageCollection { get; set; }

      public long TransportMessageLibraryId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageLibraryId")]
      public TransportMessageCollection TransportMessageLibrary { get; set; }

      public override object GetIdentifier()
      {
         // Collection id comes first, so A linking B gives a different key than B linking A.
         return $"{TransportMessageCollectionId}_{TransportMessageLibraryId}";
      }
   }
}
