using System;

namespace Calvora.EvtaVel.Transit
{
    /// <summary>
    /// One GTFS import of a data provider as the transit service lists it
    /// (Imports/GetImportsForDataProviders): its data and validity ranges and its zip's ETag.
    /// </summary>
    public class ImportInfo
    {
        public int Id { get; set; }
        public Guid? UniqueIdentifier { get; set; }
        public int DataProviderId { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DataFrom { get; set; }
        public DateTime? DataTo { get; set; }
        public DateTime? ValidFrom { get; set; }
        public DateTime? ValidTo { get; set; }
        public string ETag { get; set; }
    }
}
