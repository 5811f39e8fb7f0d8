/*
 * Persisted, named collection of transport messages owned by an account group and a data group,
 * with creation and modification stamps marked by attributes. Messages are components of the
 * collection, while display-group collections, message libraries, preview templates and
 * data-provider configurations attach through link rows. TransportMessageLibrary reuses the same
 * shape as a derived type with no extra members.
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
   public class TransportMessageCollection : BaseEntity, IBaseEntityWithDates
   {
      [CreationDate]
      public DateTimeOffset CreationDate { get; set; }
      [ModificationDate]
      public DateTimeOffset LastUpdate { get; set; }

      [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
      public long AccountGroupId { get; set; }
      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "AccountGroupId")]
      public Calvora.Common.AccountGroup AccountGroup { get; set; }

      [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
      public long DataGroupId { get; set; }
      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "DataGroupId")]
      public Calvora.Common.DataGroup DataGroup { get; set; }

      [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
      [StringLength(100)]
      public string Name { get; set; }
      /// <summary>
      /// Starts as an empty list on a new instance, so callers can add codes without a null check.
      /// </summary>
      public List<string> LanguagesCodes { get; set; } = new List<string>();
      public bool EnableColorPickers { get; set; }
      /// <summary>
      /// A plain flag; nothing in this class ties it to the TransportMessageLibrary subtype.
      /// </summary>
      public bool IsLibrary { get; set; }

      /// <summary>
      /// Component relation: message items belong to this collection and are left out of
      /// serialization, unlike the link lists below, which are serialized.
      /// </summary>
      [IgnoreDataMember]
      [RelatedEntityList(RelationType.Component, "Id")]
      public List<TransportMessageItem> Messages { get; set; } = new List<TransportMessageItem>();
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<TransportMessageCollectionDisplayGroupCollection> DisplayGroupCollections { get; set; } = new List<TransportMessageCollectionDisplayGroupCollection>();
      /// <summary>
      /// Link rows pointing at other collections used as libraries; in
      /// TransportMessageCollectionLibrary both ends are collections.
      /// </summary>
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<TransportMessageCollectionLibrary> MessageLibraries { get; set; } = new List<TransportMessageCollectionLibrary>();
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<TransportMessageCollectionTemplate> PreviewTemplates { get; set; } = new List<TransportMessageCollectionTemplate>();
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<DataProviderConfigurationTransportMessageCollection> DataProviderConfigurationTransportMessageCollections { get; set; } = new List<DataProviderConfigurationTransportMessageCollection>();
   }

   public class TransportMessageLibrary : TransportMessageCollection
   {

   }
}
