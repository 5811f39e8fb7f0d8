/*
 * Stores one postal address for a contact. It is keyed by a long Id and tied to the contact by the
 * string ContactId. It holds up to four free-form lines and both the name and the code of the
 * country and of the province.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.RealEstate.Entities
{
    public class ClientContactAddresses
    {

        public long Id { get; set; }
        public string ContactId { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string Province { get; set; }
        public string ProvinceCode { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string Line4 { get; set; }
    }
}
