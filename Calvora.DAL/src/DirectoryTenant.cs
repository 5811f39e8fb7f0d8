namespace Calvora.DAL.Entities
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using Calvora.Common;
    using EntityState = Calvora.Common.EntityState;
    using Microsoft.EntityFrameworkCore;
    using System.Threading.Tasks;

    /// <summary>
    ///     Representa un inquilino en un mall
    /// </summary>
    public class DirectoryTenant : NorleTroEntity
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DirectoryTenant" /> class.
        /// </summary>
        public DirectoryTenant()
        {
            // Starts as an empty set, so the save loops see no rooms rather than null unless the
            // property is replaced.
            DirectoryTenantRooms = new HashSet<DirectoryTenantRoom>();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Logo Francés
        /// </summary>
        public long? LogoFrId { get; set; }

        /// <summary>
        ///     Logo Inglés
        /// </summary>
        public long? LogoEnId { get; set; }

        /// <summary>
        ///     Phone Number
        /// </summary>
        [StringLength(30)]
        public string PhoneNumber { get; set; }

        /// <summary>
        ///     Tenant email
        /// </summary>
        [StringLength(150)]
        public string Email { get; set; }

        /// <summary>
        ///     Horario de atención en ingles
        /// </summary>
        public string BusinessHoursEn { get; set; }

        /// <summary>
        ///     Horario de atención en frances
        /// </summary>
        public string BusinessHoursFr { get; set; }

        /// <summary>
        ///     Description
        /// </summary>
        public string DescriptionEn { get; set; }

        /// <summary>
        ///     Description
        /// </summary>
        public string DescriptionFr { get; set; }

        /// <summary>
        ///     Relación a la entada directory a la cual tiene asociado
        /// </summary>
        [RelatedEntity(RelationType.Parent, nameof(Id), false, false)]
        public DirectoryEntry DirectoryEntry { get; set; }

        /// <summary>
        ///     Relación a la table DirectoryTenantRooms
        /// </summary>
        [RelatedEntityList(RelationType.Link, nameof(Id), false)]
        public ICollection<DirectoryTenantRoom> DirectoryTenantRooms { get; set; }

        /// <summary>
        ///     Relación al archivo logo en francés.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(LogoFrId), false, false)]
        public File LogoFr { get; set; }


        /// <summary>
        ///     Relación al archivo logo en inglés.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(LogoEnId), false, false)]
        public File LogoEn { get; set; }

        #endregion

        /// <summary>
        /// Actualiza los cuartos asociados al inquilino
        /// </summary>
        /// <param name="context"></param>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // Load the stored tenant with its rooms so the incoming room list can be compared with
            // what is saved.
            DirectoryTenant old = await context.DirectoryTenants.Include(t => t.DirectoryTenantRooms).FirstOrDefaultAsync(m => m.Id == Id).ConfigureAwait(false);
            // No stored row with this Id means the tenant is treated as new.
            if (old != null)
            {
                // Holds the stored rooms queued for deletion below.
                List<DirectoryTenantRoom> addedRooms = new List<DirectoryTenantRoom>();
                // Rooms are matched by DirectoryRoomId, not by their own Id; a stored room whose
                // DirectoryRoomId is missing from the incoming list is deleted.
                foreach (DirectoryTenantRoom room in old.DirectoryTenantRooms.Where(db => !DirectoryTenantRooms.Any(l => l.DirectoryRoomId == db.DirectoryRoomId)))
                {
                    room.EntityState = EntityState.Deleted;
                    changes.Add(room);
                    addedRooms.Add(room);
                }

                // The tenant is always marked Modified when a stored row exists, even if no field
                // changed.
                EntityState = EntityState.Modified;
                changes.Add(this);
                foreach (DirectoryTenantRoom room in DirectoryTenantRooms.ToList())
                {
                    // A room whose DirectoryRoomId is not stored yet is inserted.
                    if (!old.DirectoryTenantRooms.Any(db => db.DirectoryRoomId == room.DirectoryRoomId))
                    {
                        room.EntityState = EntityState.Added;
                        changes.Add(room);
                    }
                    else if (!addedRooms.Contains(room))
                    {
                        // A room that is already stored is detached so this save does not write it
                        // again.
                        context.Entry(room).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
            }
            else
            {
                // New tenant: it and every room in its list are inserted; an empty list inserts
                // only the tenant.
                EntityState = EntityState.Added;
                changes.Add(this);
                foreach (DirectoryTenantRoom room in DirectoryTenantRooms)
                {
                    room.EntityState = EntityState.Added;
                    changes.Add(room);
                }
            }
        }
    }
}
