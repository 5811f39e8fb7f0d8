/*
 * Generic trip record whose id and route types are chosen by the caller, holding arrival time,
 * delay, live flag, destination and platform details.
 */
using System;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TripData<IdType, RouteType>
   {
      public string DateTimeFormat { get; set; }
      public IdType Id { get; set; }
      public RouteType Route { get; set; }
      public int TimeToArrive { get; set; }
      public DateTime ArrivalDateTime { get; set; }
      public string ArrivalTime
      {
         get
         {
            // Falls back to HH:mm when no format is set, e.g. 14:05; formatting uses the current
            // culture.
            return ArrivalDateTime.ToString(DateTimeFormat ?? "HH:mm");
         }
      }

      public int ArrivalDelay { get; set; }
      public bool IsLive { get; set; }
      public string Destination { get; set; }
      public string Headsign { get; set; }
      public bool LastTripOfSchedule { get; set; }
      public string Platform { get; set; }
      public string RouteLabel { get; set; }
   }
}
