/*
 * Models a group with a name, an integer Type, a phone, e-mail settings, and optional provider and
 * seller links. Its six collections hold link rows to offices, firms, GroupesIdx entries, members,
 * users and players. The constructor starts each of these as an empty set, so rows can be added to
 * a new group before anything is loaded.
 */
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Groupes: DataBaseEntity<SyneRioDataContext>
    {
        public Groupes()
        {
            GroupesBureaux = new HashSet<GroupesBureaux>();
            GroupesFirmes = new HashSet<GroupesFirmes>();
            GroupesIdx = new HashSet<GroupesIdx>();
            GroupesMembres = new HashSet<GroupesMembres>();
            IusersImmoGroups = new HashSet<IusersImmoGroups>();
            PlayersGroupes = new HashSet<PlayersGroupes>();
        }

        public string Name { get; set; }
        public int Type { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string Phone { get; set; }
        public int? NonMls { get; set; }
        public string Description { get; set; }
        public long? ProviderId { get; set; }
        /// <summary>
        /// The three send flags are nullable bools, so null is a third state that callers must
        /// treat on its own. OtherEmailAddress and OfficeEmailAddress keep the target addresses as
        /// plain strings.
        /// </summary>
        public bool? SendEmailToAgent { get; set; }
        public bool? SendEmailToOffice { get; set; }
        public bool? SendEmailToOther { get; set; }
        public string OtherEmailAddress { get; set; }
        public string OfficeEmailAddress { get; set; }
        public int? SellerId { get; set; }
        public Dataproviders Provider { get; set; }
        public Sellers Seller { get; set; }
        public ICollection<GroupesBureaux> GroupesBureaux { get; set; }
        public ICollection<GroupesFirmes> GroupesFirmes { get; set; }
        public ICollection<GroupesIdx> GroupesIdx { get; set; }
        public ICollection<GroupesMembres> GroupesMembres { get; set; }
        public ICollection<IusersImmoGroups> IusersImmoGroups { get; set; }
        public ICollection<PlayersGroupes> PlayersGroupes { get; set; }
    }
}
