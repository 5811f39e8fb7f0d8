/*
 * Commission share of one agent within a transaction tier, with amount, percentage and end count
 * held as nullable decimals.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class LwTrxCommission
    {
        public long ComDbId { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// TierId is a long, as is LwTrxTier.TierDbId, while both classes also carry a separate
        /// string Id.
        /// </summary>
        public long TierId { get; set; }
        public string AgentId { get; set; }
        public string AgentFirstName { get; set; }
        public string AgentLastName { get; set; }
        public decimal? Commission { get; set; }
        public decimal? CommissionPercentage { get; set; }
        public string EndCode { get; set; }
        public decimal? EndCount { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateCreate { get; set; }
        public DateTime? DateModifEnr { get; set; }

        public LwTrxTier Tier { get; set; }
    }
}
