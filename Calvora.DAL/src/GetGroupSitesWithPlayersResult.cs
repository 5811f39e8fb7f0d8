/*
 * Flat row that pairs a site (id, name, GPS coordinates, orientation, street, city and zip code)
 * with one player, the player's status bytes and flags, and its last activity time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace Calvora.DAL.Entities
{
    [ExcludeFromCodeCoverage()]
    public class GetGroupSitesWithPlayersResult
    {
        /// <summary>
        /// The Column attributes bind properties to lower camel case column names such as siteId
        /// and playerDescription; changing those strings breaks the mapping.
        /// </summary>
        [Column("siteId")]
        public long SiteId { get; set; }

        [Column("siteName")]
        public string? SiteName { get; set; }

        public decimal? GpscoordLat { get; set; }

        public decimal? GpscoordLong { get; set; }

        public decimal? OrientationAngle { get; set; }

        public string? Street { get; set; }

        [Column("cityName")]
        public string? CityName { get; set; }

        public string? ZipCode { get; set; }

        [Column("playerId")]
        public long PlayerId { get; set; }

        [Column("playerDescription")]
        public string? PlayerDescription { get; set; }

        /// <summary>
        /// StringLength(5) caps LinkId at five characters.
        /// </summary>
        [StringLength(5)]
        public string? LinkId { get; set; }

        public byte? PlayerStatus { get; set; }

        public int TestMode { get; set; }

        public byte Active { get; set; }

        public byte UrgentMessageMode { get; set; }

        public bool InMaintenance { get; set; }

        public DateTimeOffset? LastActivity { get; set; }
    }
}
