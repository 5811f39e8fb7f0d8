/*
 * Saves a parking clip, found by its playlist element, together with two child sets: status
 * filters and linked parkings. BeforeTrackAsync loads any stored clip with the same
 * PlaylistElementId and reconciles it with this instance. Each entity to be written is added to
 * the shared changes list with a Calvora.Common state. Stored children missing from the incoming
 * sets become Deleted, and new incoming children become Added. When nothing is stored, everything
 * is queued as Added.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class ParkingClip : NorleTroEntity
{
    /// <summary>
    /// Both child collections start empty rather than null, so BeforeTrackAsync can enumerate them
    /// and call Any on them without null checks.
    /// </summary>
    public ParkingClip()
    {
        ParkingClipStatusFilters = new HashSet<ParkingClipStatusFilter>();
        ParkingClipParkings = new HashSet<ParkingClipParking>();
    }

    public long PlaylistElementId { get; set; }
    public long? ParkingId { get; set; }
    public long TemplateId { get; set; }
    [StringLength(255)]
    public string? ExternalParkingId { get; set; }
    public int? ExpectedRefreshRate { get; set; }
    public byte DataNotAvailableOption { get; set; }
    public long? DataNotAvailableFileId { get; set; }
    public int? MinimumAvailablePlaces { get; set; }
    public double? MinimumAvailablePlacesPercent { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(DataNotAvailableFileId))]
    public File? DataNotAvailableFile { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ParkingId))]
    public Parking? Parking { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(TemplateId))]
    public Template? Template { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(PlaylistElementId))]
    public PlaylistElement? PlaylistElement { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(ParkingClipStatusFilter.Id))]
    public ICollection<ParkingClipStatusFilter> ParkingClipStatusFilters { get; set; }

    [RelatedEntityList(RelationType.Child, nameof(ParkingClipParking.Id))]
    public ICollection<ParkingClipParking> ParkingClipParkings { get; set; }

    public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
    {
        // The stored clip is looked up by PlaylistElementId, not by Id, so an incoming clip
        // without a database Id still finds its row; if several rows share it, FirstOrDefault
        // takes the first.
        var dbParkingClip = await context.ParkingClips.Include(s => s.ParkingClipStatusFilters).Include(s => s.ParkingClipParkings).FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId).ConfigureAwait(false);
        if (dbParkingClip != null)
        {
            var addStatusFilters = new List<ParkingClipStatusFilter>();
            // Status filters are matched by Status value. With stored statuses {1,2} and incoming
            // {2,3}, stored 1 is marked Deleted here, incoming 3 is marked Added below, and
            // incoming 2 is set Unchanged.
            foreach (var filter in dbParkingClip.ParkingClipStatusFilters.Where(db => !ParkingClipStatusFilters.Any(l => l.Status == db.Status)))
            {
                filter.EntityState = Calvora.Common.EntityState.Deleted;
                changes.Add(filter);
                addStatusFilters.Add(filter);
            }
            var addParkings = new List<ParkingClipParking>();
            // Parkings are matched the same way, by ParkingId, so two links with equal ParkingId
            // count as the same link.
            foreach (var parking in dbParkingClip.ParkingClipParkings.Where(db => !ParkingClipParkings.Any(l => l.ParkingId == db.ParkingId)))
            {
                parking.EntityState = Calvora.Common.EntityState.Deleted;
                changes.Add(parking);
                addParkings.Add(parking);
            }
            // The instance is detached before it takes the stored Id and is marked Modified, so
            // the existing row is updated rather than a new one inserted.
            context.Detach(this);
            Id = dbParkingClip.Id;
            EntityState = Calvora.Common.EntityState.Modified;
            changes.Add(this);
            foreach (var filter in ParkingClipStatusFilters.ToList())
            {
                if (!dbParkingClip.ParkingClipStatusFilters.Any(db => db.Status == filter.Status))
                {
                    filter.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(filter);
                    continue;
                }
                // A matched filter is not queued; its EF Core entry is set to Unchanged directly,
                // so no update is issued for it, unless it is one of the stored filters just
                // deleted or is already Deleted.
                if (!addStatusFilters.Contains(filter) && filter.EntityState != Calvora.Common.EntityState.Deleted)
                {
                    context.Entry(filter).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                }
            }
            foreach (var parking in ParkingClipParkings.ToList())
            {
                if (!dbParkingClip.ParkingClipParkings.Any(db => db.ParkingId == parking.ParkingId))
                {
                    parking.EntityState = Calvora.Common.EntityState.Added;
                    changes.Add(parking);
                    continue;
                }
                // Same rule as for status filters, applied to parking links.
                if (!addParkings.Contains(parking) && parking.EntityState != Calvora.Common.EntityState.Deleted)
                {
                    context.Entry(parking).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                }
            }
        }
        else
        {
            // No stored clip, so the clip and every child in both sets are queued as Added without
            // any matching.
            EntityState = Calvora.Common.EntityState.Added;
            changes.Add(this);
            foreach (var parking in ParkingClipStatusFilters)
            {
                parking.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(parking);
            }
            foreach (var parking in ParkingClipParkings)
            {
                parking.EntityState = Calvora.Common.EntityState.Added;
                changes.Add(parking);
            }
        }
    }
}
