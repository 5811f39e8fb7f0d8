/*
 * One row of a GTFS translations.txt file, read by CsvHelper through the column name on each
 * property. Every field is kept as nullable text, and nothing here parses or checks it.
 */
using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public class GtfsTranslationsEntry
{
    [Name("table_name")]
    public string? TableName { get; set; }
    [Name("field_name")]
    public string? FieldName { get; set; }
    [Name("language")]
    public string? Language { get; set; }
    [Name("translation")]
    public string? Translation { get; set; }
    [Name("record_id")]
    public string? RecordId { get; set; }
    [Name("record_sub_id")]
    public string? RecordSubId { get; set; }
    [Name("field_value")]
    public string? FieldValue { get; set; }
}
