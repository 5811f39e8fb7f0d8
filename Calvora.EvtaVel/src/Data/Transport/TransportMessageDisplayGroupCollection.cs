/*
 * Named set of display groups scoped to a data group; its groups are components and, like the data
 * group navigation, are hidden from serialization.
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
   public class TransportMessageDisplayGroupCollection : BaseEntity, IBaseEntityWithDates
   {
      [CreationDate]
      public DateTimeOffset CreationDate { get; set; }
      [ModificationDate]
      public DateTimeOffset LastUpdate { get; set; }

      /// <summary>
      /// Scoped only by a data group, whereas TransportMessageCollection also requires an account
      /// group.
      /// </summary>
      [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
      public long DataGroupId { get; set; }
      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "DataGroupId")]
      public Calvora.Common.DataGroup DataGroup { get; set; }
      [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
      [StringLength(255)]
      public string Name { get; set; }
      /// <summary>
      /// Groups point back through TransportMessageDisplayGroupCollectionId; since this list is not
      /// serialized, a serialized collection carries no groups.
      /// </summary>
      [IgnoreDataMember]
      [RelatedEntityList(RelationType.Component, "Id")]
      public List<TransportMessageDisplayGroup> Groups { get; set; } = new List<TransportMessageDisplayGroup>();
   }
}
