/*
 * Options for a transactions request: the flags choose which volumes, totals and top-agent results
 * to compute, and the dates bound the data. Flags start false, dates start at
 * DateTimeOffset.MinValue and the day count starts at 7.
 */
using System;

namespace Calvora.EvtaVel.Data.RealEstate
{
    public class TransactionsProviderRequest
    {
        public bool CalculateTransactionVolumes { get; set; } = false;
        public bool GetYTDTotals { get; set; } = false;
        public DateTimeOffset GetTotalsOnlySinceDate { get; set; } = DateTimeOffset.MinValue;
        public bool GetTopAgentYear { get; set; } = false;
        public bool GetTopAgentMonth { get; set; } = false;

        public DateTimeOffset LastTimeStamp { get; set; } = DateTimeOffset.MinValue;

        public const int DEFAULT_NUMBER_OF_TRANSACTION_DAYS = 7;
        public int NumberOfTransactionDays { get; set; } = DEFAULT_NUMBER_OF_TRANSACTION_DAYS;
    }
}
