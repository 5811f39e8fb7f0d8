/*
 * Links a group to an integer ProviderAccountIdxId, with no navigation besides the group.
 */
namespace Calvora.DAL.RealEstate.Entities
{
    public class GroupesIdx: SyneRioDataBaseEntity
    {
        public long GroupeId { get; set; }
        public int ProviderAccountIdxId { get; set; }
        public Groupes Groupe { get; set; }
    }
}
