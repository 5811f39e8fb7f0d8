/*
 * One row of a GTFS transfers.txt file, mapped by CsvHelper through the column names; the minimum
 * transfer time is kept as text.
 */
using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries;

public class GtfsTransfersEntry
{
    [Name("from_stop_id")]
    public int FromStopId { get; set; }
    [Name("to_stop_id")]
    public int ToStopId { get; set; }
    [Name("transfer_type")]
    public int TransferType { get; set; }
    [Name("min_transfer_time")]
    public string? MinTransferTime { get; set; }
}
