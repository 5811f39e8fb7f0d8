/*
 * Builds what a player needs to render a display or a preview: a player definition plus its data,
 * or an incremental update of clips, urgent messages, files, file groups and fonts. Each public
 * entry point checks read access, wraps its subject (display, player, template link, zone,
 * playlist, message, template, clip or urgent message) in a preview display object with a dummy
 * display id, and has the shared entity crawler load the entity graph. Most entry points then pass
 * that preview to one private helper, which saves it in the definition provider's cache, checks
 * nested playlists for circular references and asks the provider for definition and data under the
 * dummy id. The instance holds mutable state across calls: the crawler's flags, the player id in
 * the player info and the provider's local data provider switch.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Data.Messages;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.Preview;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iplayer;
using Calvora.EvtaVel.Iplayer.ModelDefinition;
using Calvora.EvtaVel.Iplayer.Update;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Players;
/// <summary>
/// Composes the base service with helper services so that access checks, repository lookups and
/// definition building share one context and one identity.
/// </summary>
public  class IplayerServices(Calvora.DAL.Entities.IxraNix context, Microsoft.AspNetCore.Authorization.IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IServiceProvider services) : EvvavioBaseServices(context, authorizationService, mapper, repositoryProvider: repositoryProvider) {
	/// <summary>
	/// Receives the player id from the display, player, template link, playlist, clip and identity
	/// paths; the preview paths set it before the preview is built.
	/// </summary>
	private readonly PlayerInfo _playerInfo = new();
	/// <summary>
	/// One crawler serves every call on this instance, so the AllowDisabled flag is set again
	/// before each load and AllowedDisabledTypes keeps whatever value was last assigned to it.
	/// </summary>
	private readonly EntitiesCrawler _entitiesCrawler = new();
	/// <summary>
	/// Held as the interface but cast to DefinitionProvider where a preview must be cached, so the
	/// registered implementation has to be that class.
	/// </summary>
	private readonly IDefinitionProvider _definitionProvider = services.GetRequiredService<IDefinitionProvider>();
	/// <summary>
	/// The helper services are built from the same service provider, but each instance gets its own
	/// copies; they receive identities only through _AttachIdentity below.
	/// </summary>
	private readonly PlayersServices playersServices = ActivatorUtilities.CreateInstance<PlayersServices>(services);
	private readonly UrgentMessageServices urgentMessageServices = ActivatorUtilities.CreateInstance<UrgentMessageServices>(services);
	private readonly PlaylistServices _playlistServices = ActivatorUtilities.CreateInstance<PlaylistServices>(services);

	/// <summary>
	/// When true, the definition provider is told not to use a local data provider, so data
	/// providers are included in the built data; it is read each time a preview is cached.
	/// </summary>
	public bool IncludeDataProviders { get; set; }

	/// <summary>
	/// Forwards a fixed "now" to the definition provider, so schedules and validity dates are
	/// evaluated at that time instead of the clock.
	/// </summary>
	public void SetOverrideCurrentTime(DateTime overrideTime) => _definitionProvider.SetOverrideCurrentTime(overrideTime);

	/// <summary>
	/// Pushes the identity into the player and playlist helpers so their own access checks run for
	/// the same caller; the urgent message helper is not given it here.
	/// </summary>
	protected override void _AttachIdentity(IEvvavioIdentity identity) {
		base._AttachIdentity(identity);
		playersServices.AttachIdentity(identity);
		_playlistServices.AttachIdentity(identity);
	}

	/// <summary>
	/// Returns only the data part for a real display id, with no preview caching; false is the same
	/// flag value the preview helper passes when it fetches data.
	/// </summary>
	public async Task<PlayerData> GetDisplayDataAsync(long id, IplayerFilePath filePath) {
		await CheckAccessToEntityAsync(new EvtaVel.Display.DisplayDefinition { Id = id }, Operations.Read).ConfigureAwait(false);
		return await _definitionProvider.GetPlayerDataAsync(id, false, filePath).ConfigureAwait(false);
	}

	public async Task<IplayerDefinition> GetDisplayDefinitionAsync(long id) {
		await CheckAccessToEntityAsync(new EvtaVel.Display.DisplayDefinition { Id = id }, Operations.Read).ConfigureAwait(false);
		return await _GetDisplayDefinitionAsync(id).ConfigureAwait(false);
	}

	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForDisplay(long displayId, IplayerFilePath filePath = null) {
		await CheckAccessToEntityAsync(new EvtaVel.Display.DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);
		// FirstAsync throws when no PlayerDisplay row has this id, while a row whose PlayerId is
		// null gives 0.
		_playerInfo.PlayerId = await _context.PlayerDisplay.Where(pd => pd.Id == displayId).Select(pd => pd.PlayerId ?? 0).FirstAsync().ConfigureAwait(false);
		// The real display id serves as the dummy id, so the provider's cached entry for this
		// preview is keyed the same as the display.
		PreviewDisplayDefinition preview = new PreviewDisplayDefinition() { DummyDisplayId = displayId };
		_entitiesCrawler.AllowDisabled = false;
		await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);
		return await GetDisplayDefinitionAndDataForPreview(preview, filePath).ConfigureAwait(false);
	}

	/// Metodo para obtener el definition y la data a partir de un playerId
	/// playerId
	/// definiciones de ficheros
	/// definitionandata
	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForPlayer(long playerId, IplayerFilePath filePath = null) {
		await CheckAccessToEntityAsync(new EvtaVel.Products.Player.PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

		_playerInfo.PlayerId = playerId;
		// Picks the player's active, non-deleted display; when there is none, FirstOrDefaultAsync
		// yields 0 and the preview is built for dummy id 0.
		long displayId = await _context.PlayerDisplay.Where(pd => pd.PlayerId == playerId && pd.Active == 1 && !pd.Deleted).Select(pd => pd.Id).FirstOrDefaultAsync().ConfigureAwait(false);

		PreviewDisplayDefinition preview = new() { DummyDisplayId = displayId };
		_entitiesCrawler.AllowDisabled = false;
		await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);
		return await GetDisplayDefinitionAndDataForPreview(preview, filePath).ConfigureAwait(false);
	}

	/// Metodo para obtener el definition y la data a partir de un preview guid 
	/// es similar a GetDisplayDefinitionAndDataForPlayer
	/// guid de un display
	/// parametros para los ficheros sslproxy
	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForDisplayWithGuid(string guid, IplayerFilePath filePath = null) {
		// Access is not checked here because GetDisplayDefinitionAndDataForDisplay performs the
		// check once the guid resolves to a display.
		long displayId = await playersServices.GetDisplayIdByPreviewGuid(guid).ConfigureAwait(false);
		// Ids of zero or below mean the guid matched no display, and the caller gets null rather
		// than an empty result.
		if (displayId > 0) {
			return await GetDisplayDefinitionAndDataForDisplay(displayId, filePath).ConfigureAwait(false);
		}
		return null;
	}

	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForTemplateLink(long templateLinkId, IplayerFilePath filePath = null) {
		await CheckAccessToEntityAsync(new EvtaVel.Display.DisplayTemplateLink { Id = templateLinkId }, Operations.Read).ConfigureAwait(false);
		// The negated link id is the dummy id, so template link 42 is cached as display -42; when
		// the link has no display row or its display has no player, PlayerId becomes -1.
		PreviewDisplayTemplateLink previewLink = new() {
			DummyDisplayId = -templateLinkId,
			TemplateLinkId = templateLinkId,
			PlayerId = await _context.PlayerDisplayTemplates.Where(p => p.Id == templateLinkId).Select(p => p.Display.PlayerId).FirstOrDefaultAsync().ConfigureAwait(false) ?? -1
		};
		_playerInfo.PlayerId = previewLink.PlayerId;
		_entitiesCrawler.AllowDisabled = false;
		// Lets the crawler keep DisplayTemplateLink entities even though disabled entities are
		// otherwise rejected, so a disabled link can still be previewed.
		_entitiesCrawler.AllowedDisabledTypes = [typeof(EvtaVel.Display.DisplayTemplateLink)];
		await _entitiesCrawler.LoadRelatedEntitiesAsync(previewLink, _repositoryProvider).ConfigureAwait(false);
		return await GetDisplayDefinitionAndDataForPreview(previewLink, filePath).ConfigureAwait(false);
	}

	// Este se llama cuando se les pasa un DisplayModelLink y una zona
	/// <param name="templateLinkId">El id del modelo en la tabla de relaciones entre los displays y los modelos</param>
	/// <param name="zoneName">El nombre de la zona del modelo</param>
	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForZone(long templateLinkId, string zoneName, IplayerFilePath filePath = null) {
		await CheckAccessToEntityAsync(new EvtaVel.Display.DisplayTemplateLink { Id = templateLinkId }, Operations.Read).ConfigureAwait(false);
		DisplayTemplateLink templateLink = await playersServices.GetDisplayTemplateLinkAsync(templateLinkId).ConfigureAwait(false);

		_entitiesCrawler.AllowDisabled = false;
		// The crawl has to fill templateLink.Playlists and their TemplateComponent before the zone
		// lookup below can match on it.
		await _entitiesCrawler.LoadRelatedEntitiesAsync(templateLink, _repositoryProvider).ConfigureAwait(false);

		// The zone is matched by the template component's name and the first match wins; an
		// unknown zone name returns null instead of an empty preview.
		DisplayTemplateLinkPlaylist playlistLink = templateLink.Playlists.FirstOrDefault(p => p.TemplateComponent.Name == zoneName);
		if (playlistLink == null) {
			return null;
		}

		// The preview is seeded with the zone's playlist, the component's size and the link's
		// color themes before the playlist path fills in ids, language, color theme and player.
		PreviewPlaylist preview = new()
		{
			Playlist = playlistLink.Playlist,
			Width = (int?)playlistLink.TemplateComponent.Width,
			Height = (int?)playlistLink.TemplateComponent.Height,
			ColorThemes = templateLink.ColorThemes
		};

		return await GetDisplayDefinitionAndDataForPlaylist(playlistLink.PlaylistId, templateLinkId, filePath, preview).ConfigureAwait(false);
	}

	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForPlaylist(long playlistId, long templateLinkId = 0, IplayerFilePath filePath = null, PreviewPlaylist previewPlaylist = null) {
		await CheckAccessToEntityAsync(new EvtaVel.Playlist.PlaylistDefinition { Id = playlistId }, Operations.Read).ConfigureAwait(false);
		// A caller-supplied preview keeps its playlist, size and themes; only the ids are
		// overwritten, and unlike the other paths the dummy id is the positive playlist id.
		previewPlaylist ??= new PreviewPlaylist();
		previewPlaylist.DummyDisplayId = playlistId;
		previewPlaylist.PlaylistId = playlistId;

		// With a template link, language, color theme and player come from that link; only its
		// first linked color theme is used, and a missing player falls back to -1.
		if (templateLinkId > 0) {
			previewPlaylist.LanguageCode = await _context.PlayerDisplayTemplates.Where(t => t.Id == templateLinkId).Select(t => t.LanguageCode).FirstOrDefaultAsync().ConfigureAwait(false);
			DisplayTemplateLinkColorTheme linkColorTheme = (await playersServices.GetDisplayTemplateLinkColorThemesAsync(templateLinkId).ConfigureAwait(false)).FirstOrDefault();
			if (linkColorTheme != null) {
				previewPlaylist.ColorThemeId = linkColorTheme.ColorThemeId;
			}
			previewPlaylist.PlayerId = await _context.PlayerDisplayTemplates.Where(p => p.Id == templateLinkId).Select(p => p.Display.PlayerId).FirstOrDefaultAsync().ConfigureAwait(false) ?? -1;
			_playerInfo.PlayerId = previewPlaylist.PlayerId;
		}
		else {
			// Without a positive link id, the color theme is looked up in the link color theme
			// table using the templateLinkId value as passed.
			previewPlaylist.ColorThemeId = await _context.PlayerDisplayTemplateColorThemes.Where(t => t.PlayerDisplayTemplateId == templateLinkId).Select(t => t.ColorThemeId).FirstOrDefaultAsync().ConfigureAwait(false);
		}

		_entitiesCrawler.AllowDisabled = false;
		await _entitiesCrawler.LoadRelatedEntitiesAsync(previewPlaylist, _repositoryProvider).ConfigureAwait(false);
		return await GetDisplayDefinitionAndDataForPreview(previewPlaylist, filePath).ConfigureAwait(false);
	}

	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForMessage(long messageId, long messageCollectionTemplateId = 0, IplayerFilePath filePath = null, long displayModelLinkId = 0) {
		// A message id of zero or below skips the access check, so a template can be previewed
		// with no message behind it.
		if (messageId > 0) {
			await CheckAccessToEntityAsync(new EvtaVel.Data.Messages.MessageItem { Id = messageId }, Operations.Read).ConfigureAwait(false);
		}
		// A positive template id argument wins; otherwise the template comes from the message's
		// collection, and a missing message gives the query's default value.
		PreviewDisplayMessage preview = new() {
			DummyDisplayId = -messageId,
			MessageId = messageId,
			MessageCollectionTemplateId = messageCollectionTemplateId > 0 ? messageCollectionTemplateId : await _context.MessageItem.Where(m => m.Id == messageId).Select(m => m.MessageCollection.TemplateId).FirstOrDefaultAsync().ConfigureAwait(false)
		};
		// The color theme is the first one linked to the template, and stays null when there is no
		// positive template id.
		preview.ColorThemeId = preview.MessageCollectionTemplateId > 0 ? await _context.TemplateColorThemes.Where(t => t.TemplateId == preview.MessageCollectionTemplateId).Select(t => t.ColorThemeId).FirstOrDefaultAsync().ConfigureAwait(false) : null;
		// The display link only supplies the language; if it cannot be loaded the language is left
		// null.
		if (displayModelLinkId > 0) {
			DisplayTemplateLink dmlink = await playersServices.GetDisplayTemplateLinkAsync(displayModelLinkId).ConfigureAwait(false);
			preview.DisplayLinkLanguage = dmlink?.LanguageCode;
		}
		_entitiesCrawler.AllowDisabled = false;
		await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);
		return await GetDisplayDefinitionAndDataForPreview(preview, filePath).ConfigureAwait(false);
	}

	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForTemplate(long templateId, IplayerFilePath filePath = null, long displayModelLinkId = 0) {
		PreviewDisplayTemplate preview = new() {
			DummyDisplayId = -templateId,
			TemplateId = templateId
		};
		if (displayModelLinkId > 0) {
			await CheckAccessToEntityAsync(new EvtaVel.Display.DisplayTemplateLink { Id = displayModelLinkId }, Operations.Read).ConfigureAwait(false);
			DisplayTemplateLink dmlink = await playersServices.GetDisplayTemplateLinkAsync(displayModelLinkId).ConfigureAwait(false);
			preview.DisplayLinkLanguage = dmlink?.LanguageCode;
		}
		_entitiesCrawler.AllowDisabled = false;
		await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);
		// The template itself is only known after the crawl, so its access check has to follow
		// LoadRelatedEntitiesAsync.
		await CheckAccessToEntityAsync(preview.Template, Operations.Read).ConfigureAwait(false);
		IplayerDefinitionAndData result = await GetDisplayDefinitionAndDataForPreview(preview, filePath).ConfigureAwait(false);
		// Binds the first data source of the first element in the first zone of the first page of
		// the first clip to the template's first model data source name; any empty level here
		// throws.
		result.Definition.ScreenContent.Playlist.Elements.Cast<IplayerClipBase>().First().Layout.Pages[0].Zones[0].Content.Elements[0].DataSources.First().UniqueIdentifier = preview.Template.DataSources.First().ModelDsName;

		// Adds empty data under that same name, so the player gets an entry for the bound data
		// source even though no real data was fetched.
		result.Data.Add(preview.Template.DataSources.First().ModelDsName, new EmptyDatasourceData(preview.Template.DataSources.First().ModelDsName));

		return result;
	}

	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForClip(long clipId, long templateLinkId = 0, IplayerFilePath filePath = null, bool ignoreSchedule = false) {
		await CheckAccessToEntityAsync(new EvtaVel.Playlist.Clips.Clip { Id = clipId }, Operations.Read).ConfigureAwait(false);
		PreviewDisplayClip preview = new() {
			DummyDisplayId = -clipId,
			ClipId = clipId
		};
		// The preview takes the preferred size of the playlist that holds the clip.
		PlaylistDefinition playlist = await _playlistServices.GetPlaylistOfAClipAsync(clipId).ConfigureAwait(false);
		preview.Height = playlist.PreferredHeight;
		preview.Width = playlist.PreferredWidth;
		// A positive template link supplies language, first color theme and player (or -1);
		// otherwise the clip's own color theme is used.
		if (templateLinkId > 0) {
			preview.LanguageCode = await _context.PlayerDisplayTemplates.Where(t => t.Id == templateLinkId).Select(t => t.LanguageCode).FirstOrDefaultAsync().ConfigureAwait(false);
			DisplayTemplateLinkColorTheme colorLink = (await playersServices.GetDisplayTemplateLinkColorThemesAsync(templateLinkId).ConfigureAwait(false)).FirstOrDefault();
			if (colorLink != null) {
				preview.ColorThemeId = colorLink.ColorThemeId;
			}
			preview.PlayerId = await _context.PlayerDisplayTemplates.Where(p => p.Id == templateLinkId).Select(p => p.Display.PlayerId).FirstOrDefaultAsync().ConfigureAwait(false) ?? -1;
			_playerInfo.PlayerId = preview.PlayerId;
		}
		else {
			preview.ColorThemeId = await _playlistServices.GetColorThemeIdForClip(clipId).ConfigureAwait(false);
		}
		_entitiesCrawler.AllowDisabled = false;
		// The clip is loaded separately so it can be altered for preview before the crawl sees it.
		var clip = await _playlistServices.GetClipAsync(clipId).ConfigureAwait(false);
		clip.Active = true; // for preview the clip is always active
		// Replacing all validity dates with one open start at DateTime.MinValue and clearing
		// schedules makes the clip appear regardless of date or time.
		if (ignoreSchedule) {
			clip.ValidityDates.Clear();
			clip.ValidityDates.Add(new ClipDates { StartDate = DateTime.MinValue });
			clip.ClipSchedules.Clear();
		}
		// The altered clip goes into the crawler's cache before the preview is crawled, so the
		// crawl can use this instance and not a freshly loaded one.
		_entitiesCrawler.AddToCache(clip, true);
		await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);
		return await GetDisplayDefinitionAndDataForPreview(preview, filePath).ConfigureAwait(false);
	}

	public async Task<IplayerUpdate> GetClipsWithData(List<long> clipsIds, IplayerFilePath filePath = null) {
		// When the caller is a player, its own id becomes the player id for the data being built.
		if (Identity is PlayerIdentity identity) {
			_playerInfo.PlayerId = identity.Id;
		}
		_definitionProvider.SupportsLocalDataProvider = !IncludeDataProviders;
		_entitiesCrawler.AllowDisabled = false;
		List<Clip> clips = [];
		// Each clip is access-checked, loaded and crawled in turn; a failed check stops the whole
		// request.
		foreach (long clipId in clipsIds) {
			await CheckAccessToEntityAsync(new EvtaVel.Playlist.Clips.Clip { Id = clipId }, Operations.Read).ConfigureAwait(false);
			Clip clip = await _playlistServices.GetClipAsync(clipId).ConfigureAwait(false);
			clips.Add(clip);
			await _entitiesCrawler.LoadRelatedEntitiesAsync(clip, _repositoryProvider).ConfigureAwait(false);
		}
		// Clips are grouped by playlist and each group is checked as the children of that
		// playlist, so a nested playlist that leads back to it throws.
		foreach (var playlistGroup in clips.GroupBy(c => c.PlaylistId)) {
			ValidateCircularReferenceForClips(playlistGroup, playlistGroup.Key, []);
		}

		IplayerUpdate update = new();
		// The first clip id, negated, is the dummy id, so an empty id list throws at First; zero
		// size leaves sizing unset for this clip-only update.
		PreviewDisplayClips preview = new() {
			DummyDisplayId = -clipsIds.First(),
			Clips = clips,
			Height = 0,
			Width = 0
		};
		await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);
		await ((DefinitionProvider)_definitionProvider).SaveDisplayInCache(preview).ConfigureAwait(false);
		// Files, file groups and fonts are picked from the whole related entity graph by exact
		// runtime type, so subclasses of these types are not picked up.
		Dictionary<IBaseEntity, List<IBaseEntity>> relatedCache = EntitiesCrawler.GetAllRelatedEntities(preview.GetDisplayDefinition(), true);
		List<Calvora.EvtaVel.Files.File> files = [.. relatedCache.Where(e => e.Key.GetType() == typeof(Calvora.EvtaVel.Files.File)).Select(f => f.Key as Calvora.EvtaVel.Files.File)];
		List<FileGroup> fileGroups = [.. relatedCache.Where(e => e.Key.GetType() == typeof(FileGroup)).Select(f => f.Key as FileGroup)];
		var fonts = relatedCache.Keys.Where(v => v.GetType() == typeof(Calvora.Common.Fonts.FontFamily)).Select(f => f as Calvora.Common.Fonts.FontFamily).ToList();
		// Data is requested with the flag set to true, whereas the full preview helper passes
		// false.
		PlayerData pData = await _definitionProvider.GetPlayerDataAsync(preview.DummyDisplayId, true, filePath).ConfigureAwait(false);

		foreach (Clip clip in clips) { 
			update.AddClip(clip);
		}
		update.AddDatasources(pData.DataWrapper);
		update.AddDataProviders(pData.DataProviders);
		update.Files = files;
		update.FileGroups = fileGroups;
		update.FontFamilies = fonts;
		return update;
	}

	public async Task<IplayerUpdate> GetUrgentMessagesWithData(List<long> urgentMessageIds, IplayerFilePath filePath = null) {
		List<UrgentMessageConfig> urgentMessages = [];
		List<UrgentMessageConfig> deleted = [];

		_entitiesCrawler.AllowDisabled = false;

		// Deleted urgent messages are kept aside uncrawled and still added to the update, so the
		// player learns of their deletion.
		foreach (long urgentMessageId in urgentMessageIds) {
			await CheckAccessToEntityAsync(new UrgentMessageConfig() { Id = urgentMessageId }, Operations.Read).ConfigureAwait(false);
			UrgentMessageConfig urgentMessage = await urgentMessageServices.GetUrgentMessageAsync(urgentMessageId, true).ConfigureAwait(false);
			if (!urgentMessage.Deleted)
			{
				urgentMessages.Add(urgentMessage);
				_ = await _entitiesCrawler.LoadRelatedEntitiesAsync(urgentMessage, _repositoryProvider).ConfigureAwait(false);
			}
			else
				deleted.Add(urgentMessage);
		}
		IplayerUpdate update = new();
		foreach (UrgentMessageConfig uMsg in deleted)
		{
			update.AddUrgentMessage(uMsg);
		}

		// With no live messages, the update carries only the deleted ones and no preview is cached
		// or data built.
		if (urgentMessages.Count == 0)
		{
			return update;
		}


		// As with clips, the first requested id, negated, is the dummy id, even when that message
		// was one of the deleted ones.
		PreviewDisplayUrgentMessages preview = new() {
			DummyDisplayId = -urgentMessageIds.First(),
			UrgentMessages = urgentMessages,
			Height = 0,
			Width = 0
		};
		_ = await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);

		await ((DefinitionProvider)_definitionProvider).SaveDisplayInCache(preview).ConfigureAwait(false);

		_ = EntitiesCrawler.GetAllRelatedEntities(preview.GetDisplayDefinition(), true).Keys.Where(v => v.GetType() == typeof(Calvora.Common.Fonts.FontFamily)).ToList();


		PlayerData pData = await _definitionProvider.GetPlayerDataAsync(preview.DummyDisplayId, true, filePath).ConfigureAwait(false);

		var files = new List<Calvora.EvtaVel.Files.File>();
		var fileGroups = new List<FileGroup>();
		// Files and file groups are gathered per message and then deduplicated, since several
		// messages can refer to the same file.
		foreach (UrgentMessageConfig urgentMessage in urgentMessages)
		{
			update.AddUrgentMessage(urgentMessage);
			files.AddRange([.. EntitiesCrawler.GetAllRelatedEntities(urgentMessage, true).Where(e => e.Key.GetType() == typeof(Calvora.EvtaVel.Files.File)).Select(f => f.Key as Calvora.EvtaVel.Files.File)]);
			fileGroups.AddRange([.. EntitiesCrawler.GetAllRelatedEntities(urgentMessage, true).Where(e => e.Key.GetType() == typeof(FileGroup)).Select(f => f.Key as FileGroup)]);
		}
		update.AddDatasources(pData.DataWrapper);
		update.Files = files.Distinct().ToList();
		update.FileGroups = fileGroups.Distinct().ToList();
		return update;
	}

	public async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForUrgentMessage(long urgentMessageId, long templateId = 0, IplayerFilePath filePath = null) {
		// An id of zero or below skips the access check, so a template can be previewed without an
		// existing urgent message.
		if (urgentMessageId > 0) {
			await CheckAccessToEntityAsync(new UrgentMessageConfig { Id = urgentMessageId }, Operations.Read).ConfigureAwait(false);
		}
		PreviewDisplayUrgentMessage preview = new() {
			DummyDisplayId = -urgentMessageId,
			UrgentMessageId = urgentMessageId,
			TemplateId = templateId
		};
		_entitiesCrawler.AllowDisabled = false;
		await _entitiesCrawler.LoadRelatedEntitiesAsync(preview, _repositoryProvider).ConfigureAwait(false);
		return await GetDisplayDefinitionAndDataForPreview(preview, filePath).ConfigureAwait(false);
	}

	/// <summary>
	/// Starts the check from a playlist by treating its clips as children of its id.
	/// </summary>
	internal static void ValidateCircularReferenceForPlaylist(PlaylistDefinition playlist, HashSet<long> visitedPlaylists) => ValidateCircularReferenceForClips(playlist.Clips, playlist.Id, visitedPlaylists);

	/// <summary>
	/// Depth-first search where visitedPlaylists holds only the current path: for 1 to 2 to 1 the
	/// set is {1,2} when clip 1 is met, so it throws; for 1 holding two clips of playlist 3,
	/// playlist 3 is added and removed again, so the second visit passes.
	/// </summary>
	internal static void ValidateCircularReferenceForClips(IEnumerable<Clip> clips, long parentPlaylistId, HashSet<long> visitedPlaylists) {
		if (visitedPlaylists.Contains(parentPlaylistId)) {
			throw new BusinessLayerException($"Circular reference detected for playlist with id {parentPlaylistId}", false);
		}
		_ = visitedPlaylists.Add(parentPlaylistId);
		foreach (Clip playlistClip in clips.Where(c => c.ClipType == PlaylistClipType.Playlist)) {
			// The nested id is checked before recursing, so a cycle is caught even when the nested
			// playlist object was not loaded.
			if (visitedPlaylists.Contains((playlistClip as PlaylistClip).PlaylistClipPlaylistId)) {
				throw new BusinessLayerException($"Circular reference detected for playlist with id {(playlistClip as PlaylistClip).PlaylistClipPlaylistId}", false);
			}
			if ((playlistClip as PlaylistClip).PlaylistClipPlaylist != null) {
				ValidateCircularReferenceForPlaylist((playlistClip as PlaylistClip).PlaylistClipPlaylist, visitedPlaylists);
			}
		}
		// Reference clips count only when their target is loaded and is itself a playlist clip;
		// their target playlist is then checked the same way.
		foreach (Clip referenceClip in clips.Where(c => c.ClipType == PlaylistClipType.ReferenceClip && (c as ReferenceClip).TargetClip != null && (c as ReferenceClip).TargetClip.ClipType == PlaylistClipType.Playlist)) {
			if (visitedPlaylists.Contains(((referenceClip as ReferenceClip).TargetClip as PlaylistClip).PlaylistClipPlaylistId)) {
				throw new BusinessLayerException($"Circular reference detected for playlist with id {((referenceClip as ReferenceClip).TargetClip as PlaylistClip).PlaylistClipPlaylistId}", false);
			}
			if (((referenceClip as ReferenceClip).TargetClip as PlaylistClip).PlaylistClipPlaylist != null) {
				ValidateCircularReferenceForPlaylist(((referenceClip as ReferenceClip).TargetClip as PlaylistClip).PlaylistClipPlaylist, visitedPlaylists);
			}
		}
		// Removing the id on the way back keeps the set to the current path, so shared but acyclic
		// playlists are not rejected.
		_ = visitedPlaylists.Remove(parentPlaylistId);
	}


	/// <summary>
	/// A null preview returns an empty definition-and-data object instead of throwing.
	/// </summary>
	private async Task<IplayerDefinitionAndData> GetDisplayDefinitionAndDataForPreview(IPreviewDisplay previewDisplay, IplayerFilePath filePath) {
		IplayerDefinitionAndData definitionAndData = new();
		if (previewDisplay != null) {
			_definitionProvider.SupportsLocalDataProvider = !IncludeDataProviders;
			// The preview must be cached before the calls below, because definition and data are
			// then requested by its dummy id.
			await ((DefinitionProvider)_definitionProvider).SaveDisplayInCache(previewDisplay).ConfigureAwait(false);

			DisplayDefinition display = previewDisplay.GetDisplayDefinition();
			_ = EntitiesCrawler.GetAllRelatedEntities(display, true).Keys.Where(v => v.GetType() == typeof(Calvora.Common.Fonts.FontFamily)).ToList();
			// Every playlist attached to a template link of the display is checked with a fresh
			// path set, so separate links may reuse the same playlist.
			if (display?.TemplateLinks?.Count > 0) {
				foreach (DisplayTemplateLink tLink in display.TemplateLinks) {
					foreach (PlaylistDefinition playlist in tLink.Playlists.Select(p => p.Playlist).Where(p => p != null)) {
						ValidateCircularReferenceForPlaylist(playlist, []);
					}
				}
			}
			definitionAndData.Definition = await _definitionProvider.GetPlayerDefinitionAsync(previewDisplay.DummyDisplayId, filePath).ConfigureAwait(false);
			definitionAndData.Data = await _definitionProvider.GetPlayerDataAsync(previewDisplay.DummyDisplayId, false, filePath).ConfigureAwait(false);
		}
		return definitionAndData;
	}

	/// <summary>
	/// Builds the definition for a real display id with file paths based on the instance's file
	/// base URLs, with no access check of its own.
	/// </summary>
	internal async Task<IplayerDefinition> _GetDisplayDefinitionAsync(long id) => await _definitionProvider.GetPlayerDefinitionAsync(id, new IplayerFilePath { FilesBaseUrlPerInstances = await GetEvvavioFilesBaseUrls().ConfigureAwait(false) }).ConfigureAwait(false);
}
