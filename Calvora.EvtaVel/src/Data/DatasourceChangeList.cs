/*
 * Nested description of datasource changes: a named datasource holds changes, and each change
 * names a main data node and an identifier node.
 */
using System.Collections.Generic;

namespace Calvora.EvtaVel.Data
{
    public class DatasourceChangeList
    {
        public string? DatasourceName { get; set; }
        public ICollection<DatasourceChange>? Changes { get; set; }
    }

    public class DatasourceChange
    {
        public string? MainDataNode { get; set; }
        public string? IdentifierNode { get; set; }
        public ICollection<DatasourceElementChange>? Elements { get; set; }
    }

    public class DatasourceElementChange
    {
        /// <summary>
        /// Value of the identifier node that selects the element whose node/value pairs change.
        /// </summary>
        public string? IdentifierValue { get; set; }
        public ICollection<DatasourceElementValueChange>? Values { get; set; }
    }

    public class DatasourceElementValueChange
    {
        public string? Node { get; set; }
        public string? Value { get; set; }
    }
}
