/*
 * Adds CSV settings to a data source: a header-row flag and a one-character delimiter, which is a
 * comma by default.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Template
{
    public class TemplateCsvDataSource : TemplateDataSource
    {
        public bool HasHeaders { get; set; }

        [StringLength(1)]
        public string Delimiter { get; set; } = ",";
    }
}
