/*
 * Link row pairing an IuserId with a group, held both as the long GroupeId and as the Groupe
 * reference.
 */
namespace Calvora.DAL.RealEstate.Entities
{
    public class IusersImmoGroups
    {
        public int Id { get; set; }
        public int IuserId { get; set; }
        public long GroupeId { get; set; }
        public Groupes Groupe { get; set; }
    }
}
