/*
 * Holds one client contact of a transaction: names in several forms, gender and contact type each
 * as name and code, and a list of addresses that starts null.
 */
using System.Collections.Generic;

namespace Calvora.RealEstate.Transactions
{
	public class ClientContact
    {
		public List<Address> Addresses { get; set; }
		public string FirstName { get; set; }
		public string FormerName { get; set; }
		/// <summary>
		/// Gender and Id are virtual so a derived class can override them.
		/// </summary>
		public virtual string Gender { get; set; }
		public string GenderCode { get; set; }
		public virtual string Id { get; set; }
		public string LastName { get; set; }
		public string LegalName { get; set; }
		public string MarketingName { get; set; }
		public string MiddleName { get; set; }
		public string NickName { get; set; }
		public string Title { get; set; }
		public string ContactTypeCode { get; set; }
		public string ContactTypeName { get; set; }
		public string ContactTypeCategory { get; set; }
	}
}
