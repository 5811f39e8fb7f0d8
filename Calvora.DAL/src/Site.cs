/*
 * Describes a physical site owned by a group account. It holds length-limited address parts, a
 * name, optional GPS coordinates and orientation, and a raw location string. It also links to the
 * players and partner forms attached to it. The constructor seeds both collections as empty sets,
 * so items can be added without a null check.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class Site : NorleTroEntity, INorleTroEntityWithDates
    {
        public Site()
        {
            Players = new HashSet<Player>();
            PartnerForms = new HashSet<PartnerForm>();
        }

        [StringLength(3)]
        public string CountryCode { get; set; }
        [StringLength(3)]
        public string StateOrProvinceCode { get; set; }
        [StringLength(255)]
        public string CityName { get; set; }
        public string Street { get; set; }
        public string ZipCode { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Redeclares Deleted with new, and both accessors only forward to the base value, so
        /// access through Site or its base type reads and writes the same state.
        /// </summary>
        public new bool Deleted
        {
            get { return base.Deleted; }
            set { base.Deleted = value; }
        }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Mapped to an int column while the property type is long, so stored values must fit the
        /// int range.
        /// </summary>
        [Column(TypeName = "int")]
        public long GroupAccountId { get; set; }

        public decimal? GpscoordLat { get; set; }
        public decimal? GpscoordLong { get; set; }

        public decimal? OrientationAngle { get; set; }

        [StringLength(255)]
        public string RawGeographicLocation { get; set; }

        public GroupAccount GroupAccount { get; set; }

        public ICollection<Player> Players { get; set; }

        [RelatedEntityList(RelationType.Child, "Id")]
        public ICollection<PartnerForm> PartnerForms { get; set; }
    }
}
