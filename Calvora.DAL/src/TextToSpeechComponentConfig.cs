/*
 * Stores the text-to-speech settings for one component within a player display template. These
 * settings cover the provider type, address, format, voice, style, language, rate and pitch, along
 * with an optional lexicon file and data provider. Attributes mark the creation and modification
 * timestamps.
 */
using Calvora.Common;
using System;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities
{
    public class TextToSpeechComponentConfig : NorleTroEntity, INorleTroEntityWithDates
    {
        /// <summary>
        /// Replica key or Template Component ID
        /// </summary>
        public long ComponentId { get; set; }
        /// <summary>
        /// Key of the parent display template; the DisplayTemplate relation below is declared
        /// against it.
        /// </summary>
        public long DisplayTemplateId { get; set; }
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        /// <summary>
        /// StringLength caps the address, format and voice at 255 characters, the style at 30 and
        /// the language code at 16, while VoicesJson has no cap.
        /// </summary>
        [StringLength(255)]
        public string? Address { get; set; }
        [StringLength(255)]
        public string? Format { get; set; }
        [StringLength(255)]
        public string? Voice { get; set; }
        [StringLength(30)]
        public string? Style { get; set; }
        [StringLength(16)]
        public string? LanguageCode { get; set; }
        public decimal Rate { get; set; }
        public decimal Pitch { get; set; }
        /// <summary>
        /// Replica Key of a File record
        /// </summary>
        public long? LexiconFileId { get; set; }
        public byte ProviderType { get; set; }
        /// <summary>
        /// Should store a JSON with information about available voices
        /// </summary>
        public string? VoicesJson { get; set; }
        /// <summary>
        /// Replica Key or Data Provider ID
        /// </summary>
        public long? DataProviderId { get; set; }

        /// <summary>
        /// Lexicon file, data provider and component are declared as requirements keyed by their
        /// ids, while the display template is declared as the parent.
        /// </summary>
        [RelatedEntity(RelationType.Requirement, nameof(LexiconFileId))]
        public File LexiconFile { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(DataProviderId))]
        public DataProvider? DataProvider { get; set; }
        [RelatedEntity(RelationType.Requirement, nameof(ComponentId))]
        public TemplateComponent? Component { get; set; }
        [RelatedEntity(RelationType.Parent, nameof(DisplayTemplateId))]
        public PlayerDisplayTemplate? DisplayTemplate { get; set; }
    }
}
