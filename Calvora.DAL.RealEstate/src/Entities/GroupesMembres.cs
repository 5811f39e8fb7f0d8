/*
 * Links a group, by long GroupeId, to a member, by string MembreId.
 */
namespace Calvora.DAL.RealEstate.Entities
{
    public class GroupesMembres: SyneRioDataBaseEntity
    {        
        public long GroupeId { get; set; }        
        public string MembreId { get; set; }
        public Groupes Groupe { get; set; }
        public Membres Membre { get; set; }
        
    }
}
