/*
 * Builds text-to-speech data for the Azure Speech Service and lists the voices and audio formats
 * it offers. The region and subscription key come from the provider's configuration values. They
 * are copied, with the component's voice settings and an optional lexicon file URL, into a data
 * object whose UniqueIdentifier describes the settings. Listing voices calls the region's
 * voices/list endpoint with the key, deserializes the JSON, and keeps only voices whose status is
 * "GA". The format list is fixed in code.
 */
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

using Calvora.Common.Logging;
using Calvora.Common.Scheduler;
using Calvora.Common.Utils;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.TextToSpeech;

using Calvora.ServerFileStore;

using Microsoft.Extensions.DependencyInjection;

using Newtonsoft.Json;

namespace Calvora.EvtaVel.BusinessLayer.TextToSpeech;

/// <summary>
/// Adds the service region and subscription key to the shared text-to-speech settings.
/// </summary>
public class MicrosoftCognitiveServicesTextToSpeechData : TextToSpeechData {

    public MicrosoftCognitiveServicesTextToSpeechData(TextToSpeechProvider provider, long dataProviderId, DateTimeOffset lastUpdate, string region, string key,
        string? address,
        string? voice = null,
        string? languageCode = null,
        string? format = null,
        string? style = null,
        decimal rate = 1,
        decimal pitch = 1,
        long lexiconFileId = 0,
        string? lexiconFileUrl = null,
        List<VoiceProfile>? voices = null) : base(provider, dataProviderId, lastUpdate, address, voice, languageCode, format, style, rate, pitch, lexiconFileId, lexiconFileUrl, voices) {
        Key = key;
        Region = region;
    }

    public string Key { get; set; }
    public string Region { get; set; }

    public override string UniqueIdentifier {
        get {
            // Rate and pitch use invariant "F2", so the separator stays a dot on any server
            // culture. For example, provider 7, address "a", voice "v", language "en-US", format
            // "F", no style, rate 1, pitch 1.5, lexicon 0 and no voices give
            // "ExternalService_TextToSpeechData_1_7_a_v_en-US_F__1.00_1.50_0_". Each voice profile
            // adds its own five fields, and profiles are joined with "|".
            return $"ExternalService_TextToSpeechData_1_{dataProviderId}_{Address}_{Voice}_{LanguageCode}_{Format}_{Style}_{Rate.ToString("F2", CultureInfo.InvariantCulture)}_{Pitch.ToString("F2", CultureInfo.InvariantCulture)}_{LexiconFileId}_{string.Join("|", Voices.Select(v => $"{v.LanguageCode}_{v.Voice}_{v.Style}_{v.Rate.ToString("F2", CultureInfo.InvariantCulture)}_{v.Pitch.ToString("F2", CultureInfo.InvariantCulture)}"))}";
        }
    }

}

[DataProviderDefinition("MicrosoftCognitiveServicesTextToSpeechDataProvider", "15ac4079-4468-449c-be87-76e4ed7745ef", false)]
public class MicrosoftCognitiveServicesTextToSpeechDataProvider : BaseTextToSpeechDataProvider<MicrosoftCognitiveServicesTextToSpeechData> {

    protected const string REGION_NAME = "RegionName";
    protected const string KEY = "Key";

    private readonly HttpClient httpClient;

    public MicrosoftCognitiveServicesTextToSpeechDataProvider(ICalvoraLogger logger, HttpClient httpClient, IScheduler? scheduler = null) : base(logger, scheduler) {
        this.httpClient = httpClient;
    }

    /// <summary>
    /// Takes the first configuration entry with the matching key name, or null when there is none.
    /// </summary>
    protected string? regionName => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == REGION_NAME)?.Value;
    protected string? key => Configuration.ConfigurationValues.FirstOrDefault(c => c.Key == KEY)?.Value;

    /// <summary>
    /// Declares the two text fields, region name and key, that the key lookups above read.
    /// </summary>
    public static IEnumerable<ConfigurationField> GetConfigurationFields() {
        return new List<ConfigurationField>() {
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = REGION_NAME },
            new ConfigurationField{ FieldType = DynamicFieldType.Text, KeyName = KEY },
        };
    }

    protected override Task<MicrosoftCognitiveServicesTextToSpeechData?> _GetDataForComponentAsync(TextToSpeechComponent component, DisplayTemplateLink link, IServiceProvider serviceProvider) {
        DateTimeOffset lastUpdate = component.LastUpdate;
        // Keeps the newer of the component and configuration timestamps, so a change to either one
        // moves lastUpdate forward.
        if (Configuration.LastUpdate > lastUpdate) {
            lastUpdate = Configuration.LastUpdate;
        }

        string? fileUrl = null;

        // With a lexicon file, its URL joins the file store's base URL for that storage instance
        // with the stored file name. Without one, fileUrl stays null.
        if (component.LexiconFile != null) {
            IFileStoreManager fileStoreManager = serviceProvider.GetService<IFileStoreManager>();

            fileUrl = WebUtils.CombineUrl(fileStoreManager.GetBaseUrlForInstance(FileStoreBaseContainersName.Data, component.LexiconFile.StorageInstanceId),
                component.LexiconFile.RealFileName);
        }

        // Nothing is awaited here, so the result is wrapped in a completed task.
        return Task.FromResult<MicrosoftCognitiveServicesTextToSpeechData?>(new MicrosoftCognitiveServicesTextToSpeechData(TextToSpeechProvider.AzureSpeechService, Configuration.Id, lastUpdate,
            regionName!, key!, component.Address, component.Voice, component.Language, component.Format, component.Style, component.Rate, component.Pitch, component.LexiconFileId, fileUrl, component.Voices));
    }

    public string? GetRegion() {
        return regionName;
    }

    public string? GetKey() {
        return key;
    }

    public override async Task<List<TextToSpeechVoice>> GetVoicesListAsync(IServiceProvider serviceProvider) {
        // The region becomes part of the host name, so only lowercase letters, digits and hyphens
        // are allowed. "westeurope" passes, while "West.Europe" throws before any request is sent.
        if (!Regex.IsMatch(regionName!, "^[a-z0-9\\-]+$")) {
            throw new InvalidOperationException("The region name contains invalid characters: " + regionName);
        }

        List<MicrosoftCognitiveServicesTextToSpeechDataProvider.MicrosoftCognitiveServicesVoiceInfo>? voicesList;

        string baseUrl = "https://" + regionName + ".tts.speech.microsoft.com/cognitiveservices/voices/list";

        using (HttpRequestMessage request = new(HttpMethod.Get, baseUrl)) {
            // Asks for HTTP/2 on this request.
            request.Version = new Version(2, 0);
            // The configured key goes in the subscription header that the endpoint uses to
            // authenticate.
            request.Headers.Add("Ocp-Apim-Subscription-Key", key);

            using HttpResponseMessage response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false)) {
                using (StreamReader streamReader = new StreamReader(stream))
                using (JsonTextReader reader = new JsonTextReader(streamReader)) {
                    JsonSerializer serializer = JsonSerializer.Create();
                    // Reads the JSON straight from the response stream rather than loading it into
                    // one string first.
                    voicesList = serializer.Deserialize<List<MicrosoftCognitiveServicesTextToSpeechDataProvider.MicrosoftCognitiveServicesVoiceInfo>>(reader);
                }
            }
        }

        // Only voices with status "GA" are kept. ShortName becomes the value and the fallback
        // display name, and the single Locale becomes a one-item language list.
        return voicesList!.Where(v => v.Status == "GA")
            .Select(v => new TextToSpeechVoice { DisplayName = v.DisplayName ?? v.ShortName, Value = v.ShortName, Gender = v.Gender, SupportedLangugages = new List<string>() { v.Locale }, Styles = v.StyleList })
            .ToList();
    }

    /// <summary>
    /// Holds one entry of the voices/list JSON. StyleList starts empty, so a voice whose JSON has
    /// no style field yields an empty Styles list.
    /// </summary>
    public class MicrosoftCognitiveServicesVoiceInfo {
        public string? Name { get; set; }
        public string? DisplayName { get; set; }
        public string? LocalName { get; set; }
        public string? ShortName { get; set; }
        public string? Gender { get; set; }
        public string? Locale { get; set; }
        public string? SampleRateHertz { get; set; }
        public string? VoiceType { get; set; }
        public string? Status { get; set; }
        public List<string> StyleList { get; set; } = new();
    }

    /// <summary>
    /// Returns a fresh list on each call, made of Mp3 mono entries at 24 and 16 kHz and two Opus
    /// mono entries.
    /// </summary>
    public override List<TextToSpeechFormat> GetAvailableFormats(IServiceProvider serviceProvider) {
        return new List<TextToSpeechFormat> {
            new TextToSpeechFormat{ Value = "Audio24Khz96KBitRateMonoMp3", DisplayName = "Mp3 Mono 24Khz 96K Bitrate" },
            new TextToSpeechFormat{ Value = "Audio24Khz48KBitRateMonoMp3", DisplayName = "Mp3 Mono 24Khz 48K Bitrate" },
            new TextToSpeechFormat{ Value = "Audio24Khz160KBitRateMonoMp3", DisplayName = "Mp3 Mono 24Khz 160K Bitrate" },
            new TextToSpeechFormat{ Value = "Audio16Khz32KBitRateMonoMp3", DisplayName = "Mp3 Mono 16Khz 32K Bitrate" },
            new TextToSpeechFormat{ Value = "Audio16Khz64KBitRateMonoMp3", DisplayName = "Mp3 Mono 16Khz 64K Bitrate" },
            new TextToSpeechFormat{ Value = "Audio16Khz128KBitRateMonoMp3", DisplayName = "Mp3 Mono 16Khz 128K Bitrate" },
            new TextToSpeechFormat{ Value = "Webm24Khz16BitMonoOpus", DisplayName = "Opus Mono 24Khz" },
            new TextToSpeechFormat{ Value = "Webm16Khz16BitMonoOpus", DisplayName = "Opus Mono 16Khz" }
        };
    }

}
