using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data
{
    /// <summary>
    /// Represents an empty external datasource data.
    /// </summary>
    public class EmptyExternalDatasourceData : External.ExternalData
    {
        /// <summary>
        /// Keeps the fixed "Empty" marker out of data-contract serialization.
        /// </summary>
        [IgnoreDataMember]
        public override string DataIdentifier => "Empty";
    }
}
