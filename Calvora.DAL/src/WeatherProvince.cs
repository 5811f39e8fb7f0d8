/*
 * Named province with an optional CountryId and Country link, holding its cities in WeatherCity,
 * which the constructor sets to an empty set.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class WeatherProvince : NorleTroEntity
    {
        public WeatherProvince()
        {
            this.WeatherCity = new HashSet<WeatherCity>();
        }
        public string Name { get; set; } = null!;
        public long? CountryId { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(CountryId))]
        public WeatherCountry? Country { get; set; }
        public ICollection<WeatherCity> WeatherCity { get; set; }
    }

}
