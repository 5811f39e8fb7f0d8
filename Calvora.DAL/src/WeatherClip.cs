/*
 * Weather clip tied to one playlist element and one template, with a friendly name and raw
 * location text (each at most 255 characters) and decimal coordinates; before tracking, it becomes
 * an update when a row for the same playlist element already exists.
 */
using Calvora.Common;

using Microsoft.EntityFrameworkCore;

using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class WeatherClip : NorleTroEntity
    {
        public long PlaylistElementId { get; set; }
        public long TemplateId { get; set; }
        [StringLength(255)]
        public string FriendlyName { get; set; } = null!;
        [StringLength(255)]
        public string RawLocation { get; set; } = null!;
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }

        [RelatedEntity(RelationType.Requirement,nameof(TemplateId))]
        public Template Template { get; set; } = null!;
        [RelatedEntity(RelationType.Parent,nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; } = null!;
        public async override Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>>
            changes)
        {
            // Looks up a stored weather clip with the same PlaylistElementId; only the first match
            // is used.
            var weatherClip = await context.WeatherClips.FirstOrDefaultAsync(m => m.PlaylistElementId ==
            PlaylistElementId).ConfigureAwait(false);
            if (weatherClip != null)
            {
                // Detached before taking the stored row's Id, so this instance enters changes as
                // an update of that row; for example, stored Id 42 for element 7 gives this clip
                // Id 42, Modified.
                context.Detach(this);
                this.Id = weatherClip.Id;
                EntityState = Calvora.Common.EntityState.Modified;

                changes.Add(this);
            }
            else
            {
                // No stored row for this element, so the clip is queued as a new insert and keeps
                // its current Id.
                EntityState = Calvora.Common.EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
