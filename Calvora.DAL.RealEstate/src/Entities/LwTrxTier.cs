/*
 * Tier of a board transaction, holding close date, sell price and buying, selling and total
 * commission amounts, and owning the per-agent LwTrxCommission rows.
 */
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class LwTrxTier
    {
        /// <summary>
        /// Starts the commission collection empty so commissions can be added to a new tier without
        /// a null check.
        /// </summary>
        public LwTrxTier()
        {
            LwTrxCommission = new HashSet<LwTrxCommission>();
        }

        public long TierDbId { get; set; }
        public string Id { get; set; }
        public long TransactionId { get; set; }
        public string Name { get; set; }
        public string ClassificationCode { get; set; }
        public string StatusCode { get; set; }
        public string MemberCode { get; set; }
        public DateTime? CloseDate { get; set; }
        public decimal? SellingCommission { get; set; }
        public decimal? BuyingCommission { get; set; }
        public decimal? SellPrice { get; set; }
        /// <summary>
        /// TotalCommission is stored on its own; nothing here derives it from SellingCommission and
        /// BuyingCommission.
        /// </summary>
        public decimal? TotalCommission { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }

        /// <summary>
        /// Parent transaction; TransactionId is a long, matching LwBoardTransaction.TrxId.
        /// </summary>
        public LwBoardTransaction Transaction { get; set; }
        public ICollection<LwTrxCommission> LwTrxCommission { get; set; }
    }
}
