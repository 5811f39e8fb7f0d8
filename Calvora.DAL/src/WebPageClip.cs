/*
 * Web page clip for one playlist element: a URL plus address and host allow lists, extra URLs and
 * validation settings. Before tracking, it checks for a stored clip on the same playlist element
 * and either reuses that row's Id as an update or is queued as a new insert.
 */
using Calvora.Common;

using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities
{
    public class WebPageClip : NorleTroEntity
    {
        public long PlaylistElementId { get; set; }
        public string Url { get; set; } = null!;

        /// <summary>
        /// Defaults to true, so a new clip allows every address until this is set to false.
        /// </summary>
        public bool AllAdressesAllowed { get; set; } = true;
        public string? AllowedAddresses { get; set; }
        public string? AllowedDomainHosts { get; set; }
        public string? ExtraUrls { get; set; }
        public bool MainAddressValidation { get; set; }
        public int? MainValidationInterval { get; set; }
        public int? MainValidationTimeout { get; set; }
        public bool ValidateExtraUrls { get; set; }

        [RelatedEntity(RelationType.Parent,nameof(PlaylistElementId))]
        public PlaylistElement PlaylistElement { get; set; } = null!;

        public async override Task BeforeTrackAsync(IxraNix context, List<IDataBaseEntity<IxraNix>>
            changes)
        {
            // Only the first stored clip with this PlaylistElementId is considered.
            var webPageClip = await context.WebPageClips.FirstOrDefaultAsync(m => m.PlaylistElementId ==
            PlaylistElementId).ConfigureAwait(false);
            if (webPageClip != null)
            {
                // The Id is taken after detaching, so this instance overwrites that row; for
                // example, stored Id 15 for element 3 becomes this clip's Id.
                context.Detach(this);
                this.Id = webPageClip.Id;
                EntityState = Calvora.Common.EntityState.Modified;
                changes.Add(this);
            }
            else
            {
                EntityState = Calvora.Common.EntityState.Added;
                changes.Add(this);
            }
        }
    }
}
