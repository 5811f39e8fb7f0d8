/*
 * Describes a real estate office: address, phones, contacts, its firm and its members, plus a
 * comparer that matches offices by Id. Phone is the only property with logic: it stores the raw
 * value and reformats it on each read, the same way Member formats its phones. Firm and Members
 * carry relation attributes naming the key they link through; both are left out of data contract
 * serialization, and Members also out of XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calvora.Common;
using Calvora.RealEstate.Members;
using Calvora.RealEstate.Transactions;

namespace Calvora.RealEstate.Offices
{
	[CopyRestrictions(CopyRestriction.Never,MappingRestriction.NoRestriction)]
	public class Office : BaseEntity
	{

		public Office() {}

		/// <summary>
		/// Sets only Code; GetIdentifier and OfficeComparer rely on Id, not Code.
		/// </summary>
		public Office(string code)
		{
			Code = code;
		}

        public string RealOfficeId { get; set; }

        public string Telephone1 { get; set; }
        public string Poste1 { get; set; } // Extension
        public string Telephone2 { get; set; }
        public string Poste2 { get; set; } // Extension
        public string CodePostal{ get; set; }
        public string Province { get; set; }
        public string Pays { get; set; }
        public bool NonMLS { get; set; } 
        public string DirecteurCode { get; set; }
        public string Suite { get; set; }
        public string NomRue { get; set; }
        public string NoCivique { get; set; }
        public string City { get; set; }
        public string FirmId { get; set; }
        public DateTime LastModified { get; set; }
        private string m_phone;

		public bool Active { get; set; } = true;

		[System.Runtime.Serialization.IgnoreDataMember]
		[RelatedEntity(RelationType.Single,"FirmId",false,false)]
		public Firms.Firm Firm { get; set; }

		public string Code { get; set; }
		public string Name { get; set; }

		/// <summary>
		/// Stored raw in m_phone and formatted on every get, so the value read back can differ from
		/// the one set.
		/// </summary>
		public string Phone
		{
			get { return FormaterTel(m_phone); }
			set { m_phone = value; }
		}
		public string Fax { get; set; }
        public string ThirdPartyID { get; set; }
        public string Courriel { get; set; }
        public string SiteWeb { get; set; }
        public List<string> BoardMLSIds { get; set; } = new List<string>();

        #region Public Methods
        public override string ToString()
		{
			return Name;
		}
		#endregion

        #region Private Methods
        /// <summary>
        /// Strips parentheses, spaces and hyphens; a 10-character result is regrouped 3-3-4, e.g.
        /// "(514) 555 1234" becomes "514-555-1234". Any other length comes back stripped but
        /// ungrouped, and null becomes an empty string.
        /// </summary>
        private string FormaterTel(string p_Tel)
        {
            if (p_Tel != null)
            {
                p_Tel = p_Tel.Replace("(", "");
                p_Tel = p_Tel.Replace(")", "");
                p_Tel = p_Tel.Replace(" ", "");
                p_Tel = p_Tel.Replace("-", "");
                if (p_Tel.Length == 10)
                {
                    p_Tel = p_Tel.Substring(0, 3) + "-" + p_Tel.Substring(3, 3) + "-" + p_Tel.Substring(6, 4);
                }
                return p_Tel;
            }
            else
            {
                return "";
            }
        }

        #endregion
        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<Member> Members { get; set; } = new List<Member>();

        /// <summary>
        /// Identity is Id, the same key OfficeComparer uses.
        /// </summary>
        public override object GetIdentifier()
        {
	        return Id;
        }
    }

	public class OfficeComparer : IEqualityComparer<Office>
	{
		#region IEqualityComparer<Office> Members

		/// <summary>
		/// Two offices are equal when their Id values are equal, whatever their Code or Name.
		/// </summary>
		public bool Equals(Office item1, Office item2)
		{
			return item1.Id.Equals(item2.Id);
		}

		public int GetHashCode(Office item)
		{
			return item.Id.GetHashCode();
		}

		#endregion
	}
}
