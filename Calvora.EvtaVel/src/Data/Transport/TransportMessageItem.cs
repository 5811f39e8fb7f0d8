/*
 * Editable transport message stored in a collection, with per-language content, targets, validity
 * date ranges, a message type and optional colours. GetValidDates picks the date ranges that cover
 * a given moment.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessageItem : BaseEntity, IBaseEntityWithDates
   {
      [CreationDate]
      public DateTimeOffset CreationDate { get; set; }
      [ModificationDate]
      public DateTimeOffset LastUpdate { get; set; }

      /// <summary>
      /// New items start active.
      /// </summary>
      public bool Active { get; set; } = true;
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<TransportMessageItemContent> Content { get; set; } = new List<TransportMessageItemContent>();

      public long TransportMessageCollectionId { get; set; }

      [IgnoreDataMember]
      [RelatedEntity(RelationType.Requirement, "TransportMessageCollectionId")]
      public TransportMessageCollection TransportMessageCollection { get; set; }
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<TransportMessageItemTarget> Targets { get; set; } = new List<TransportMessageItemTarget>();
      [RelatedEntityList(RelationType.Link, "Id")]
      public List<TransportMessageItemDate> Dates { get; set; } = new List<TransportMessageItemDate>();
      public TransportMessageItemType MessageType { get; set; }
      [StringLength(7)]
      public string TextColor { get; set; }
      [StringLength(7)]
      public string BackgroundColor { get; set; }

      /// <summary>
      /// Keeps ranges whose start is missing or at or before now and whose end is missing or after
      /// now, so start is inclusive and end exclusive: start 08:00, end 10:00 matches now 08:00 but
      /// not 10:00. A range with neither bound matches any moment; no dates give an empty list.
      /// </summary>
      public List<TransportMessageItemDate> GetValidDates(DateTime now)
      {
         return Dates.Where(date => (date.StartDate <= now || !date.StartDate.HasValue)
            && (date.EndDate > now || !date.EndDate.HasValue)).ToList();
      }
   }
}
