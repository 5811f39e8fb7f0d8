/*
 * Base for transport data that refuses construction unless the runtime type derives from the
 * generic TransportData, and reports an empty set of entities in use.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.Data.Transport
{
   public abstract class BaseTransportData : BaseDatasourceData
   {
      public BaseTransportData()
      {
         // The check runs on the concrete runtime type, so it guards every subclass constructor,
         // which calls this one first.
         if (!ReflectionUtils.TypeIsAssignableFrom(typeof(TransportData<,,,>), GetType()))
         {
            throw new System.InvalidOperationException("BaseTransportData must be derived by TransportData");
         }
      }

      public DataGatheringType DataGatheringType { get; set; }

      public override System.Collections.Generic.IDictionary<string, System.Collections.Generic.ICollection<object>> GetEntitiesInUse()
      {
         return new System.Collections.Generic.Dictionary<string, System.Collections.Generic.ICollection<object>>();
      }
   }
}
