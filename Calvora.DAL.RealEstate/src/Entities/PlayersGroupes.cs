/*
 * Link row assigning a PlayerId to a group, with the time the link was last updated.
 */
using System;

namespace Calvora.DAL.RealEstate.Entities
{
    public class PlayersGroupes
    {
        public long PlayerId { get; set; }
        public long GroupeId { get; set; }
        public DateTime LastUpdated { get; set; }
        public int Id { get; set; }
        public Groupes Groupe { get; set; }
    }
}
