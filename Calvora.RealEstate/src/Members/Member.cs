using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Calvora.Common;
using Calvora.RealEstate.Listings;
using Calvora.RealEstate.Offices;
using Calvora.RealEstate.Transactions;

namespace Calvora.RealEstate.Members
{
    /// <summary>
    /// Identity here is Code, not Id: GetIdentifier and MemberComparer both use it. The constructor
    /// and the default give "", so members built without a code all share the same identity.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class Member : BaseEntity
    {
        #region Membres

        [XmlIgnore]
        public string AlternativeId { get; set; }

        /// <summary>
        /// Sert à l'importateur. Est utilisé comme étape de l'importation pour les alternativeId
        /// </summary>
        public bool ImportDone { get; set; }

        /// <summary>
        /// Nom du sous-dossier utilisé pour l'affichage des images.
        /// </summary>
        public string SubFolder { get; set; }

        /// <summary>
        /// Starts as an empty list; no check enforces one entry per year and month.
        /// </summary>
        public List<MemberTotalSales> TotalSales { get; set; } = new();

        /// <summary>
        /// Type de certificat
        /// </summary>
        public string TypeCertificat { get; set; }

        /// <summary>
        /// Slogan identification (brand)
        /// </summary>
        public string Slogan { get; set; } = "";


        public string Description { get; set; } = "";

        /// <summary>
        /// Code système du membre (Tous les membres génèrent un code complètement différent selon le code du type de certifcat du membre)
        /// Il n'y a pas de manière simple de savoir quel membre est un agent, courtier, courrtier-ainvestisseur.
        /// </summary>
        public string Code { get; set; } = "";

        /// <summary>
        /// Indicateur de la présence du membre au système.
        /// </summary>
        public int Presence { get; set; } = 0;

        /// <summary>
        /// Vedette permet de mettre un membre en vedette.
        /// </summary>
        public int Vedette { get; set; } = 0;

        /// <summary>
        /// Prénom de l'Agent
        /// </summary>
        public string FirstName { get; set; } = "";
        /// <summary>
        /// Nom de l'Agent
        /// </summary>
        public string LastName { get; set; } = "";
        /// <summary>
        /// Télécopieur
        /// </summary>
        public string Fax { get; set; } = "";
        /// <summary>
        /// Titre de l'Agent. Utilisé pour l'anglais.
        /// </summary>
        public string TitleEn
        {
            // Returns empty while ShowAgentTitle is off, but the stored value is kept and shows
            // again once the switch is turned back on.
            get
            {
                if (!ShowAgentTitle)
                    return string.Empty;

                return m_titleEn;
            }
            set
            {
                m_titleEn = value;
            }
        }
        /// <summary>
        /// Id Supplémentaire de l'agent.
        /// </summary>
        public string ThirdPartyID { get; set; }
        /// <summary>
        /// Chemin de la photo
        /// </summary>
        public string PicturePath { get; set; } = "";
        /// <summary>
        /// Identifiant de l'office du membre
        /// </summary>
        public string OfficeId { get; set; }
        /// <summary>
        /// Adresse URL du membre
        /// </summary>
        public string Url { get; set; } = "";

        /// <summary>
        /// The display switches below are not serialized. The getters they gate are, so a
        /// serialized member carries whatever those getters return under the current switches. For
        /// example, with ShowAgentEmail off, Email is written as empty.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        public bool ShowAgentPictures { get; set; } = true;
        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        public bool ShowAgentPhone { get; set; } = true;
        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        public bool ShowAgentEmail { get; set; } = true;
        [System.Runtime.Serialization.IgnoreDataMember]
        [XmlIgnore]
        public bool ShowAgentTitle { get; set; } = true;

        /// <summary>
        /// Chemin de la photo au complet (Contient la structure de Repertoire)
        /// </summary>
        public string FullPicturePath
        {
            // Gated the same way as Title: an empty result may only mean pictures are hidden.
            get
            {
                if(!ShowAgentPictures)
                return string.Empty;
                 return m_fullPicturePath;
            }
            set { m_fullPicturePath = value; }
        }

        public string PhotoURL { get; set; }
        public string PhotoOriginalURL { get; set; }

        /// <summary>
        /// ExtraField1 est un champ de libre utilisation pour les clients. Il permet de spécifier des valeurs facultative pour le membres.
        /// </summary>
        public string ExtraField1 { get; set; }

        /// <summary>
        /// Office auquel le membre est attaché
        /// </summary>
        [RelatedEntity(RelationType.Single, "OfficeId", false,false)]
        public Office Office { get; set; }

        /// <summary>
        /// Transactions du membre
        /// </summary>
        [XmlIgnore]
        public List<Transaction> Transactions
        {
            // Starts as an empty list; assigning null replaces it, and readers then see null.
            get { return m_transactions; }
            set { m_transactions = value; }
        }

        /// <summary>
        /// Derived from the name parts; the empty setter keeps it a read/write property for
        /// serializers, and values read back are dropped.
        /// </summary>
        public string FullName { get { return string.Format("{0} {1}", this.FirstName, this.LastName); } set { } }

        [XmlIgnore]
        [IgnoreDataMember]
        public List<Listing> Inscriptions { get; set; } = new List<Listing>();
        /// <summary>
        /// Titre de l'Agent
        /// </summary>
        public string Title
        {
            get { return ShowAgentTitle ? m_title : string.Empty; }
            set { m_title = value; }
        }
        /// <summary>
        /// Adresse Email
        /// </summary>
        public string Email
        {
            get { return ShowAgentEmail ? m_email : string.Empty; }
            set { m_email = value; }
        }

        public string Twitter { get; set; }

        /// <summary>
        /// Numéro de téléphone principal privilégié (Utilisation du numéro 2 plutôt que du 1)
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public bool UseSecondaryPhone { get; set; } = false;

        /// <summary>
        /// Numéro de téléphone du membre (selon la fonction)
        /// </summary>
        public string Phone
        {
            // Precedence is hidden first, then UseSecondaryPhone. When that flag is set, Phone2 is
            // returned even if it is empty; it never falls back to Phone1.
            get
            {
                if (!ShowAgentPhone)
                    return string.Empty;

                if(UseSecondaryPhone)
                    return Phone2;

                return Phone1; 
            }
            // Assignments are dropped. Set Phone1 or Phone2 instead.
            set { }
        }

        /// <summary>
        /// Get-only. It can be set only by the two-argument constructor and is otherwise always "".
        /// </summary>
        public string ACAIQLicence { get; } = "";

        /// <summary>
        /// Numéro de téléphone 1
        /// </summary>
        public string Phone1
        {
            // Formatted on each read, e.g. "514 555-1234" reads as "514-555-1234". A null stored
            // value reads as "".
            get { return FormaterTel(m_phone1); }
            set { m_phone1 = value; }
        }
        /// <summary>
        /// Numéro de téléphone 2
        /// </summary>
        public string Phone2
        {
            get { return FormaterTel(m_phone2); }
            set { m_phone2 = value; }
        }
        /// <summary>
        /// Dernière modification du membre
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        /// Dates de dernières mises à jours de la presence en ligne
        /// </summary>
        public DateTime LastUpdatedPresence { get; set; }
        /// <summary>
        /// Date de création du membre
        /// </summary>
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// Détermine si le membre fait partie de ceux cachés par l'extra membre
        /// </summary>
        public bool Filtered { get; set; }
        /// <summary>
        /// Dernière inscriptions au total
        /// </summary>
        public DernieresInscriptions DernieresInscriptions { get; set; } = new DernieresInscriptions();

        public bool Active { get; set; } = true;
        public bool NonMls { get; set; } = false;

        [XmlIgnore]
        private List<Transaction> m_transactions = new List<Transaction>();
        private List<Listing> m_derniereInscriptions = new List<Listing>();

        #endregion

        #region Private fields

        /// <summary>
        /// These start empty, so the gated getters return "" rather than null until null is
        /// assigned explicitly.
        /// </summary>
        private string m_title = "";
        private string m_email = "";
        private string m_phone1 = "";
        private string m_phone2 = "";
        private string m_fullPicturePath = "";
        private string m_titleEn = "";

        #endregion

        public Member() { }

        public Member(string code, string acaiqLicence)
        {
            Code = code;
            this.ACAIQLicence = acaiqLicence;
        }

        #region Public Methods

        public override string ToString()
        {
            return this.FullName;
        }
        /// <summary>
        /// Same rules as Office.FormaterTel. Only a ten-character result is regrouped: "555-1234"
        /// gives "5551234", while "(450)5551234" gives "450-555-1234".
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

        public override object GetIdentifier()
        {
            return Code;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public Member Clone()
        {
	        // Shallow copy. The lists, Office and DernieresInscriptions are shared with the
	        // original, so changing them on the clone changes both.
	        return (Member) this.MemberwiseClone();
        }
        #endregion
    }

    /// <summary>
    /// Equality and hash use Code alone, compared by ordinal and case-sensitive rules. Both members
    /// and their Code must be non-null.
    /// </summary>
    public class MemberComparer : IEqualityComparer<Member>
    {
        #region IEqualityComparer<Member> Members

        public bool Equals(Member item1, Member item2)
        {
            return item1.Code.Equals(item2.Code);
        }

        public int GetHashCode(Member item)
        {
            return item.Code.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Total des ventes d'un membre pour une période (année et mois).
    /// </summary>
    public sealed class MemberTotalSales
    {
        /// <summary>
        /// Neither Year nor Month is range-checked here.
        /// </summary>
        public int Year { get; set; }
        public int Month { get; set; }
        public decimal PeriodTotal { get; set; }
    }
}
