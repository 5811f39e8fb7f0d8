/*
 * Seller with an id, a name and its linked groups; the group collection starts empty for new
 * instances.
 */
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Sellers
    {
        public Sellers()
        {
            Groupes = new HashSet<Groupes>();
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public ICollection<Groupes> Groupes { get; set; }

    }
}
