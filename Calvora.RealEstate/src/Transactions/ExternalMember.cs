/*
 * Names an agent outside the system; FullName is computed and discards any assigned value.
 */
namespace Calvora.RealEstate.Transactions
{
	public class ExternalMember
	{
		public string Id { get; set; }
		public string FirstName{ get; set; }
		public string LastName{ get; set; }
		public string FullName { get { return string.Format("{0} {1}", this.FirstName, this.LastName); } set { } }
	}
}
