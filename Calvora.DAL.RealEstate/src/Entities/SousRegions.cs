/*
 * Sub-region reference entity keyed by Code, belonging to a parent region through RegionCode and
 * Region, and owning listings.
 */
using System;
using System.Collections.Generic;
using Calvora.DAL.RealEstate;

namespace Calvora.DAL.RealEstate.Entities
{
    public class SousRegions : SyneRioDataBaseEntity
    {
        /// <summary>
        /// The listing collection starts empty so listings can be added to a new sub-region
        /// directly.
        /// </summary>
        public SousRegions()
        {
            Inscriptions = new HashSet<Inscriptions>();
        }

        public string Code { get; set; }
        public string RegionCode { get; set; }
        public string DescriptionFrancaise { get; set; }
        public string DescriptionAnglaise { get; set; }
        public DateTime? DateUpdate { get; set; }
        public DateTime? DateMdifEnr { get; set; }
        public DateTime? DateCreate { get; set; }

        public Regions Region { get; set; }
        public ICollection<Inscriptions> Inscriptions { get; set; }

        /// <summary>
        /// Identifier is Code alone, without RegionCode, so equal codes under two regions share one
        /// identifier.
        /// </summary>
        public override object GetIdentifier()
        {
            return Code;
        }
    }
}
