/*
 * Announces that entities changed in three ways. The first gives a name and identifier, optionally
 * with a parent, acting identity, serialized content, state and last-update time. The second
 * passes the entity itself, and the third sends a batch of update objects.
 */
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Identities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public interface IUpdateNotifierService
    {
        Task UpdateEntityAsync(string entityName, object entityIdentifier);
        Task UpdateEntityAsync(string entityName, object entityIdentifier, string parentName = null, object parentIdentifier = null, IEvvavioIdentity identity = null, string serializedContent = null, EntityState entityState = default, DateTimeOffset? lastUpdate = default);
        Task UpdateEntityByReferenceAsync(IBaseEntity entity, IEvvavioIdentity identity = null);
        Task UpdateEntitiesListAsync(IEnumerable<UpdateObject> list, IEvvavioIdentity identity = null);
    }
}
