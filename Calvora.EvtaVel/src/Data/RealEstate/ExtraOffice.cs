/*
 * Serializable record of an extra office: its id, name, address, city and two phone numbers, with
 * no behaviour of its own.
 */
namespace Calvora.EvtaVel.Data.RealEstate
{
    [System.Serializable]
    public class ExtraOffice
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
    }
}
