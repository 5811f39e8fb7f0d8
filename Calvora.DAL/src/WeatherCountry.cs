/*
 * Named country holding its provinces; the constructor starts WeatherProvinces as an empty set.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities
{
    public class WeatherCountry : NorleTroEntity
    {
        public WeatherCountry()
        {
            WeatherProvinces = new HashSet<WeatherProvince>();
        }
        public string Name { get; set; } = null!;

        public ICollection<WeatherProvince> WeatherProvinces { get; set; }
    }


}
