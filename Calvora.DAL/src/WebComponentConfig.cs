/*
 * Settings of one template component inside a player display template: a URL, optional validation
 * flag, interval and timeout, extra URLs, allowed address and host lists, and an optional default
 * file. The flags are nullable bytes, so each can be unset as well as on or off.
 */
using Calvora.Common;


namespace Calvora.DAL.Entities
{
    public class WebComponentConfig : NorleTroEntity, INorleTroEntityWithDates
    {
        public long ComponentId { get; set; }
        public long DisplayTemplateId { get; set; }
        public string Url { get; set; } = null!;
        public byte? MainAddressValidation { get; set; }
        public int? MainValidationInterval { get; set; }
        public int? MainValidationTimeout { get; set; }
        public byte? ValidateExtraUrls { get; set; }
        public long? DefaultFileId { get; set; }
        public string? ExtraUrls { get; set; }
        public byte? AllAdressesAllowed { get; set; }
        /// <summary>
        /// The CreationDate and ModificationDate attributes tag which timestamp holds the creation
        /// time and which holds the last update.
        /// </summary>
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        public string? AllowedAddresses { get; set; }
        public string? AllowedDomainHosts { get; set; }

        [RelatedEntity(RelationType.Requirement, nameof(ComponentId))]
        public TemplateComponent Component { get; set; } = null!;
        /// <summary>
        /// DefaultFileId is nullable, so DefaultFile stays null when no default file is set.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(DefaultFileId))]
        public File? DefaultFile { get; set; }
        [RelatedEntity(RelationType.Parent,nameof(DisplayTemplateId))]
        public PlayerDisplayTemplate DisplayTemplate { get; set; } = null!;
    }
}
