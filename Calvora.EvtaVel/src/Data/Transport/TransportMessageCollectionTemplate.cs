/*
 * Link row attaching a template definition to a message collection as a preview template;
 * navigations are not serialized.
 */
using Calvora.Common;
using Calvora.EvtaVel.Template;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageCollectionTemplate : LinkBaseEntity
   {
      public long TransportMessageCollectionId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
      public TransportMessageCollection TransportMessageCollection { get; set; }

      public long TemplateId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TemplateId")]
      public TemplateDefinition Template { get; set; }

      public override object GetIdentifier()
      {
         // Yields collection id, underscore, template id, e.g. 4_20.
         return $"{TransportMessageCollectionId}_{TemplateId}";
      }
   }
}
