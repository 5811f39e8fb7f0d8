using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Calvora.DAL.RealEstate.Entities
{
    public class CaracteristiquesDictionnaireProvider : SyneRioDataBaseEntity
    {
        public CaracteristiquesDictionnaireProvider()
        {
            CaracteristiquesInscriptionNavigation = new HashSet<CaracteristiquesInscription>();
        }

        public string? DescriptionFrancaise { get; set; }
        public string? DescriptionAnglaise { get; set; }
        public DateTime? DateCreate { get; set; }

        /// <summary>
        /// New instances start at null. An unset mapping holds null until it is
        /// assigned, and an explicit null clears it.
        /// </summary>
        public long? CaracteristiqueGlobaleId { get; set; } = null;

        public ICollection<CaracteristiquesInscription> CaracteristiquesInscriptionNavigation { get; set; }
        public CaracteristiquesGlobales? CaracteristiqueGlobaleNavigation { get; set; }
    }
}
