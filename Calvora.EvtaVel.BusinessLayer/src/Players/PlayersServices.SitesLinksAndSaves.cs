/*
 * Reads and saves players, displays, sites, preview links, signal connections, template components
 * and player heartbeats, and most members run an authorization check before touching storage. Most
 * data goes through _repositoryProvider: GetRepository reads or persists one entity type by key,
 * GetRepositoryRelated returns the children of a parent id, and results are narrowed with `as`.
 * Most save methods follow one order: check the entity for CreateOrUpdate, check resourcesToDelete
 * for Delete, then pass both to PersistAsync in a single call. Heartbeats and template color
 * themes use the Entity Framework context directly instead. Activation and link validation
 * authorize a resource object through _authorizationService and then hand off to private helpers.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.BusinessLayer.Alerts;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Identity;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.Preview;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using PlayerActivationPin = Calvora.EvtaVel.Products.Player.PlayerActivationPin;
using PlayerActivationSerial = Calvora.EvtaVel.Products.Player.PlayerActivationSerial;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
  public partial class PlayersServices : EvvavioBaseServices
  {
    /// <summary>
    /// Resolves a preview link's string key to the display it belongs to, with 0 standing for "no
    /// link found".
    /// </summary>
    public async Task<Int64> GetDisplayIdByPreviewGuid(string guid)
    {
      // The repository is keyed by the GUID string here, not by a numeric id; `as` yields null
      // when the result is missing or of another type.
      DisplayPreviewLink result = await this._repositoryProvider.GetRepository(typeof(DisplayPreviewLink)).GetAsync(guid).ConfigureAwait(false) as DisplayPreviewLink;

      // A missing link and a link with DisplayId 0 both come back as 0, so callers cannot tell
      // them apart.
      return result?.DisplayId ?? 0;
    }

    /// <summary>
    /// Returns the display's existing preview link. With generateIfNone it creates and stores one
    /// when none exists; without it, the result can be null.
    /// </summary>
    public async Task<Calvora.EvtaVel.Display.Preview.DisplayPreviewLink> GetDisplayPreviewLink(Int64 displayId, Boolean generateIfNone = false)
    {
      // The Read check on the parent display runs before the related links are loaded.
      await this.CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);

      IEnumerable<IBaseEntity> links = await this._repositoryProvider.GetRepositoryRelated(typeof(DisplayDefinition), typeof(List<DisplayPreviewLink>)).GetAsync(displayId).ConfigureAwait(false);

      // Only the first related link is used; any further links for the same display are ignored.
      DisplayPreviewLink link = (links as IEnumerable<DisplayPreviewLink>).FirstOrDefault();

      // A link is created only when both conditions hold. If generateIfNone is false and no link
      // exists, null is returned unchanged.
      if (link == null && generateIfNone)
      {
        // The new link gets a fresh random GUID as its lookup key, which GetDisplayIdByPreviewGuid
        // later resolves, plus a LinkId from GenerateLinkIdAsync.
        link = new Calvora.EvtaVel.Display.Preview.DisplayPreviewLink() { DisplayId = displayId, Guid = System.Guid.NewGuid().ToString(), LinkId = await GenerateLinkIdAsync().ConfigureAwait(false) };
        // Saving goes through SaveDisplayPreviewLinkAsync, so a second access check, this time for
        // CreateOrUpdate on the new link, runs before it is persisted.
        await this.SaveDisplayPreviewLinkAsync(link).ConfigureAwait(false);
      }

      return link;
    }

    /// <summary>
    /// O método retorna uma site
    /// </summary>
    /// <param name="siteId">Id da site</param>
    /// <returns>SiteModel</returns>
    public virtual async Task<Products.Site> GetSiteByIdAsync(Int64 siteId)
    {
      // A placeholder Site carrying only the id is enough for the Read check; the real entity is
      // loaded afterwards.
      await this.CheckAccessToEntityAsync(new Products.Site { Id = siteId }, Operations.Read).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(Products.Site)).GetAsync(siteId).ConfigureAwait(false) as Products.Site;
    }

    /// <summary>
    /// O método retorna as sites do grupo de contas.
    /// </summary>
    /// <param name="accountGroupId">Id do grupo de conta</param>
    /// <returns>Lista de SiteModel</returns>
    public async Task<IEnumerable<Products.Site>> GetSites(Int64 accountGroupId)
    {
      // Access is checked on the account group, not on each site, before the group's related sites
      // are read.
      await this.CheckAccessToEntityAsync(new Calvora.Common.AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepositoryRelated(typeof(Calvora.Common.AccountGroup), typeof(List<Products.Site>)).GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<Products.Site>;
    }

    /// <summary>
    /// O método grava uma site do grupo de contas.
    /// </summary>
    /// <param name="site">SiteModel</param>
    /// <param name="resourcesToDelete">Recursos a ser removidos</param>
    /// <returns>Id da site</returns>
    public async Task<SaveResult> SaveSiteAsync(Products.Site site, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // Both checks complete before PersistAsync, so the save and the deletions are submitted
      // together in one call.
      await this.CheckAccessToEntityAsync(site, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(Products.Site)).PersistAsync(site, resourcesToDelete).ConfigureAwait(false);
    }
    
    /// <summary>
    /// Uses the same check-then-persist sequence as the other save methods. GetDisplayPreviewLink
    /// also calls it when it generates a link.
    /// </summary>
    public async Task<Calvora.Common.SaveResult> SaveDisplayPreviewLinkAsync(Calvora.EvtaVel.Display.Preview.DisplayPreviewLink previewLink, IEnumerable<Calvora.Common.IBaseEntity> resourcesToDelete = null)
    {
      await this.CheckAccessToEntityAsync(previewLink, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Display.Preview.DisplayPreviewLink)).PersistAsync(previewLink, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// Maps a display to its owning player after a Read check on the display.
    /// </summary>
    public async Task<Int64> GetPlayerIdFromDisplayId(Int64 displayId)
    {
      await this.CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);

      DisplayDefinition display = await this._repositoryProvider.GetRepository(typeof(DisplayDefinition)).GetAsync(displayId).ConfigureAwait(false) as DisplayDefinition;

      // Reads PlayerId straight from the loaded display with no null guard.
      return display.PlayerId;
    }

    /// <summary>
    /// Resolves a template link to its display, then to the player through
    /// GetPlayerIdFromDisplayId, which runs its own Read check on that display.
    /// </summary>
    public async Task<Int64> GetPlayerIdFromDisplayTemplateLinkId(Int64 templateLinkId)
    {
      await this.CheckAccessToEntityAsync(new DisplayTemplateLink { Id = templateLinkId }, Operations.Read).ConfigureAwait(false);

      IBaseEntity link = await this._repositoryProvider.GetRepository(typeof(DisplayTemplateLink)).GetAsync(templateLinkId).ConfigureAwait(false);

      return await this.GetPlayerIdFromDisplayId((link as DisplayTemplateLink).DisplayId);
    }
    
    /// <summary>
    /// Records that a player is alive by inserting or refreshing its single heartbeat row through
    /// the EF context.
    /// </summary>
    public async Task SaveHeartbeatAsync(Int64 playerId)
    {
      // Authorizes an Update on a PlayerHeartbeat resource built from the id, using the
      // requirement from GetJalbeNorAuthorizationRequirement, and throws AuthorizationException
      // when that does not succeed.
      if (!(await _authorizationService.AuthorizeAsync(this.Identity.User, new PlayerHeartbeat { PlayerId = playerId }, GetJalbeNorAuthorizationRequirement(Operations.Update)).ConfigureAwait(false)).Succeeded)
      {
        throw new AuthorizationException("playerHeartbeat", "player", playerId.ToString(), Operations.Update);
      }
      
      // Only the first matching row is used, so one heartbeat per player is assumed.
      DAL.Entities.PlayerHeartbeat heartbeat = await _context.PlayersHeartbeat.FirstOrDefaultAsync(p => p.PlayerId == playerId).ConfigureAwait(false);

      if (heartbeat == null)
      {
        // The first heartbeat creates the row with CheckedFlag 0. LastUpdate uses local DateTime
        // while the audit dates use DateTimeOffset.
        heartbeat = new DAL.Entities.PlayerHeartbeat { CheckedFlag = 0, PlayerId = playerId, LastUpdate = DateTime.Now, CreationDate = DateTimeOffset.Now, ModificationDate = DateTimeOffset.Now };
        _context.PlayersHeartbeat.Add(heartbeat);
      }
      else
      {
        // Attach makes sure the context tracks the row, so the timestamp changes below are written
        // as an update by SaveChangesAsync.
        _context.PlayersHeartbeat.Attach(heartbeat);
        heartbeat.LastUpdate = DateTime.Now;
        heartbeat.ModificationDate = DateTimeOffset.Now;
      }

      // One SaveChangesAsync commits either the insert or the update.
      await _context.SaveChangesAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Lists the color themes tied to a display template link, with optional eager loading of
    /// themes and their entries.
    /// </summary>
    public async Task<IEnumerable<DisplayTemplateLinkColorTheme>> GetDisplayTemplateLinkColorThemesAsync(Int64 linkId, Boolean includeThemes = false, Boolean includeThemesEntries = false)
    {
      // The Read check targets the template link; the query below filters by
      // PlayerDisplayTemplateId, which holds that link's id.
      await this.CheckAccessToEntityAsync(new DisplayTemplateLink { Id = linkId }, Operations.Read).ConfigureAwait(false);

      IQueryable<DAL.Entities.PlayerDisplayTemplateColorTheme> queryable = this._context.PlayerDisplayTemplateColorThemes.Where(t => t.PlayerDisplayTemplateId == linkId);

      // includeThemesEntries only matters together with includeThemes. For example, (false, true)
      // falls through both branches and loads neither themes nor entries.
      if (includeThemes && includeThemesEntries)
      {
        queryable = queryable.Include(t => t.ColorTheme).ThenInclude(t => t.ColorThemeEntries);
      }
      else if (includeThemes)
      {
        queryable = queryable.Include(t => t.ColorTheme);
      }

      // The query runs against the database here. Mapping happens afterwards in memory, so the
      // includes decide which navigation data AutoMapper can see.
      List<DAL.Entities.PlayerDisplayTemplateColorTheme> db = await queryable.ToListAsync().ConfigureAwait(false);

      // Each database row maps to one DisplayTemplateLinkColorTheme. ToList materializes the
      // result so the mapping is not deferred to the caller.
      return db.Select(t => this._mapper.Map<DisplayTemplateLinkColorTheme>(t)).ToList();
    }

    public async Task<DisplayTemplateDynamicField> GetDynamicField(Int64 fieldId)
    {
      // Read access is checked on the field id before the field is loaded by key.
      await this.CheckAccessToEntityAsync(new DisplayTemplateDynamicField { Id = fieldId }, Operations.Read).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(DisplayTemplateDynamicField)).GetAsync(fieldId).ConfigureAwait(false) as DisplayTemplateDynamicField;
    }


    public async Task<PlayerSignalConnection> GetPlayerSignalConnection(Int64 id)
    {
      // A placeholder with only the id is passed to the Read check before the connection is
      // fetched.
      await this.CheckAccessToEntityAsync(new PlayerSignalConnection() { Id = id }, Operations.Read).ConfigureAwait(false);

      return  await this._repositoryProvider.GetRepository(typeof(PlayerSignalConnection)).GetAsync(id).ConfigureAwait(false) as PlayerSignalConnection;
    }

    public async Task<IEnumerable<PlayerSignalConnection>> GetPlayerSignalConnections(Int64 playerId)
    {
      // Access is checked on the parent player, then its related signal connections are read.
      await this.CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepositoryRelated(typeof(Calvora.EvtaVel.Products.Player.PlayerDefinition), typeof(List<Products.Player.PlayerSignalConnection>)).GetAsync(playerId).ConfigureAwait(false) as IEnumerable<PlayerSignalConnection>;
    }

    /// <summary>
    /// Unlike the other save methods, this one picks a specific operation instead of
    /// CreateOrUpdate.
    /// </summary>
    public async Task<SaveResult> SavePlayerSignalConnections(PlayerSignalConnection signalConnection, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // An Id above 0 is treated as an existing record and checked for Update. An Id of 0 or any
      // negative value is checked for Create.
      if (signalConnection.Id > 0)
      {
        await this.CheckAccessToEntityAsync(signalConnection, Operations.Update).ConfigureAwait(false);
      }
      else
      {
        await this.CheckAccessToEntityAsync(signalConnection, Operations.Create).ConfigureAwait(false);
      }

      // Deletion rights are checked only after the create or update check.
      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(PlayerSignalConnection)).PersistAsync(signalConnection, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// O método valida o pin de ativação do player.
    /// </summary>
    /// <param name="pin">Pin</param>
    /// <param name="platform">plataforma</param>
    /// <param name="qrActivation">Ativação por QR code</param>
    /// <returns>Resultado da ativação</returns>
    public async Task<Calvora.EvtaVel.Products.Player.PlayerActivationPinResult> ValidateAndUseActivationPinAsync(string pin, string platform = null, Boolean qrActivation = false)
    {
      // Authorizes an Update on a PlayerActivationPin resource holding the pin before any
      // validation, and throws AuthorizationException if that fails.
      if (!(await _authorizationService.AuthorizeAsync(this.Identity.User, new PlayerActivationPin { Pin = pin }, GetJalbeNorAuthorizationRequirement(Operations.Update)).ConfigureAwait(false)).Succeeded)
      {
        throw new AuthorizationException("PlayerActivationPin", "", Operations.Update);
      }

      // The pin, platform and QR flag go unchanged to _ValidateAndUseActivationPinAsync, which
      // produces the activation result.
      return await _ValidateAndUseActivationPinAsync(pin, platform, qrActivation).ConfigureAwait(false);
    }
    /// <summary>
    /// O método valida o serial de ativação do player.
    /// </summary>
    /// <param name="serial">Serial</param>
    /// <param name="platform">plataforma</param>
    /// <returns>Resultado da ativação</returns>
    public async Task<Calvora.EvtaVel.Products.Player.PlayerActivationPinResult> ValidateAndUseSerialAsync(string serial, string platform = null)
    {
      // Mirrors the pin flow but authorizes a PlayerActivationSerial resource holding the serial.
      if (!(await _authorizationService.AuthorizeAsync(this.Identity.User, new PlayerActivationSerial { Serial = serial }, GetJalbeNorAuthorizationRequirement(Operations.Update)).ConfigureAwait(false)).Succeeded)
      {
        throw new AuthorizationException("PlayerActivationSerial", "", Operations.Update);
      }

      // The serial and platform go unchanged to _ValidateAndUseSerialAsync.
      return await _ValidateAndUseSerialAsync(serial, platform).ConfigureAwait(false);
    }

    /// <summary>
    /// Checks a link identifier and its type, and returns the player resolved by
    /// GetPlayerIdByLinkAsync.
    /// </summary>
    public async Task<PlayerActivationLinkResult> ValidatePreviewLinkAsync(string identifier, string type)
    {
      // Only Read is required here, unlike the Update required for pin and serial activation.
      if (!(await _authorizationService.AuthorizeAsync(this.Identity.User, new PlayerActivationLink { Identifier = identifier, IdentifierType = type }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded)
      {
        throw new AuthorizationException("PlayerActivationLink", "", Operations.Read);
      }

      return await GetPlayerIdByLinkAsync(identifier, type).ConfigureAwait(false);
    }

    /// <summary>
    /// O método grava um campo dinâmico.
    /// </summary>
    /// <param name="field">Campo dinâmico</param>
    /// <param name="resourcesToDelete">Recursos a ser removidos</param>
    /// <returns>Id do campo dinâmico</returns>
    public async Task<SaveResult> SaveDisplayTemplateFieldAsync(DisplayTemplateDynamicField field, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // Uses the same check-then-persist sequence as the other component saves.
      await this.CheckAccessToEntityAsync(field, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(DisplayTemplateDynamicField)).PersistAsync(field, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// O método grava um player.
    /// </summary>
    /// <param name="player">Player</param>
    /// <param name="resourcesToDelete">Recursos a ser removidos</param>
    /// <returns>Id do player</returns>
    public virtual async Task<SaveResult> SavePlayerAsync(PlayerDefinition player, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // The player is checked for CreateOrUpdate, and each resource to delete is checked for
      // Delete, before PersistAsync receives both.
      await this.CheckAccessToEntityAsync(player, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(PlayerDefinition)).PersistAsync(player, resourcesToDelete).ConfigureAwait(false);
    }
    
    /// <summary>
    /// O método grava um plano de exibição.
    /// </summary>
    /// <param name="display">Plano de exibição</param>
    /// <param name="resourcesToDelete">Recursos a ser removidos</param>
    /// <returns>Id do plano de exibição</returns>
    public async Task<SaveResult> SaveDisplayAsync(DisplayDefinition display, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // The display is checked before the deletions; both checks finish before the repository
      // persists.
      await this.CheckAccessToEntityAsync(display, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete);

      return await this._repositoryProvider.GetRepository(typeof(DisplayDefinition)).PersistAsync(display, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// O método grava as configurações do player.
    /// </summary>
    /// <param name="configs">Configurações</param>
    /// <param name="resourcesToDelete">Recursos a ser removidos</param>
    /// <returns>Id das configurações</returns>
    public async Task<SaveResult> SaveDisplayBrightSignConfigurationsAsync(DisplayDefinitionBrightSignConfigurations configs, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // The configuration entity is authorized like any other entity and persisted through its own
      // typed repository.
      await this.CheckAccessToEntityAsync(configs, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete);

      return await this._repositoryProvider.GetRepository(typeof(DisplayDefinitionBrightSignConfigurations)).PersistAsync(configs, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// O método grava um arquivo vinculado ao plano de exibição.
    /// </summary>
    /// <param name="link">Arquivo vinculado</param>
    /// <param name="resourcesToDelete">Arquivos a ser removidos</param>
    /// <returns>Id do arquivo vinculado</returns>
    public async Task<SaveResult> SaveDisplayTemplateLinkAsync(DisplayTemplateLink link, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // The template link and the resources to delete are checked first, then persisted together.
      await this.CheckAccessToEntityAsync(link, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete);

      return await this._repositoryProvider.GetRepository(typeof(DisplayTemplateLink)).PersistAsync(link, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// O método grava uma playlist de um template.
    /// </summary>
    /// <param name="link">Template</param>
    /// <param name="resourcesToDelete">Recurso a ser removidos</param>
    /// <returns>Id da playlist</returns>
    public async Task<SaveResult> SaveDisplayTemplateLinkPlaylistAsync(DisplayTemplateLinkPlaylist link, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      // The playlist and its deletions are checked and then handed to one PersistAsync call.
      await this.CheckAccessToEntityAsync(link, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(DisplayTemplateLinkPlaylist)).PersistAsync(link, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// Directory components follow the same order: CreateOrUpdate check, Delete check, then
    /// persist.
    /// </summary>
    public async Task<SaveResult> SaveDirectoryComponentAsync(Calvora.EvtaVel.Data.Directory.DirectoryComponent directoryComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      await this.CheckAccessToEntityAsync(directoryComponent, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Data.Directory.DirectoryComponent)).PersistAsync(directoryComponent, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// Motion detection components are authorized and persisted in the same order as the other
    /// components.
    /// </summary>
    public async Task<SaveResult> SaveMotionDetectionComponentAsync(MotionDetectionComponent motionDetectionComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      await this.CheckAccessToEntityAsync(motionDetectionComponent, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(MotionDetectionComponent)).PersistAsync(motionDetectionComponent, resourcesToDelete).ConfigureAwait(false);
    }

    /// <summary>
    /// Text-to-speech components follow the same order, using the repository for their fully
    /// qualified type.
    /// </summary>
    public async Task<SaveResult> SaveTextToSpeechComponentAsync(Calvora.EvtaVel.TextToSpeech.TextToSpeechComponent textToSpeechComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
    {
      await this.CheckAccessToEntityAsync(textToSpeechComponent, Operations.CreateOrUpdate).ConfigureAwait(false);

      await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

      return await this._repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.TextToSpeech.TextToSpeechComponent)).PersistAsync(textToSpeechComponent, resourcesToDelete).ConfigureAwait(false);
    }
  }
}
