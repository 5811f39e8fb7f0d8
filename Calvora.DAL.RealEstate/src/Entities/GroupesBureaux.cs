/*
 * Links a group, by long GroupeId, to an office, by string BureauId.
 */
namespace Calvora.DAL.RealEstate.Entities
{
    public class GroupesBureaux: SyneRioDataBaseEntity
    {
        
        public long GroupeId { get; set; }
        public string BureauId { get; set; }
        public Bureaux Bureau { get; set; }
        public Groupes Groupe { get; set; }
    }
}
