/*
 * Configures a text-to-speech template component and turns its settings into a data object.
 * GetDataAsync copies the provider, address, voice, language, format, style, rate, pitch, lexicon
 * file id and voice profiles into a TextToSpeechData. Both classes build an identifier with the
 * same layout from those values. The data object reports the lexicon file as in use when its id is
 * set, and two small classes describe selectable formats and voices.
 */
using System.Text.Json.Serialization;
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using System.ComponentModel.DataAnnotations;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Playlist.Clips;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.TextToSpeech
{
    [DataProviderInterface(typeof(ITextToSpeechComponentDataProvider), PlaylistClipSubType.NoSubType, false)]
    [ComponentType(TemplateComponentTypes.TextToSpeech)]
    public class TextToSpeechComponent : TemplateComponentConfiguration
    {
        /// <summary>
        /// Validates if the type is of TextToSpeechComponent
        /// </summary>
        /// <param name="compType">The type to validate</param>
        /// <returns>Returns true if the component is a TextToSpeechComponent; otherwise, false.</returns>
        public static bool ValidateType(string compType)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings.
            // "TextToSpeech" passes, and a numeric string passes only if it equals that member's
            // value; "texttospeech", null or another member name such as "Transport" returns
            // false.
            return System.Enum.TryParse(compType, out TemplateComponentTypes type) &&
                type == TemplateComponentTypes.TextToSpeech;
        }

        /// <summary>
        /// Starts empty; profiles are joined into the identifier in list order, so reordering them
        /// produces a different string.
        /// </summary>
        public List<VoiceProfile> Voices { get; set; } = [];

        /// <summary>
        /// Data-annotation validation rejects rates outside 0.01 to 3.00 and pitches outside 0.5 to
        /// 1.5; both defaults of 1 fall inside these ranges.
        /// </summary>
        [Range(0.01, 3.00)]
        public decimal Rate { get; set; } = 1;

        [Range(0.5, 1.5)]
        public decimal Pitch { get; set; } = 1;

        /// <summary>
        /// Sets the inherited ComponentType, so a newly built component already reports
        /// TextToSpeech.
        /// </summary>
        public TextToSpeechComponent()
        {
            ComponentType = TemplateComponentTypes.TextToSpeech;
        }
        public TextToSpeechProvider ProviderType { get; set; }
        public string Address { get; set; }
        public string Voice { get; set; }
        public string Style { get; set; }
        public string Format { get; set; }
        public string Language { get; set; }

        [FileId]
        public long LexiconFileId { get; set; }

        [RelatedEntity(RelationType.Requirement, "LexiconFileId")]
        [IgnoreDataMember]
        public File LexiconFile { get; set; }
        public override bool UseData => true;

        /// <summary>
        /// Returns an already completed task. The arguments are positional and mostly strings, so
        /// their order must match the TextToSpeechData constructor, or values such as Language and
        /// Format would be swapped silently. The lexicon URL is passed as null, and the component's
        /// own Voices list is handed over rather than a copy.
        /// </summary>
        public override Task<IDatasourceData> GetDataAsync(IFilenameProvider filenameProvider)
        {
            TextToSpeechData data = new(
            ProviderType,
            DataProviderId,
            LastUpdate,
            Address,
            Voice,
            Language,
            Format,
            Style,
            Rate,
            Pitch,
            LexiconFileId,
            null,
            Voices);

            return Task.FromResult<IDatasourceData>(data);
        }

        /// <summary>
        /// Joins the settings with underscores after the prefix ExternalService_TextToSpeechData_.
        /// Rate and pitch use two-decimal invariant formatting, so 1 and 1.00 both give "1.00", and
        /// a comma-decimal culture still yields a dot. A profile with language fr-CA, voice V, no
        /// style, rate 1 and pitch 1.2 becomes "fr-CA_V__1.00_1.20", and profiles are separated by
        /// "|".
        /// </summary>
        public override string UniqueIdentifier =>
          $"ExternalService_{nameof(TextToSpeechData)}_{(int)ProviderType}_{DataProviderId}_{Address}_{Voice}_{Language}_{Format}_{Style}_{Rate.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}_{Pitch.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}_{LexiconFileId}_{string.Join("|", Voices.Select(v => $"{v.LanguageCode}_{v.Voice}_{v.Style}_{v.Rate.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}_{v.Pitch.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}"))}";
    }

    public class TextToSpeechData : BaseDatasourceData
    {
        protected readonly long? dataProviderId;
        public TextToSpeechProvider Provider { get; set; } = TextToSpeechProvider.AzureSpeechService;
        public List<VoiceProfile> Voices { get; set; } = new List<VoiceProfile>();
        /// <summary>
        /// Rate and pitch default to 1 and the lexicon id to 0. A null voices argument becomes an
        /// empty list, so Voices is not null after construction.
        /// </summary>
        public TextToSpeechData(TextToSpeechProvider provider, long? dataProviderId, DateTimeOffset lastUpdate, string address = null, string voice = null, string languageCode = null, string format = null, string style = null, decimal rate = 1m, decimal pitch = 1m, long lexiconFileId = 0, string lexiconFileUrl = null, List<VoiceProfile> voices = null)
        {
            this.dataProviderId = dataProviderId;
            Provider = provider;
            LastUpdate = lastUpdate;
            Address = address;
            Voice = voice;
            LanguageCode = languageCode;
            Format = format;
            Style = style;
            Rate = rate;
            Pitch = pitch;
            LexiconFileId = lexiconFileId;
            LexiconFileUrl = lexiconFileUrl;
            Voices = voices ?? new List<VoiceProfile>();
        }
        /// <summary>
        /// Uses the same layout as TextToSpeechComponent.UniqueIdentifier, so data built by
        /// GetDataAsync gives the same string as its component; LastUpdate and LexiconFileUrl take
        /// no part in it.
        /// </summary>
        public override string UniqueIdentifier => $"ExternalService_{nameof(TextToSpeechData)}_{(int)Provider}_{dataProviderId}_{Address}_{Voice}_{LanguageCode}_{Format}_{Style}_{Rate.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}_{Pitch.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}_{LexiconFileId}_{string.Join("|", Voices.Select(v => $"{v.LanguageCode}_{v.Voice}_{v.Style}_{v.Rate.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}_{v.Pitch.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)}"))}";
        public string Address { get; set; }
        public string Voice { get; set; }
        public string Style { get; set; }
        public string Format { get; set; }
        public decimal Rate { get; set; }
        public decimal Pitch { get; set; }
        public string LanguageCode { get; set; }
        public long LexiconFileId { get; set; }
        public string LexiconFileUrl { get; set; }
        
        /// <summary>
        /// Returns a fresh dictionary each call. Only a lexicon id above zero is passed to
        /// Clip.AddEntityUsage, under the File type's full name, so id 0 yields an empty result
        /// while id 42 is registered under File.
        /// </summary>
        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            Dictionary<string, ICollection<object>> entityInUse = new Dictionary<string, ICollection<object>>();

            if (LexiconFileId > 0)
            {
                Clip.AddEntityUsage(entityInUse, typeof(File).FullName, LexiconFileId);
            }

            return entityInUse;
        }
    }

    public class TextToSpeechFormat
    {
        public string DisplayName { get; set; }
        public string Value { get; set; }
    }

    public class TextToSpeechVoice
    {
        public string DisplayName { get; set; }
        public string Value { get; set; }
        public List<string> SupportedLangugages { get; set; } = new List<string>();
        public string Gender { get; set; }
        public List<string> Styles { get; set; } = new List<string>();
    }
}
