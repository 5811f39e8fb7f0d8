/*
 * One key/value setting stored for a data provider configuration and linked by DataProviderId. The
 * back-reference is left out of JSON, so serializing a value does not pull in its parent.
 */
using Calvora.Common;
using Newtonsoft.Json;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Represents a data provider configuration's value.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public class DataProviderConfigurationValue : BaseEntity
    {
        public long DataProviderId { get; set; }
        [JsonIgnore]
        [RelatedEntity(RelationType.Requirement, "DataProviderId")]
        public DataProviderConfiguration? DataProvider { get; set; }
        public string? Key { get; set; }
        public string? Value { get; set; }
    }
}
