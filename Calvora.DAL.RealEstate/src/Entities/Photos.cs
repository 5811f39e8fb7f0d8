/*
 * Listing photo entity with French and English descriptions, file name, subfolder and URL,
 * identified by listing number and sequence.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Photos : LinkSyneRioDataBaseEntity
    {
        public string NoInscription { get; set; }
        public int Seq { get; set; }
        public string NomFichierPhoto { get; set; }
        public string CodeDescriptionPhoto { get; set; }
        public string DescriptionFrancaise { get; set; }
        public string DescriptionAnglaise { get; set; }
        public string SubFolder { get; set; }

        public string PhotoUrl { get; set; }

        public string NoVersion { get; set; }
        public DateTime? DateModification { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }

        /// <summary>
        /// A numeric Id is kept as well, but GetIdentifier below does not use it.
        /// </summary>
        public long Id { get; set; }

        public Inscriptions NoInscriptionNavigation { get; set; }

        /// <summary>
        /// Joins NoInscription and Seq with an underscore as ListingMedia does: listing "A12" with
        /// Seq 1 gives "A12_1", and a null listing number gives "_1".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{NoInscription}_{Seq}";
        }
    }
}
