/*
 * Models an office row with address, phones, status flags and timestamps, and links it to a firm
 * through FirmeCode, to a data provider through ProviderId, and to groups, listings and members
 * through collections. The constructor fills those three collections with empty sets, so a new
 * instance can take rows at once without a null check. GetIdentifier gives the base class the
 * office Code as its identity.
 */
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Bureaux: DataBaseEntity<SyneRioDataContext>, IRealEstateEntity
    {
        public Bureaux()
        {
            GroupesBureaux = new HashSet<GroupesBureaux>();
            Inscriptions = new HashSet<Inscriptions>();
            Membres = new HashSet<Membres>();
        }

        public string Code { get; set; }
        public string FirmeCode { get; set; }
        public string NomLegal { get; set; }
        public string NoCivique { get; set; }
        public string NomRue { get; set; }
        public string Bureau { get; set; }
        public string Municipalite { get; set; }
        public string Province { get; set; }
        public string CodePostal { get; set; }
        public string Telephone1 { get; set; }        
        /// <summary>
        /// Poste1 and Poste2 are nullable integers paired with Telephone1 and Telephone2; the fax
        /// number has no such companion field.
        /// </summary>
        public int? Poste1 { get; set; }
        public string Telephone2 { get; set; }        
        public int? Poste2 { get; set; }
        public string TelephoneFax { get; set; }        
        public string Courriel { get; set; }        
        public string SiteWeb { get; set; }        
        public string DirecteurCode { get; set; }
        public int? TemplateId { get; set; }
        /// <summary>
        /// Actif and NonMls are nullable integers rather than bools, so null, zero and other values
        /// must each be handled.
        /// </summary>
        public int? Actif { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }
        public int? NonMls { get; set; }
        public string Pays { get; set; }
        public long? ProviderId { get; set; }
        public Firmes FirmeCodeNavigation { get; set; }
        public Dataproviders Provider { get; set; }
        public ICollection<GroupesBureaux> GroupesBureaux { get; set; }
        public ICollection<Inscriptions> Inscriptions { get; set; }
        public ICollection<Membres> Membres { get; set; }

        /// <summary>
        /// Returns Code unchanged, so a null Code yields a null identifier and two offices sharing
        /// a Code share one identifier.
        /// </summary>
        public override object GetIdentifier()
        {
            return Code;
        }
    }
}
