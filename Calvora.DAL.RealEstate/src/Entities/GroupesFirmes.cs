/*
 * Links a group, by long GroupeId, to a firm, by string FirmeId.
 */
namespace Calvora.DAL.RealEstate.Entities
{
    public class GroupesFirmes: SyneRioDataBaseEntity
    {
        public long GroupeId { get; set; }
        public string FirmeId { get; set; }
        public Firmes Firme { get; set; }
        public Groupes Groupe { get; set; }
    }
}
