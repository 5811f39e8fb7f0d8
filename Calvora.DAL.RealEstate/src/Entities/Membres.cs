/*
 * Member entity with contact, certificate, photo and profile fields, tied to an office through
 * BurCode, to a data provider, to group memberships and to listings. It meets IRealEstateEntity
 * through ProviderId, DateUpdate and DateCreate, and its identifier is the member Code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.DAL.RealEstate;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Membres : DataBaseEntity<SyneRioDataContext>, IRealEstateEntity
    {
        /// <summary>
        /// Both collections start empty so group links and listings can be added to a new member
        /// without null checks.
        /// </summary>
        public Membres()
        {
            GroupesMembres = new HashSet<GroupesMembres>();
            Inscriptions = new HashSet<Inscriptions>();
        }

        public string Code { get; set; }

        public string BurCode { get; set; }

        public string NoCertificat { get; set; }

        public string TypeCertificat { get; set; }

        public string Nom { get; set; }

        public string Prenom { get; set; }

        public string TitreProfessionnel { get; set; }

        public string Sexe { get; set; }

        public string Telephone1 { get; set; }

        public string Telephone2 { get; set; }

        public string TelephoneFax { get; set; }

        public string Courriel { get; set; }

        public string SiteWeb { get; set; }

        public string NomFichierPhoto { get; set; }

        public string CodeLangue { get; set; }

        public string PhotoUrl { get; set; }

        /// <summary>
        /// Four nullable timestamps are kept; only DateUpdate and DateCreate belong to
        /// IRealEstateEntity.
        /// </summary>
        public DateTime? DateModification { get; set; }

        public DateTime? DateUpdate { get; set; }

        public DateTime? DateModifEnr { get; set; }

        public DateTime? DateCreate { get; set; }

        public int? GroupeId { get; set; }

        /// <summary>
        /// Actif, NonMls, Vedette, Garde and Presence are nullable ints, so each can be unset as
        /// well as zero or nonzero.
        /// </summary>
        public int? Actif { get; set; }

        public string CrcPhoto { get; set; }

        public int? NonMls { get; set; }

        public int? Vedette { get; set; }

        public int? Garde { get; set; }

        public int? Presence { get; set; }

        public string SubFolder { get; set; }

        public long? ProviderId { get; set; }

        public string ThirdPartyId { get; set; }

        public byte? PhotoOverride { get; set; }

        public byte? AlwaysShow { get; set; }

        public string Twitter { get; set; }

        /// <summary>
        /// The date column type keeps only the day in the database, so any time of day on the value
        /// is lost when stored; HireDate below works the same way.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? BirthDate { get; set; }

        [Column(TypeName = "date")]
        public DateTime? HireDate { get; set; }

        public string DescriptionEn { get; set; }

        public string DescriptionFr { get; set; }

        /// <summary>
        /// StringLength caps these values for validation and schema: 30 characters for Instagram
        /// and 255 for ProviderCode.
        /// </summary>
        [StringLength(30)]
        public string Instagram { get; set; }

        [StringLength(255)]
        public string ProviderCode { get; set; }

        public Bureaux BurCodeNavigation { get; set; }
        public Dataproviders Provider { get; set; }
        public ICollection<GroupesMembres> GroupesMembres { get; set; }
        public ICollection<Inscriptions> Inscriptions { get; set; }

        /// <summary>
        /// Single presence record for this member, the counterpart of MembrePresence.Membre.
        /// </summary>
        public MembrePresence MembrePresence { get; set; }

        /// <summary>
        /// Returns Code alone, so two members with the same Code share one identifier.
        /// </summary>
        public override object GetIdentifier()
        {
            return Code;
        }
    }
}
