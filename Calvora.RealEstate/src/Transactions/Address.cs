/*
 * Plain postal address with both display names and codes for country, province and address type,
 * plus up to four free-form lines.
 */
using System;

namespace Calvora.RealEstate.Transactions
{
	public class Address
	{
		public string City { get; set; }
		public string Country { get; set; }
		public string CountryCode { get; set; }
		public string Line1 { get; set; }
		public string Line2 { get; set; }
		public string Line3 { get; set; }
		public string Line4 { get; set; }
		public string PostalCode { get; set; }
		public string Province { get; set; }
		public string ProvinceCode { get; set; }
		public string Type { get; set; }
		public string TypeCode { get; set; }

	}
}
