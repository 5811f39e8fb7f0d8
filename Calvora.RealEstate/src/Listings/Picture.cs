using System;
using System.Xml.Serialization;
using Calvora.Common;

namespace Calvora.RealEstate.Listings
{
    /// <summary>
     /// Cette classe représente toutes les informations relatives d'une image d'inscription.
     /// </summary>
    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public sealed class Picture : BaseEntity
    {
        #region Constructeurs
        public Picture() { }

        /// <summary>
        /// Sets only the sequence number; NoInscription must be set too before GetIdentifier gives
        /// a distinct key.
        /// </summary>
        public Picture(int p_sequenceNumber)
        {
            SequenceNumber = p_sequenceNumber;
        }
        #endregion

        #region Membres

        /// <summary>
        /// Sous-répertoire utilisé dans l'importation.
        /// </summary>
        [XmlIgnore]
        public string SubFolder
        {
            get; set;
        } = "";

        /// <summary>
        /// Numéro d'inscription de l'image (L'image appartient donc à l'inscription correspondante)
        /// </summary>
        public string NoInscription { get; set; }

        /// <summary>
        /// Numéro de version de l'inscription de l'image.
        /// </summary>
        [XmlIgnore]
        public string NoVersion { get; set; } = "";
        /// <summary>
        /// Url de l'image de l'inscription
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// URL de l'image Originale
        /// </summary>
        public string OriginalUrl { get; set; }

        /// <summary>
        /// Code de la pièce pour les filtres
        /// </summary>
        [XmlIgnore]
        public string RoomCode
        {
            get; set;
        } = "";
        /// <summary>
        /// Description française de l'image
        /// </summary>
        [XmlIgnore]
        public string DescriptionFr
        {
            get; set;
        } = "";
        /// <summary>
        /// Description anglaise de l'image
        /// </summary>
        [XmlIgnore]
        public string DescriptionEn
        {
            get; set;
        } = "";
        /// <summary>
        /// Chemin relatif de l'image à sa position sur le disque.
        /// </summary>
        [XmlIgnore]
        public string PicturePath
        {
            get;set;
        } = "";
        /// <summary>
        /// Chemin complet pour accéder à l'image
        /// </summary>
        public string FullPicturePath
        {
            get; set;
        } = "";
        /// <summary>
        /// Date de dernière modification de l'image
        /// </summary>
        [XmlIgnore]
        public DateTime LastModified { get; set; }
        /// <summary>
        /// Numéro de séquence de l'image
        /// </summary>
        [XmlIgnore]
        public int SequenceNumber { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the relative path, which is "" by default, not the URL.
        /// </summary>
        public override string ToString()
        {
            return PicturePath;
        }
        /// <summary>
        /// Identity joins the listing number and sequence, e.g. "A1" and 3 give "A1_3". A null
        /// NoInscription gives "_3", so pictures with no listing number collide by sequence alone.
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{NoInscription}_{SequenceNumber}";
        }
        #endregion
    }
}
