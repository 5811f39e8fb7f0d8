/*
 * Address and coordinate data for one place. Every member is a plain string or number, so strings
 * the input omits stay null and numbers stay zero.
 */
namespace Calvora.EvtaVel.Data.Facebook
{
    public class FacebookLocation
    {
        public string city
        {
            get;
            set;
        }
        public uint city_id
        {
            get;
            set;
        }
        public string country
        {
            get;
            set;
        }
        public string country_code
        {
            get;
            set;
        }
        /// <summary>
        /// Latitude and longitude are single-precision floats, so coordinates keep only about seven
        /// significant digits.
        /// </summary>
        public float latitude
        {
            get;
            set;
        }
        public string located_in
        {
            get;
            set;
        }
        public float longitude
        {
            get;
            set;
        }
        public string name
        {
            get;
            set;
        }
        public string region
        {
            get;
            set;
        }
        uint region_id
        {
            get;
            set;
        }
        public string state
        {
            get;
            set;
        }
        public string street
        {
            get;
            set;
        }
        public string zip
        {
            get;
            set;
        }
    }
}
