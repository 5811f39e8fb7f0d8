/*
 * Ties a system Member to a commission, its percentage and EndCount; amounts are nullable, so an
 * absent value stays null instead of zero.
 */
using Calvora.RealEstate.Members;

namespace Calvora.RealEstate.Transactions
{
	public class MemberCommission
    {
		public Member Member { get; set; }
		public virtual string AgentId { get; set; }
		public decimal? Commission { get; set; }
		public decimal? CommissionPercentage { get; set; }
		public virtual string End { get; set; }
		public string EndCode { get; set; }
		public decimal? EndCount { get; set; }
		public virtual string Id { get; set; }

    }
}
