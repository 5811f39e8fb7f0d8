/*
 * Remark text attached to a listing, per language and display order, with IndInternet and IndSia
 * indicator strings.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Remarques : LinkSyneRioDataBaseEntity
    {
        public string NoInscription { get; set; }
        public int NoRemarque { get; set; }
        public string CodeLangue { get; set; }
        public int OrdreAffichage { get; set; }
        public string IndInternet { get; set; }
        public string IndSia { get; set; }
        public string Texte { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }

        public Inscriptions Listing { get; set; }

        /// <summary>
        /// Joins four parts with underscores: listing "A12", remark 2, language "F" and order 1
        /// give "A12_2_F_1", so one remark number can appear once per language and order.
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{NoInscription}_{NoRemarque}_{CodeLangue}_{OrdreAffichage}";
        }
    }
}
