/*
 * Entity name and id pair; BaseEntityName is left out of JSON when null.
 */
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Data
{
    public class EntityNameWithId
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string? BaseEntityName { get; set; }
        public string? EntityName { get; set; }
        public object? EntityId { get; set; }
    }
}
