/*
 * A flattened transaction row whose agents and buyer are plain name strings, ready for display and
 * sortable by close date.
 */
using System;

namespace Calvora.EvtaVel.Data.RealEstate
{
    public class FlatTransaction : System.IComparable<FlatTransaction>
    {
        public int Num { get; set; }
        public int TransactionSides { get; set; }
        public string TransactionNumber { get; set; }
        public string Address { get; set; }
        public DateTime? OfferDate { get; set; }
        public DateTime? CloseDate { get; set; }
        public decimal Price { get; set; }
        public string SellingAgent { get; set; }
        public string SellingAgent2 { get; set; }
        public string ListingAgent { get; set; }
        public string ListingAgent2 { get; set; }
        public string SaleReferenceAgent { get; set; }
        public string SaleReferenceAgent2 { get; set; }
        public string MortgageReferenceAgent { get; set; }
        public string MortgageReferenceAgent2 { get; set; }
        public string Buyer { get; set; }
        public string Classification { get; set; }
        public string StatusCode { get; set; }

        #region IComparable implementation

        /// <summary>
        /// Compares the other transaction's close date to this one's, which reverses the usual
        /// order, so List.Sort puts the latest close date first. A missing date counts as
        /// DateTime.MinValue and so sorts last. Example: if this closes on day 5 and s on day 9,
        /// the result is positive and this sorts after s.
        /// </summary>
        public int CompareTo(FlatTransaction s)
        {
            return (s.CloseDate ?? DateTime.MinValue).CompareTo(CloseDate ?? DateTime.MinValue);
        }

        #endregion
    }
}
