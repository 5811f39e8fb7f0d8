/*
 * Links one listing, by NoInscription, to one provider characteristic, by CaracteristiqueId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.RealEstate.Entities
{
    public class CaracteristiquesInscription : LinkSyneRioDataBaseEntity
    {
        public string NoInscription { get; set; }

        public long CaracteristiqueId { get; set; }
        public Inscriptions NoInscriptionNavigation { get; set; }
        public CaracteristiquesDictionnaireProvider CaracteristiquesDictionnaireProviderNavigation { get; set; }

        /// <summary>
        /// Joins both keys with an underscore: "A1" and 42 give "A1_42", and a null NoInscription
        /// gives "_42".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{NoInscription}_{CaracteristiqueId}";
        }
    } 
}
