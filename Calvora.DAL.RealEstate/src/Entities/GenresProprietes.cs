/*
 * Lists a property genre within a category, with short and full French and English descriptions.
 * Inscriptions carries same-named category and genre strings and reaches this type only through a
 * navigation marked NotMapped.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.RealEstate.Entities
{
    public class GenresProprietes
    {
        
        public string CategoriePropriete { get; set; }
        public string GenrePropriete { get; set; }
        public string DescriptionAbregeeFrancaise { get; set; }
        public string DescriptionFrancaise { get; set; }
        public string DescriptionAbregeeAnglaise { get; set; }
        public string DescriptionAnglaise { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateModifEnr { get; set; }
        public DateTime? DateCreate { get; set; }
    }
}
