/*
 * Board transaction record in a chain of four entities: an LwClientCodeTransactions owns many
 * LwBoardTransaction rows, each of which owns LwTrxTier rows, which in turn own LwTrxCommission
 * rows. Each child points back to its parent both by a long property and by a navigation
 * reference.
 */
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class LwBoardTransaction
    {
        /// <summary>
        /// Starts the tier collection empty rather than null, so tiers can be added to a new
        /// instance directly; the public setter can still replace it.
        /// </summary>
        public LwBoardTransaction()
        {
            LwTrxTier = new HashSet<LwTrxTier>();
        }

        public long TrxId { get; set; }
        public long ClientCodeId { get; set; }
        public string Id { get; set; }
        public string Number { get; set; }
        public string Mlsnumber { get; set; }
        public string PropertyTypeId { get; set; }
        public string ClassificationCode { get; set; }
        public string ClassCode { get; set; }
        public string StatusCode { get; set; }
        public DateTime? EntryDate { get; set; }
        public DateTime? CloseDate { get; set; }
        public DateTime? OfferDate { get; set; }
        public decimal? SellPrice { get; set; }
        public string Mlsaddress { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string Province { get; set; }
        public string ProvinceCode { get; set; }
        public string StreetDirection { get; set; }
        public string StreetName { get; set; }
        public string StreetNumber { get; set; }
        public string Unit { get; set; }
        public string Classification { get; set; }
        public decimal? ClassificationEndCount { get; set; }
        /// <summary>
        /// TransactionStatus is a required byte, while HasUnapprovedConditions is a nullable byte,
        /// so an unset flag stays distinct from zero.
        /// </summary>
        public byte TransactionStatus { get; set; }
        public byte? HasUnapprovedConditions { get; set; }

        /// <summary>
        /// Parent client code record; ClientCodeId is a long, matching the long Id of
        /// LwClientCodeTransactions.
        /// </summary>
        public LwClientCodeTransactions ClientCode { get; set; }
        public ICollection<LwTrxTier> LwTrxTier { get; set; }
    }
}
