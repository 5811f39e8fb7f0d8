/*
 * Fixed value lookup entry: a Valeur within a Domaine, with short and full descriptions in two
 * languages.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class ValeursFixes : LinkSyneRioDataBaseEntity
    {
        public string Domaine { get; set; }
        public string Valeur { get; set; }
        public string DescriptionAbregeeFrancaise { get; set; }
        public string DescriptionAbregeeAnglaise { get; set; }
        public string DescriptionFrancaise { get; set; }
        public string Description { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }

        /// <summary>
        /// Concatenates Domaine and Valeur with an underscore, e.g. "TYPE" and "3" give "TYPE_3"; a
        /// null part becomes empty, as in "_3".
        /// </summary>
        public override object GetIdentifier()
        {
            return Domaine + "_" + Valeur;
        }
    }
}
