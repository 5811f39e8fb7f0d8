/*
 * Municipality reference entity keyed by Code, belonging to a region through RegionCode and
 * Region, and holding its Inscriptions.
 */
using Calvora.DAL.RealEstate;
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Municipalites : SyneRioDataBaseEntity
    {
        /// <summary>
        /// The listing collection starts empty so a new municipality accepts listings without a
        /// null check.
        /// </summary>
        public Municipalites()
        {
            Inscriptions = new HashSet<Inscriptions>();
        }

        public string Code { get; set; }

        public string Description { get; set; }

        public string RegionCode { get; set; }

        public DateTime? DateUpdate { get; set; }

        public DateTime? DateModifEnr { get; set; }

        public DateTime? DateCreate { get; set; }

        public Regions Region { get; set; }
        public ICollection<Inscriptions> Inscriptions { get; set; }

        /// <summary>
        /// Identifier is Code alone, not combined with RegionCode.
        /// </summary>
        public override object GetIdentifier()
        {
            return Code;
        }
    }
}
