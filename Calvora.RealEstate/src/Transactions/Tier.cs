/*
 * Groups one tier of a transaction: its commissions for members and for external agents, close
 * date, status and price figures. Every amount is nullable and both commission lists start null.
 */
using System;
using System.Collections.Generic;
using Calvora.RealEstate.Listings;

namespace Calvora.RealEstate.Transactions
{
	public class Tier
    {

		public List<MemberCommission> MemberCommissions { get; set; }
		public decimal? BuyingCommission { get; set; }
		public string Classification { get; set; }
		public string ClassificationId { get; set; }
		public DateTime? CloseDate { get; set; }
		public List<ExternalMemberCommission> ExternalAgentCommissions { get; set; }
		public virtual string Id { get; set; }
		public string Name { get; set; }
		public decimal? SellingCommission { get; set; }
		public decimal? SellPrice { get; set; }
		public virtual string Status { get; set; }
		public string StatusCode { get; set; }
		public decimal? TotalCommission { get; set; }
		
    }
}
