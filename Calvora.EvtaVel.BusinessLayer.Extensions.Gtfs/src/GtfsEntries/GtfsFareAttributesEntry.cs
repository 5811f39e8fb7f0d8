/*
 * Maps one fare attributes row from CSV, with the transfers column read through
 * GtfsTransfersConverter so an empty cell becomes Transfers.Unlimited.
 */
using CsvHelper.Configuration.Attributes;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Gtfs.GtfsEntries
{
    public class GtfsFareAttributesEntry
    {
        [Name("fare_id")]
        public string FareId { get; set; }

        [Name("price")]
        public double Price { get; set; }

        [Name("currency_type")]
        public string CurrencyType { get; set; }

        [Name("payment_method")]
        public PaymentMethod PaymentMethod { get; set; }

        [Name("transfers")]
        [TypeConverter(typeof(GtfsTransfersConverter))]
        public Transfers Transfers { get; set; }

        /// <summary>
        /// Nullable, so an empty cell yields null rather than zero.
        /// </summary>
        [Name("transfer_duration")]
        public int? TransferDuration { get; set; }
    }
}
