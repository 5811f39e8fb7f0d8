/*
 * Mutable Bitmovin settings: nullable strings plus an SDK cloud region, with no validation.
 */
using Bitmovin.Api.Sdk.Models;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion
{
    public class BitmovinSettings
    {
        public string? ApiKey { get; set; }
        public string? OutputId { get; set; }
        /// <summary>
        /// Not nullable, so an unset region holds the enum's default value.
        /// </summary>
        public CloudRegion Region { get; set; }
        public string? OrganizationId { get; set; }
        public string? CallbackUrl { get; set; }
    }
}
