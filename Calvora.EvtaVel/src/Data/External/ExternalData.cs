using System.Collections.Generic;
using Calvora.EvtaVel.Playlist.Clips;

namespace Calvora.EvtaVel.Data.External
{
    /// <summary>
    /// Data read from an external source (XML, JSON, CSV, Excel), named after the template data
    /// source it fills.
    /// </summary>
    public abstract class ExternalData : BaseDatasourceData, IDatasourceDataWithStatus
    {
        private string uniqueIdentifier;

        public string Name { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// The linked file the data was read from, when there is one.
        /// </summary>
        public long? FileId { get; set; }

        public DataSourceStatus Status { get; set; }

        public override string UniqueIdentifier => uniqueIdentifier;

        public void SetUniqueIdentifier(string identifier)
        {
            uniqueIdentifier = identifier;
        }

        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            var entities = new Dictionary<string, ICollection<object>>();
            if (FileId.HasValue)
            {
                Clip.AddEntityUsage(entities, typeof(Files.File).FullName, FileId.Value);
            }
            return entities;
        }
    }
}
