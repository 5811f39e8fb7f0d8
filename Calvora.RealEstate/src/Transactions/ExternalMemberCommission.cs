/*
 * Pairs an external agent with an optional commission amount and its EndCode.
 */
namespace Calvora.RealEstate.Transactions
{
	public class ExternalMemberCommission
	{
		public string Id { get; set; }
		public string EndCode { get; set; }
		public decimal? Commission { get; set; }
		public ExternalMember ExternalMember { get; set; }

    }
}
