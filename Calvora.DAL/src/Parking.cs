/*
 * Maps a parking site with contact details, alert timing, optional coordinates and group, and owns
 * its alert e-mail rows. BeforeTrackAsync loads the stored parking by Id and queues changes into
 * the shared list: a new parking goes in as added with every e-mail it carries, while an existing
 * one has its e-mails reconciled by address. Only ParkingAlertEmails is handled there; entries,
 * clips and user links are not queued.
 */
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Calvora.DAL;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using System.ComponentModel.DataAnnotations;
using System.Linq;
namespace Calvora.DAL.Entities
{
    public class Parking : NorleTroEntity, INorleTroEntityWithDates
    {
        [Required, StringLength(256)]
        public string Name { get; set; }
        [StringLength(500)]
        public string Address { get; set; }
        [StringLength(50)]
        public string ParkingKey { get; set; }
        public int? ExpectedRefreshRate { get; set; }
        public int MinutesToSendAlert { get; set; }
        public int MinutesToSendAlertReminder { get; set; }
        [StringLength(20)]
        public string Telephone { get; set; }
        [StringLength(254)]
        public string Email { get; set; }
        [StringLength(255)]
        public string Contact { get; set; }
        public string? Comments { get; set; }
        public DateTimeOffset? LastAlertSent { get; set; }
        public decimal? GPSCoordLat { get; set; }
        public decimal? GPSCoordLong { get; set; }
        public byte Blocked { get; set; }
        public byte Active { get; set; }

        public long? GroupAccountId { get; set; }
        [RelatedEntity(RelationType.Child, nameof(GroupAccountId))]
        public GroupAccount GroupAccount { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public ICollection<ParkingClipParking> ParkingClipParkings { get; set; }

        [RelatedEntityList(RelationType.Child, nameof(ParkingAlertEmail.Id))]
        public ICollection<ParkingAlertEmail> ParkingAlertEmails { get; set; } = new HashSet<ParkingAlertEmail>();
        [RelatedEntityList(RelationType.Child, nameof(ParkingEntry.Id))]
        public ICollection<ParkingEntry> ParkingEntries { get; set; } = new HashSet<ParkingEntry>();
        public ICollection<ParkingUserParking> ParkingUserParkings { get; set; } = new HashSet<ParkingUserParking>();
        public ICollection<ParkingClip> ParkingClips { get; set; } = new HashSet<ParkingClip>();

        /// <summary>
        /// Stored alert e-mails are matched to the incoming ones by the exact, case-sensitive Email
        /// string, never by Id. For example, stored {a, b} and incoming {b, c} give: a deleted, c
        /// created, b detached and left unchanged. An existing parking is queued as modified, so its
        /// own fields are updated.
        /// </summary>
        public async override Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // The stored e-mails are loaded with the parking because both passes below compare
            // against them.
            var entity = await context.Parkings.Include(p => p.ParkingAlertEmails).Where(e => e.Id == Id).FirstOrDefaultAsync().ConfigureAwait(false);
            if (entity != null)
            {
                // Collects the stored e-mails queued for deletion, so the second pass does not
                // detach one of them.
                List<ParkingAlertEmail> alreadyModified = new List<ParkingAlertEmail>();
                // First pass: any stored e-mail whose address no incoming e-mail has is queued as
                // deleted; an empty incoming set deletes all stored e-mails.
                foreach (var email in entity.ParkingAlertEmails.Where(db => !ParkingAlertEmails.Any(l => l.Email == db.Email)))
                {
                    email.EntityState = EntityState.Deleted;
                    changes.Add(email);
                    alreadyModified.Add(email);
                }
                // The parking is queued after the deletions and before the additions.
                EntityState = EntityState.Modified;
                changes.Add(this);
                foreach (var email in ParkingAlertEmails.ToList())
                {
                    // True when no stored e-mail has this address, and the incoming e-mail is then
                    // queued as added; two incoming e-mails with the same new address are both
                    // queued.
                    var toDelete = !entity.ParkingAlertEmails.Any(db => db.Email == email.Email);
                    if (toDelete)
                    {
                        email.EntityState = EntityState.Added;
                        changes.Add(email);
                    }
                    else if (!alreadyModified.Contains(email))
                    {
                        // An address already stored needs no write, so the incoming instance is
                        // taken out of EF Core's change tracker and the stored row stays as it is.
                        context.Entry(email).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
            else
            {
                // No stored parking has this Id, so nothing is matched by address and every
                // incoming e-mail is added.
                EntityState = EntityState.Added;
                changes.Add(this);
                foreach (var email in ParkingAlertEmails)
                {
                    email.EntityState = EntityState.Added;
                    changes.Add(email);
                }
            }
        }
    }
}
