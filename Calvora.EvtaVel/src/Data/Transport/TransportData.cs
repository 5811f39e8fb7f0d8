/*
 * Generic transport payload holding routes, trips, service disruptions and messages, with its type
 * arguments checked at construction and its unique identifier taken from the owning clip. The base
 * constructor's check runs first, then this constructor stores the clip and rejects route,
 * disruption and trip types not based on their generic data classes; MessageType is not checked.
 */
using Calvora.Common;
using Calvora.EvtaVel.Playlist.Clips;
using System.Linq;

namespace Calvora.EvtaVel.Data.Transport
{
   public abstract class TransportData<RouteType, TripType, ServiceDisruptionType, MessageType> : BaseTransportData
   {
      public System.Collections.Generic.List<RouteType> Routes { get; set; } = new System.Collections.Generic.List<RouteType>();
      public System.Collections.Generic.List<TripType> Trips { get; set; } = new System.Collections.Generic.List<TripType>();
      public System.Collections.Generic.List<ServiceDisruptionType> ServiceDisruptions { get; set; } = new System.Collections.Generic.List<ServiceDisruptionType>();
      public System.Collections.Generic.List<MessageType> Messages { get; set; } = new System.Collections.Generic.List<MessageType>();

      /// <summary>
      /// Used only to derive UniqueIdentifier.
      /// </summary>
      private TransportClip clip;

      public TransportData(TransportClip clip)
      {
         this.clip = clip;

         if (!ReflectionUtils.TypeIsAssignableFrom(typeof(RouteData<,>), typeof(RouteType)))
         {
            throw new System.InvalidOperationException("RouteType must be based on RouteData");
         }

         if (!ReflectionUtils.TypeIsAssignableFrom(typeof(ServiceDisruption<,>), typeof(ServiceDisruptionType)))
         {
            throw new System.InvalidOperationException("ServiceDisruptionType must be based on ServiceDisruption");
         }

         if (!ReflectionUtils.TypeIsAssignableFrom(typeof(TripData<,>), typeof(TripType)))
         {
            throw new System.InvalidOperationException("TripType must be based on TripData");
         }
      }

      public override string UniqueIdentifier
      {
         get
         {
            // Takes the value of the clip's first identifier entry; a null clip or an empty
            // identifier set makes this getter throw.
            return clip.DataUniqueIdentifiers.First().Value;
         }
      }
   }
}
