/*
 * Stores one alert address, up to 254 characters, for a parking; Parking's save matches these rows
 * by the exact Email text, not by Id.
 */
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.DAL;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Calvora.DAL.Entities
{
    public class ParkingAlertEmail : NorleTroEntity
    {
        public long ParkingId { get; set; }
        [StringLength(254)]
        public string Email { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(ParkingId))]
        public Parking Parking { get; set; }
    }
}
