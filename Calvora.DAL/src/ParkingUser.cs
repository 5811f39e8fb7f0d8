/*
 * Parking user entity whose BeforeTrackAsync reconciles its ParkingUserParkings with the stored
 * ones before tracking. It loads the stored user by Id, then adds to the shared changes list each
 * link to delete or add, or the new user with all its links, matching links by ParkingId.
 */
using Microsoft.EntityFrameworkCore;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using System.ComponentModel.DataAnnotations;
namespace Calvora.DAL.Entities;

public class ParkingUser : NorleTroEntity, INorleTroEntityWithDates
{
    [StringLength(256)] public string Username { get; set; }
    [StringLength(256)] public string Password { get; set; }
    [StringLength(500)] public string Description { get; set; }
    [CreationDate] public DateTimeOffset CreationDate { get; set; }
    [ModificationDate] public DateTimeOffset LastUpdate { get; set; }

    public long GroupAccountId { get; set; }

    [RelatedEntityList(RelationType.Child, "GroupAccountId", false)]
    public GroupAccount GroupAccount { get; set; }

    public ICollection<ParkingUserParking> ParkingUserParkings { get; set; } = new HashSet<ParkingUserParking>();

    public ICollection<ParkingEntry> ParkingEntries { get; set; } = new HashSet<ParkingEntry>();

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // Include loads the stored links so the two sets can be compared by ParkingId; without it
        // the stored collection would be empty and every incoming link would look new.
        ParkingUser? dbUser = await context.ParkingUsers.Include(p => p.ParkingUserParkings).FirstOrDefaultAsync(e => e.Id == Id)
            .ConfigureAwait(false);
        if (dbUser != null)
        {
            //Negative Difference = DB minus new one
            List<ParkingUserParking> parkingUserParkings = new();
            // Example: stored ParkingIds {1, 2} and incoming {2, 3}: link 1 is marked Deleted
            // here, link 3 is marked Added below, and the incoming link 2 is detached.
            foreach (ParkingUserParking db in dbUser.ParkingUserParkings.Where(db =>
                         !ParkingUserParkings.Any(l => l.ParkingId == db.ParkingId)))
            {
                db.EntityState = EntityState.Deleted;
                changes.Add(db);
                parkingUserParkings.Add(db);
            }

            //Positive Difference = New one minus DB 
            foreach (ParkingUserParking? parking in ParkingUserParkings.ToList())
                if (!dbUser.ParkingUserParkings.Any(db => db.ParkingId == parking.ParkingId))
                {
                    parking.EntityState = EntityState.Added;
                    changes.Add(parking);
                }
                else
                {
                    if (!parkingUserParkings.Contains(parking))
                    {
                        // Fully qualified because EntityState is aliased to the Calvora.Common
                        // enum; this stops EF Core tracking the incoming copy of a link that is
                        // already stored.
                        context.Entry(parking).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                    }
                }
        }
        else
        {
            EntityState = EntityState.Added;
            changes.Add(this);
            foreach (ParkingUserParking f in ParkingUserParkings)
            {
                f.EntityState = EntityState.Added;
                changes.Add(f);
            }
        }
    }
}
