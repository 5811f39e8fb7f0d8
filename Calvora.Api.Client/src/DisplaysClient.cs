/*
 * Reads a player's display setup level by level: the displays on a player, the template links on a
 * display, and the color themes, components, dynamic fields and playlists on each link. It also
 * reads component configuration by kind. Every read is one Get call on the base class with ids
 * placed in a relative path, so a caller works down the chain, using ids from one level to ask for
 * the next. One method goes the other way and posts monitoring values. The interface mirrors the
 * class so consumers can depend on it instead.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.EvtaVel.Transport;

namespace Calvora.Api.Client
{
    public interface IDisplaysClient
    {
        Task<List<DisplayDefinition>> GetPlayerDisplaysAsync(long playerId, CancellationToken cancellationToken = default);
        Task<DisplayDefinition> GetPlayerDisplayAsync(long id, CancellationToken cancellationToken = default);
        Task<List<DisplayTemplateLink>> GetPlayerDisplayLinksAsync(long id, CancellationToken cancellationToken = default);
        Task<DisplayTemplateLink> GetPlayerDisplayLinkAsync(long id, CancellationToken cancellationToken = default);
        Task<List<DisplayTemplateLinkColorTheme>> GetPlayerDisplayLinkColorThemesAsync(long id, CancellationToken cancellationToken = default);
        Task<List<TemplateComponentConfiguration>> GetPlayerDisplayTemplateComponentsAsync(long id, CancellationToken cancellationToken = default);
        Task<List<DisplayTemplateDynamicField>> GetPlayerDisplayTemplateDynamicFieldsAsync(long id, CancellationToken cancellationToken = default);
        Task<DisplayTemplateDynamicField> GetPlayerDisplayTemplateDynamicFieldAsync(long id, CancellationToken cancellationToken = default);
        Task<DisplayScenario> GetDisplayScenarioAsync(long id, CancellationToken cancellationToken = default);
        Task<List<DisplayTemplateLinkPlaylist>> GetPlayerDisplayTemplatePlaylistsAsync(long id, bool? includePlaylists = null, CancellationToken cancellationToken = default);
        Task<DirectoryComponent> GetDirectoryComponentConfigurationAsync(long id, CancellationToken cancellationToken = default);
        Task<ExternalDataComponent> GetExternalDataComponentConfigurationAsync(long id, CancellationToken cancellationToken = default);
        Task<MotionDetectionComponent> GetMotionDetectionComponentConfigurationAsync(long id, CancellationToken cancellationToken = default);
        Task<TextToSpeechComponent> GetTextToSpeechComponentConfigurationAsync(long id, CancellationToken cancellationToken = default);
        Task<TransportComponent> GetTransportComponentConfigurationAsync(long id, CancellationToken cancellationToken = default);
        Task<WebFrameComponent> GetWebComponentConfigurationAsync(long id, CancellationToken cancellationToken = default);
        Task PostDisplayMonitoringValuesAsync(DisplayMonitoringValues values, CancellationToken cancellationToken = default);
    }

    public class DisplaysClient : ApiClientBase, IDisplaysClient
    {
        public DisplaysClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// Keyed by player id. Every other method here takes a display, link, field, scenario or
        /// component id instead.
        /// </summary>
        public Task<List<DisplayDefinition>> GetPlayerDisplaysAsync(long playerId, CancellationToken cancellationToken = default) => Get<List<DisplayDefinition>>($"api/players/{playerId}/displays", cancellationToken);
        /// <summary>
        /// Reads one display by its own id under the displays route.
        /// </summary>
        public Task<DisplayDefinition> GetPlayerDisplayAsync(long id, CancellationToken cancellationToken = default) => Get<DisplayDefinition>($"api/displays/{id}", cancellationToken);
        /// <summary>
        /// The id here is a display id. The calls that follow take a display link id instead.
        /// </summary>
        public Task<List<DisplayTemplateLink>> GetPlayerDisplayLinksAsync(long id, CancellationToken cancellationToken = default) => Get<List<DisplayTemplateLink>>($"api/displays/{id}/links", cancellationToken);
        /// <summary>
        /// From here on the id is a display link id, and the routes switch to the displaylinks
        /// root.
        /// </summary>
        public Task<DisplayTemplateLink> GetPlayerDisplayLinkAsync(long id, CancellationToken cancellationToken = default) => Get<DisplayTemplateLink>($"api/displaylinks/{id}", cancellationToken);
        /// <summary>
        /// Returns the color themes attached to one link as a list.
        /// </summary>
        public Task<List<DisplayTemplateLinkColorTheme>> GetPlayerDisplayLinkColorThemesAsync(long id, CancellationToken cancellationToken = default) => Get<List<DisplayTemplateLinkColorTheme>>($"api/displaylinks/{id}/colorthemes", cancellationToken);
        /// <summary>
        /// Returns the component configurations of the template on one link. The typed component
        /// calls further down take a component id instead.
        /// </summary>
        public Task<List<TemplateComponentConfiguration>> GetPlayerDisplayTemplateComponentsAsync(long id, CancellationToken cancellationToken = default) => Get<List<TemplateComponentConfiguration>>($"api/displaylinks/{id}/components", cancellationToken);
        /// <summary>
        /// Lists the dynamic fields on a link. The single-field call that follows takes a field id
        /// under a different root.
        /// </summary>
        public Task<List<DisplayTemplateDynamicField>> GetPlayerDisplayTemplateDynamicFieldsAsync(long id, CancellationToken cancellationToken = default) => Get<List<DisplayTemplateDynamicField>>($"api/displaylinks/{id}/dynamicfields", cancellationToken);
        public Task<DisplayTemplateDynamicField> GetPlayerDisplayTemplateDynamicFieldAsync(long id, CancellationToken cancellationToken = default) => Get<DisplayTemplateDynamicField>($"api/displaydynamicfields/{id}", cancellationToken);
        /// <summary>
        /// Looks up a scenario by scenario id. Its route shares no prefix with the display routes.
        /// </summary>
        public Task<DisplayScenario> GetDisplayScenarioAsync(long id, CancellationToken cancellationToken = default) => Get<DisplayScenario>($"api/scenarios/{id}", cancellationToken);
        /// <summary>
        /// A null includePlaylists is interpolated as an empty string, so the query carries
        /// includePlaylists= with no value. With id 7 and true the path becomes
        /// api/displaylinks/7/playlists?includePlaylists=True.
        /// </summary>
        public Task<List<DisplayTemplateLinkPlaylist>> GetPlayerDisplayTemplatePlaylistsAsync(long id, bool? includePlaylists = null, CancellationToken cancellationToken = default) => Get<List<DisplayTemplateLinkPlaylist>>($"api/displaylinks/{id}/playlists?includePlaylists={includePlaylists}", cancellationToken);
        /// <summary>
        /// These six typed component calls share the api/components/{kind}/{id} route and differ
        /// only in the kind segment and the result type. Adding a kind therefore takes one
        /// interface member and one line here.
        /// </summary>
        public Task<DirectoryComponent> GetDirectoryComponentConfigurationAsync(long id, CancellationToken cancellationToken = default) => Get<DirectoryComponent>($"api/components/directory/{id}", cancellationToken);
        public Task<ExternalDataComponent> GetExternalDataComponentConfigurationAsync(long id, CancellationToken cancellationToken = default) => Get<ExternalDataComponent>($"api/components/externaldata/{id}", cancellationToken);
        public Task<MotionDetectionComponent> GetMotionDetectionComponentConfigurationAsync(long id, CancellationToken cancellationToken = default) => Get<MotionDetectionComponent>($"api/components/motiondetection/{id}", cancellationToken);
        public Task<TextToSpeechComponent> GetTextToSpeechComponentConfigurationAsync(long id, CancellationToken cancellationToken = default) => Get<TextToSpeechComponent>($"api/components/texttospeech/{id}", cancellationToken);
        public Task<TransportComponent> GetTransportComponentConfigurationAsync(long id, CancellationToken cancellationToken = default) => Get<TransportComponent>($"api/components/transport/{id}", cancellationToken);
        /// <summary>
        /// The route segment is web, while the result type is WebFrameComponent.
        /// </summary>
        public Task<WebFrameComponent> GetWebComponentConfigurationAsync(long id, CancellationToken cancellationToken = default) => Get<WebFrameComponent>($"api/components/web/{id}", cancellationToken);
        /// <summary>
        /// Posts the values as the request body with no id in the path. Post&lt;object&gt; yields a
        /// Task&lt;object&gt;, which is returned as a plain Task, so callers can await completion
        /// but see no result.
        /// </summary>
        public Task PostDisplayMonitoringValuesAsync(DisplayMonitoringValues values, CancellationToken cancellationToken = default) => Post<object>($"api/displays/monitoringvalues", values, cancellationToken);
    }
}
