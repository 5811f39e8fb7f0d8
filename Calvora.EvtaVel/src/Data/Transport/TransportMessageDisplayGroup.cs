/*
 * Named display group inside a display-group collection, holding a list of targets and
 * attribute-marked creation and modification dates.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageDisplayGroup : BaseEntity, IBaseEntityWithDates
   {
      [CreationDate]
      public DateTimeOffset CreationDate { get; set; }
      [ModificationDate]
      public DateTimeOffset LastUpdate { get; set; }

      /// <summary>
      /// Targets are link rows, each carrying a target type and a value of up to 255 characters.
      /// </summary>
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<TransportMessageDisplayGroupTarget> Targets { get; set; } = new List<TransportMessageDisplayGroupTarget>();
      /// <summary>
      /// The parent collection holds its groups as components; this id ties each group back to its
      /// parent.
      /// </summary>
      [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
      public long TransportMessageDisplayGroupCollectionId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageDisplayGroupCollectionId")]
      public TransportMessageDisplayGroupCollection TransportMessageDisplayGroupCollection { get; set; }
      /// <summary>
      /// Required and limited to 255 characters, the same limit as the parent collection's name.
      /// </summary>
      [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
      [StringLength(255)]
      public string Name { get; set; }
   }
}
