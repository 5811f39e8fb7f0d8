using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Data loaded for a clip or a component, keyed by UniqueIdentifier.
    /// </summary>
    public interface IDatasourceData
    {
        string UniqueIdentifier { get; }

        string DataIdentifier { get; }

        DateTimeOffset LastUpdate { get; }

        IDictionary<string, ICollection<object>> GetEntitiesInUse();
    }
}
