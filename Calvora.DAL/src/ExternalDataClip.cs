/*
 * Describes a clip that pulls external data for a playlist element and a template, with an
 * optional parking-settings child that holds status filters. Before the clip is tracked,
 * BeforeTrackAsync looks for a stored clip with the same playlist element and model data-source
 * name. If one exists, the incoming object takes over its Id and is queued as Modified; otherwise
 * it is queued as Added. The parking settings and their filters are then matched against the
 * stored copy by Status, so filters are only added or deleted where they actually differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calvora.Common;
using EntityState = Calvora.Common.EntityState;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities
{
    public class ExternalDataClip : NorleTroEntity
    {
        public ExternalDataClip() : base()
        {
        }

        public long PlaylistElementId { get; set; }
        public long TemplateId { get; set; }
        public string Url { get; set; } = null!;
        public byte Type { get; set; }
        public byte HasHeaders { get; set; }
        /// <summary>
        /// Limits the delimiter to a single character.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(1)]
        public string? Delimiter { get; set; }
        public byte? DetailSeparator { get; set; }
        public int RefreshRate { get; set; }
        public byte RequestTimeout { get; set; }
        public int? Speed { get; set; }
        public string? Username { get; set; }
        public int? CustomI1 { get; set; }
        public string? CustomS1 { get; set; }
        public string? RequestHeaders { get; set; }
        public string? CustomS2 { get; set; }
        public long? LinkedFileId { get; set; }
        public string ModelDsName { get; set; } = null!;
        public byte? HandleDataNa { get; set; }
        public long? DataNafileId { get; set; }

        public string? RelatedUriMatcher { get; set; }
        public string? RelatedUriMatcherParameter { get; set; }
        /// <summary>
        /// Starts at 0 unless the caller sets it.
        /// </summary>
        public byte EmptyListHandling { get; set; } = 0;

        public string? DataProcessor { get; set; }
        public string? DataProcessorParameter { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(DataNafileId))]
        public File? DataNafile { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(LinkedFileId))]
        public File? LinkedFile { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(TemplateId))]
        public Template Template { get; set; } = null!;

        [RelatedEntity(RelationType.Parent, nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; } = null!;

        /// <summary>
        /// Link relation on Id: the parking settings row shares this clip's primary key rather than
        /// having its own foreign key.
        /// </summary>
        [RelatedEntity(RelationType.Link, nameof(Id))]
        public ExternalDataClipParkingSettings? ExternalDataClipParkingSettings { get; set; }


        /// <summary>
        /// Queues this clip and its parking settings into changes with explicit entity states,
        /// choosing between insert and update from what is already stored.
        /// </summary>
        public override async Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>> changes)
        {
            // The natural key is the pair of PlaylistElementId and ModelDsName. Parking settings
            // and their filters are eager-loaded so the stored filters can be compared below.
            var db = await context.ExternalDataClips.Include(e => e.ExternalDataClipParkingSettings)
                .ThenInclude(e => e.ExternalDataClipParkingSettingsStatusFilters)
                .FirstOrDefaultAsync(m => m.PlaylistElementId == PlaylistElementId && m.ModelDsName == ModelDsName).ConfigureAwait(false);
            if (db != null)
            {
                // Takes over the stored row's Id so the update targets that row instead of
                // inserting a duplicate for the same element and data source.
                context.Detach(this);
                this.Id = db.Id;

                this.EntityState = Common.EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                this.EntityState = Common.EntityState.Added;
                changes.Add(this);
            }

            if(ExternalDataClipParkingSettings != null)
            {
                // Covers both a brand-new clip and a stored clip that had no parking settings. In
                // either case the settings and every filter are queued as new.
                if(db?.ExternalDataClipParkingSettings == null)
                {
                    ExternalDataClipParkingSettings.EntityState = Common.EntityState.Added;
                    changes.Add(ExternalDataClipParkingSettings);

                    foreach(var status in ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters)
                    {
                        status.EntityState = Common.EntityState.Added;
                        changes.Add(status);
                    }
                }

                else
                {
                    // Collects the stored filters queued for deletion so the loop below can tell
                    // them apart from incoming ones.
                    List<ExternalDataClipParkingSettingsStatusFilter> added = new();
                    // Marks Deleted each stored filter whose Status is absent from the incoming
                    // set. For example, stored {1,2} and incoming {2,3} deletes 1.
                    foreach (var parkingSettingsStatus in db.ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters.Where(db => !ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters.Any(l => l.Status == db.Status)))
                    {
                        parkingSettingsStatus.EntityState = Common.EntityState.Deleted;
                        changes.Add(parkingSettingsStatus);
                        added.Add(parkingSettingsStatus);
                    }

                    context.Detach(ExternalDataClipParkingSettings);
                    // Keeps the settings key equal to the clip's Id, which by now is the stored
                    // row's Id.
                    ExternalDataClipParkingSettings.Id = Id;
                    ExternalDataClipParkingSettings.EntityState = Common.EntityState.Modified;
                    changes.Add(ExternalDataClipParkingSettings);

                    // Iterates over a copy because tracking states are changed inside the loop.
                    // Continuing the example, 3 is added and 2 is handled by the branch below.
                    foreach (var status in ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters.ToList())
                    {
                        if (!db.ExternalDataClipParkingSettings.ExternalDataClipParkingSettingsStatusFilters.Any(db => db.Status == status.Status))
                        {
                            status.EntityState = Common.EntityState.Added;
                            changes.Add(status);
                        }
                        else if(!added.Contains(status))
                        {
                            // A filter whose Status is already stored is detached in EF Core, so
                            // saving does not insert it a second time.
                            context.Entry(status).State = Microsoft.EntityFrameworkCore.EntityState.Detached;
                        }
                    }
                }
            }
        }
    }
}
