/*
 * Named city with optional decimal coordinates, an optional province link through ProvinceId, and
 * collections of DirectoryBuilding and DirectoryPartner items.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class WeatherCity : NorleTroEntity
    {
        /// <summary>
        /// Both collections start as empty sets, so a new city can take items without null checks.
        /// </summary>
        public WeatherCity()
        {
            DirectoryBuildings = new HashSet<DirectoryBuilding>();
            DirectoryPartners = new HashSet<DirectoryPartner>();
        }
        public string Name { get; set; } = null!;
        public long? ProvinceId { get; set; }
        public decimal? GpscoordLat { get; set; }
        public decimal? GpscoordLong { get; set; }

        [RelatedEntity(RelationType.Requirement,nameof(ProvinceId))]
        public WeatherProvince? Province { get; set; } = null!;
        public ICollection<DirectoryBuilding> DirectoryBuildings { get; set; }
        public ICollection<DirectoryPartner> DirectoryPartners { get; set; }
    }


}
