/*
 * Represents a firm record whose identity is the inherited Id: GetIdentifier returns it,
 * FirmComparer compares on it, and the Offices list is declared as a component relation keyed on
 * "Id". The second constructor sets only Code, and ToString shows Name.
 */
using Calvora.Common;
using Calvora.RealEstate.Offices;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Calvora.RealEstate.Firms
{
    [CopyRestrictions(CopyRestriction.Never)]
    public class Firm : BaseEntity
    {
        public int IdxId { get; set; }

        [XmlIgnore]
        public string RealFirmId { get; set; }
        public string NoCertificat { get; set; }

        [XmlIgnore]
        public string TypeCertificat { get; set; } = "";

        [XmlIgnore]
        public string CourtierCode { get; set; } = "";

        /// <summary>
        /// Offices is left out of both XML and data-contract output, so a serialized firm carries
        /// none of its offices.
        /// </summary>
        [IgnoreDataMember]
        [XmlIgnore]
        [RelatedEntityList(RelationType.Component, "Id")]
        public List<Office> Offices { get; set; } = new List<Office>();

        [XmlIgnore]
        public string PrincipalFirmId { get; set; } = "";
        public string Name { get; set; } = "";
        public System.DateTime LastUpdated { get; set; }

        public string Code { get; set; }

        public int ProviderId { get; set; }

        public Firm()
        {
        }

        public Firm(string code)
        {
            this.Code = code;
        }

        public override string ToString()
        {
            return this.Name;
        }

        public override object GetIdentifier()
        {
            return this.Id;
        }
    }
}
