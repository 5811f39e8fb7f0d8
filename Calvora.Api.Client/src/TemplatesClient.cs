/*
 * Exposes the template, dynamic field, template component, color theme, data source, data source
 * link and data group endpoints as one-line calls that build a relative path and pass it to the
 * inherited Get or Post helper. Reads put the id in the path. Saves post the whole entity to the
 * collection path and come back as a SaveResult. Child lists hang off the parent's path, such as
 * templates/{id}/dynamicfields.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Template;

namespace Calvora.Api.Client
{
    public class TemplatesClient : ApiClientBase, ITemplatesClient
    {
        public TemplatesClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        /// <summary>
        /// id is the template's own id, and the same id drives the dynamicfields, files, themes and
        /// datasourcelinks child paths below.
        /// </summary>
        public Task<TemplateDefinition> GetTemplateAsync(long id, CancellationToken cancellationToken = default) => Get<TemplateDefinition>($"api/templates/{id}", cancellationToken);
        public Task<SaveResult> SaveTemplateAsync(TemplateDefinition template, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/templates", template, cancellationToken);
        /// <summary>
        /// Lists fields by template id, whereas GetDynamicFieldAsync takes a field id and reads the
        /// top-level dynamicfields path.
        /// </summary>
        public Task<List<DynamicFieldDefinition>> GetDynamicFieldForTemplateAsync(long id, CancellationToken cancellationToken = default) => Get<List<DynamicFieldDefinition>>($"api/templates/{id}/dynamicfields", cancellationToken);
        public Task<DynamicFieldDefinition> GetDynamicFieldAsync(long id, CancellationToken cancellationToken = default) => Get<DynamicFieldDefinition>($"api/dynamicfields/{id}", cancellationToken);
        public Task<SaveResult> SaveDynamicFieldAsync(DynamicFieldDefinition field, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/dynamicfields", field, cancellationToken);
        public Task<TemplateComponent> GetTemplateComponentAsync(long id, CancellationToken cancellationToken = default) => Get<TemplateComponent>($"api/templatecomponents/{id}", cancellationToken);
        public Task<SaveResult> SaveTemplateComponentAsync(TemplateComponent templateComponent, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/templatecomponents", templateComponent, cancellationToken);
        /// <summary>
        /// A null includeFile is interpolated as an empty value, giving files?includeFile=, while
        /// true and false appear as True and False.
        /// </summary>
        public Task<List<TemplateDefinitionFile>> GetTemplateFilesAsync(long id, bool? includeFile = null, CancellationToken cancellationToken = default) => Get<List<TemplateDefinitionFile>>($"api/templates/{id}/files?includeFile={includeFile}", cancellationToken);
        /// <summary>
        /// Themes come back as the same TemplateDefinitionFile type as files, only from the themes
        /// path and with an includeTheme flag.
        /// </summary>
        public Task<List<TemplateDefinitionFile>> GetTemplateThemesAsync(long id, bool? includeTheme = null, CancellationToken cancellationToken = default) => Get<List<TemplateDefinitionFile>>($"api/templates/{id}/themes?includeTheme={includeTheme}", cancellationToken);
        public Task<List<TemplateDataSourceLink>> GetTemplateDataSourceLinksAsync(long id, CancellationToken cancellationToken = default) => Get<List<TemplateDataSourceLink>>($"api/templates/{id}/datasourcelinks", cancellationToken);
        /// <summary>
        /// includeEntries follows the same null-to-empty rule, and GetColorThemeEntriesAsync reads
        /// the entries separately by theme id.
        /// </summary>
        public Task<ColorTheme> GetColorThemeAsync(long id, bool? includeEntries = null, CancellationToken cancellationToken = default) => Get<ColorTheme>($"api/colorthemes/{id}?includeEntries={includeEntries}", cancellationToken);
        public Task<SaveResult> SaveColorThemeAsync(ColorTheme colorTheme, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/colorthemes", colorTheme, cancellationToken);
        public Task<List<ColorThemeEntry>> GetColorThemeEntriesAsync(long id, CancellationToken cancellationToken = default) => Get<List<ColorThemeEntry>>($"api/colorthemes/{id}/entries", cancellationToken);
        /// <summary>
        /// Here id is an entry id, not a theme id, and the read goes to the top-level
        /// colorthemeentries path.
        /// </summary>
        public Task<ColorThemeEntry> GetColorThemeEntryAsync(long id, CancellationToken cancellationToken = default) => Get<ColorThemeEntry>($"api/colorthemeentries/{id}", cancellationToken);
        public Task<SaveResult> SaveColorThemeEntryAsync(ColorThemeEntry entry, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/colorthemeentries", entry, cancellationToken);
        /// <summary>
        /// Data sources and their links each have their own save and read paths, while the links of
        /// one template come from GetTemplateDataSourceLinksAsync.
        /// </summary>
        public Task<SaveResult> SaveDataSourceAsync(TemplateDataSource dataSource, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/datasources", dataSource, cancellationToken);
        public Task<TemplateDataSource> GetDataSourceAsync(long id, CancellationToken cancellationToken = default) => Get<TemplateDataSource>($"api/datasources/{id}", cancellationToken);
        public Task<SaveResult> SaveDataSourceLinkAsync(TemplateDataSourceLink dataSourceLink, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/datasourcelinks", dataSourceLink, cancellationToken);
        public Task<TemplateDataSourceLink> GetDataSourceLinkAsync(long id, CancellationToken cancellationToken = default) => Get<TemplateDataSourceLink>($"api/datasourcelinks/{id}", cancellationToken);
        /// <summary>
        /// accountGroupId is a non-nullable long, so the query always carries a number, unlike the
        /// nullable flags above.
        /// </summary>
        public Task<List<DataGroup>> GetGroupsInAccountAsync(long accountGroupId, CancellationToken cancellationToken = default) => Get<List<DataGroup>>($"api/templates/groups?accountGroupId={accountGroupId}", cancellationToken);
        public Task<SaveResult> SaveDataGroupAsync(DataGroup group, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/templates/groups", group, cancellationToken);
        public Task<DataGroup> GetGroupAsync(long id, CancellationToken cancellationToken = default) => Get<DataGroup>($"api/templates/groups/{id}", cancellationToken);
        /// <summary>
        /// id is a data group id here; the templates and the nested groups of that group come from
        /// its two child paths, so walking a group tree takes one GetDataGroupsInDataGroupAsync
        /// call per group.
        /// </summary>
        public Task<List<TemplateDefinition>> GetTemplatesInGroupAsync(long id, CancellationToken cancellationToken = default) => Get<List<TemplateDefinition>>($"api/templates/groups/{id}/templates", cancellationToken);
        public Task<List<DataGroup>> GetDataGroupsInDataGroupAsync(long id, CancellationToken cancellationToken = default) => Get<List<DataGroup>>($"api/templates/groups/{id}/groups", cancellationToken);
    }
}
