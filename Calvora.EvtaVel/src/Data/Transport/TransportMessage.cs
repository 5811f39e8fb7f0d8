/*
 * Display-ready transport message carrying multilingual content, colours and lists of affected
 * routes, stops and trips. Computed properties turn those lists into id sequences and
 * comma-separated strings, recomputed on each read.
 */
using Calvora.EvtaVel.Files;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportMessage
	{
      public DateTime? Date { get; set; }
      public List<TransportMessageContent> Content { get; set; } = new List<TransportMessageContent>();
      public string Type { get; set; }
      public string TextColor { get; set; }
      public string BackgroundColor { get; set; }

      public List<TransportMessageRouteInfo> AffectedRoutesList { get; set; } = new List<TransportMessageRouteInfo>();
      public List<TransportMessageStopInfo> AffectedStopsList { get; set; } = new List<TransportMessageStopInfo>();
      public List<TransportMessageTripInfo> AffectedTripsList { get; set; } = new List<TransportMessageTripInfo>();

      /// <summary>
      /// Joins the route ids, e.g. ids A and B give "A, B"; an empty list gives an empty string.
      /// </summary>
      public string AffectedRoutesText
      {
         get
         {
            return String.Join(", ", AffectedRoutes);
         }
      }

      public string AffectedStopsText
      {
         get
         {
            return String.Join(", ", AffectedStops);
         }
      }

      public string AffectedTripsText
      {
         get
         {
            return String.Join(", ", AffectedTrips);
         }
      }

      /// <summary>
      /// Unlike the id texts, entries with a null or empty short name are dropped, so no blank
      /// items or doubled separators appear; stop names and codes follow the same rule.
      /// </summary>
      public string AffectedRoutesShortNames
      {
         get
         {
            return String.Join(", ", AffectedRoutesList.Where(r => !string.IsNullOrEmpty(r.RouteShortName)).Select(r => r.RouteShortName));
         }
      }

      public string AffectedStopsNames
      {
         get
         {
            return String.Join(", ", AffectedStopsList.Where(r => !string.IsNullOrEmpty(r.StopLabel)).Select(s => s.StopLabel));
         }
      }
      public string AffectedStopsCodes
      {
         get
         {
            return String.Join(", ", AffectedStopsList.Where(r => !string.IsNullOrEmpty(r.StopCode)).Select(s => s.StopCode));
         }
      }

      /// <summary>
      /// Deferred projection over the list, so it reflects later changes to AffectedRoutesList;
      /// null ids pass through and join as empty text.
      /// </summary>
      public IEnumerable<string> AffectedRoutes
      {
         get
         {
            return AffectedRoutesList.Select(r => r.RouteId);
         }
      }

      /// <summary>
      /// Same deferred projection for stop ids; AffectedStopsText joins these.
      /// </summary>
      public IEnumerable<string> AffectedStops
      {
         get
         {
            return AffectedStopsList.Select(s => s.StopId);
         }
      }

      public IEnumerable<string> AffectedTrips
      {
         get
         {
            return AffectedTripsList.Select(t => t.TripId);
         }
      }

      /// <summary>
      /// File ids kept out of data-contract serialization.
      /// </summary>
      [IgnoreDataMember]
      public List<long> Files { get; set; } = new List<long>();
	}
}
