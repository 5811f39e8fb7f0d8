/*
 * Describes a data source by its name, prefix, priority and active flag. It also holds update and
 * difference limits: MaximumDaysBetweenUpdates, two integer threshold percentages, and the byte
 * ValidateThresholds. The constructor fills its six collections of offices, firms, groups,
 * listings, members and updates with empty sets, so each navigation starts non-null on a new
 * instance.
 */
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Dataproviders: SyneRioDataBaseEntity
    {
        
        public Dataproviders()
        {
            Bureaux = new HashSet<Bureaux>();
            Firmes = new HashSet<Firmes>();
            Groupes = new HashSet<Groupes>();
            Inscriptions = new HashSet<Inscriptions>();
            Membres = new HashSet<Membres>();
            Updates = new HashSet<Updates>();
        }

        public string Name { get; set; }        
        public string MainProvider { get; set; }
        public int Active { get; set; }
        public string Prefix { get; set; }
        /// <summary>
        /// AgentPicture is a nullable bool, so readers must handle null as well as true and false.
        /// </summary>
        public bool? AgentPicture { get; set; }
        public int MaximumDaysBetweenUpdates { get; set; }
        public int ListingsDifferenceThresholdPercentage { get; set; }
        public int ListingPhotosDifferenceThresholdPercentage { get; set; }
        public byte ValidateThresholds { get; set; }
        public byte Priority { get; set; }
        public ICollection<Bureaux> Bureaux { get; set; }
        public ICollection<Firmes> Firmes { get; set; }
        public ICollection<Groupes> Groupes { get; set; }
        public ICollection<Inscriptions> Inscriptions { get; set; }
        public ICollection<Membres> Membres { get; set; }
        public ICollection<Updates> Updates { get; set; }
    }
}
