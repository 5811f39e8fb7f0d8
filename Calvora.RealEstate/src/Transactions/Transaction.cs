/*
 * Carries one real estate transaction as a flat record: classification, dates, property address,
 * sale price, client contacts, up to two members in each agent role, and its tiers of commissions.
 * It has no behaviour; nullable dates and amounts let an absent value stay null, and the lists
 * start null, so readers must check before iterating.
 */
using System;
using System.Collections.Generic;
using Calvora.Common;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Members;

namespace Calvora.RealEstate.Transactions
{
	public class Transaction
	{
		#region Properties

		public virtual string Class { get; set; }
		public string ClassCode { get; set; }
		public string Classification { get; set; }
		public string ClassificationCode { get; set; }
		public decimal? ClassificationEndCount { get; set; }
		public List<ClientContact> ClientContacts { get; set; }
		public DateTime? CloseDate { get; set; }
		public DateTime? EntryDate { get; set; }
        public virtual string Id { get; set; }
		public string MLSNumber { get; set; }
		public string Number { get; set; }
		public DateTime? OfferDate { get; set; }
		public string PropertyType { get; set; }
		public string PropertyTypeId { get; set; }
		public decimal? SellPrice { get; set; }
		public virtual string Status { get; set; }
		public string StatusCode { get; set; }
		public bool ImportDone { get; set; }
		public bool HasUnapprovedConditions { get; set; }
		public TransactionStatusEnum TransactionStatus { get; set; }

		#region Prop

		/// <summary>
		/// Sides is the only non-nullable decimal here, so an unset value reads as zero rather than
		/// null.
		/// </summary>
		public decimal Sides { get; set; }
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
		/// <summary>
		/// Each agent role has a first and second slot, each holding a full Member rather than only
		/// a code.
		/// </summary>
		public Member SellingAgent { get; set; }
        public Member SellingAgent2 { get; set; }
        public Member ListingAgent { get; set; }
        public Member ListingAgent2 { get; set; }
        public Member SaleReferenceAgent { get; set; }
        public Member SaleReferenceAgent2 { get; set; }
        public Member MortgageReferenceAgent { get; set; }
        public Member MortgageReferenceAgent2 { get; set; }

        #endregion
        public List<Tier> Tiers { get; set; }

        /// <summary>
        /// These timestamps keep their offset, unlike the DateTime fields above.
        /// </summary>
        public DateTimeOffset? CreatedTimestamp { get; set; }
        public DateTimeOffset? ModifiedTimestamp { get; set; }
        public DateTimeOffset? TransactionChangedTimestamp { get; set; }

        #endregion

    }
}
