/*
 * Region reference entity keyed by Code, with French, English and extended descriptions, owning
 * its municipalities and sub-regions.
 */
using Calvora.DAL.RealEstate;
using System;
using System.Collections.Generic;

namespace Calvora.DAL.RealEstate.Entities
{
    public class Regions : SyneRioDataBaseEntity
    {
        /// <summary>
        /// Both child collections start empty so a new region accepts municipalities and
        /// sub-regions without null checks.
        /// </summary>
        public Regions()
        {
            Municipalites = new HashSet<Municipalites>();
            SousRegions = new HashSet<SousRegions>();
        }

        public string Code { get; set; }

        public string DescriptionFrancaise { get; set; }

        public string DescriptionAnglaise { get; set; }

        public DateTime? DateUpdate { get; set; }

        public DateTime? DateModifEnr { get; set; }

        public DateTime? DateCreate { get; set; }

        public string DescriptionEtendue { get; set; }

        public ICollection<Municipalites> Municipalites { get; set; }
        public ICollection<SousRegions> SousRegions { get; set; }

        /// <summary>
        /// Identifier is Code alone, matching the code that Municipalites and SousRegions hold in
        /// RegionCode.
        /// </summary>
        public override object GetIdentifier()
        {
            return Code;
        }
    }
}
