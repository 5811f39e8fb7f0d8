/*
 * Holds one shared characteristic with French and English descriptions. Provider dictionary
 * entries point to it through their CaracteristiqueGlobaleId and are gathered in
 * CaracteristiquesDictionnaireProviders, which the constructor starts as an empty set rather than
 * null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.RealEstate.Entities
{
    public class CaracteristiquesGlobales : SyneRioDataBaseEntity
    {

        public CaracteristiquesGlobales()
        {
            CaracteristiquesDictionnaireProviders = new HashSet<CaracteristiquesDictionnaireProvider>();
        }

        public string DescriptionFrancaise { get; set; }
        public string DescriptionAnglaise { get; set; }
        public ICollection<CaracteristiquesDictionnaireProvider> CaracteristiquesDictionnaireProviders { get; set; }

    }
}
