/*
 * Media entry for one listing, ordered by Seq, with a byte media type, a URL and required update
 * and creation times.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class ListingMedia : LinkSyneRioDataBaseEntity
    {
        public long Id { get; set; }
        public string NoInscription { get; set; }
        public int Seq { get; set; }
        public byte MediaType { get; set; }
        public string Url { get; set; }
        public DateTime DateUpdate { get; set; }
        public DateTime DateCreate { get; set; }

        public Inscriptions NoInscriptionNavigation { get; set; }

        /// <summary>
        /// Joins the two parts with an underscore, so NoInscription "A12" and Seq 3 give "A12_3"; a
        /// null NoInscription gives "_3".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{NoInscription}_{Seq}";
        }
    }
}
