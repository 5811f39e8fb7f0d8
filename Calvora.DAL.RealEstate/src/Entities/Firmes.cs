/*
 * Models a brokerage firm keyed by Code, with certificate data, contact fields, timestamps and a
 * link to its data provider. The constructor creates empty sets for its offices and group links,
 * so both start non-null. GetIdentifier reports Code to the base class, so a null Code gives a
 * null identity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Firmes: DataBaseEntity<SyneRioDataContext>, IRealEstateEntity
    {
        public Firmes()
        {
            Bureaux = new HashSet<Bureaux>();
            GroupesFirmes = new HashSet<GroupesFirmes>();
        }

        public string Code { get; set; }
        public string NomLegal { get; set; }
        public string NoCertificat { get; set; }
        public string TypeCertificat { get; set; }
        public string BanniereCode { get; set; }
        public string FirmePrincipale { get; set; }
        public string CourtierCode { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }
        public long? ProviderId { get; set; }
        /// <summary>
        /// ProviderAccountIdxId is a nullable int here, while GroupesIdx holds a non-nullable int
        /// under the same name.
        /// </summary>
        public int? ProviderAccountIdxId { get; set; }
        public DateTime? LonewolfLastApicall { get; set; }
        /// <summary>
        /// These StringLength attributes cap the phone number at 15 characters and the email and
        /// website at 150 for data-annotation validation.
        /// </summary>
        [StringLength(15)]
        public string PhoneNumber { get; set; }
        [StringLength(150)]
        public string Email { get; set; }
        [StringLength(150)]
        public string WebSite { get; set; }
        public Dataproviders Provider { get; set; }
        public ICollection<Bureaux> Bureaux { get; set; }
        public ICollection<GroupesFirmes> GroupesFirmes { get; set; }

        public override object GetIdentifier()
        {
            return Code;
        }
    }
}
