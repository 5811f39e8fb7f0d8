using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Transport;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using EvvavioEntities = Calvora.DAL.Entities.IxraNix;
using PartnerForm = Calvora.Common.PartnerForm;
using PlayerActivationPin = Calvora.DAL.Entities.PlayerActivationPin;
using PlayerActivationSerial = Calvora.DAL.Entities.PlayerActivationSerial;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public partial class PlayersServices : EvvavioBaseServices
    {
#if OTHER_VARIANT // a repeat of _playlistServices in PlayersServices.cs; one copy is built
        public Calvora.EvtaVel.BusinessLayer.Playlists.PlaylistServices _playlistServices
        {
            get;
        }
#endif

        public async Task<SaveResult> SaveTransportComponentAsync(TransportComponent transportComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await this.CheckAccessToEntityAsync(transportComponent, Operations.CreateOrUpdate, null, false).ConfigureAwait(false);
            await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, false).ConfigureAwait(false);
            return await this._repositoryProvider.GetRepository(typeof(TransportComponent)).PersistAsync(transportComponent, resourcesToDelete, true).ConfigureAwait(false);
        }

        public async Task<SaveResult> SaveWebComponentAsync(WebFrameComponent webComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await this.CheckAccessToEntityAsync(webComponent, Operations.CreateOrUpdate, null, false).ConfigureAwait(false);
            await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, false).ConfigureAwait(false);
            return await this._repositoryProvider.GetRepository(typeof(WebFrameComponent)).PersistAsync(webComponent, resourcesToDelete, true).ConfigureAwait(false);
        }

        public async Task<SaveResult> SaveExternalDataComponentAsync(ExternalDataComponent externalDataComponent, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await this.CheckAccessToEntityAsync(externalDataComponent, Operations.CreateOrUpdate, null, false).ConfigureAwait(false);
            await this.CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete, false).ConfigureAwait(false);
            return await this._repositoryProvider.GetRepository(typeof(ExternalDataComponent)).PersistAsync(externalDataComponent, resourcesToDelete, true).ConfigureAwait(false);
        }

        internal async Task<PlayerActivationPinResult> _ValidateAndUseActivationPinAsync(string pin, string platform = null, bool qrActivation = false)
        {
            PlayerActivationPin dbPin = await EntityFrameworkQueryableExtensions.FirstOrDefaultAsync<PlayerActivationPin>(this._context.PlayerActivationPins, (Expression<Func<PlayerActivationPin, bool>>)(p => p.Pin == pin && (p.UsedDate == new DateTimeOffset?())), new CancellationToken()).ConfigureAwait(false);
            if (dbPin != null)
            {
                AccountGroup topLevelAg = await HierarchyUtils.GetAccountGroupForPlayerAsync(this._context, this._mapper, dbPin.PlayerId).ConfigureAwait(false);
                long topLevelAgId = await HierarchyUtils.GetTopLevelAccountGroupAsync(this._context, new long?(topLevelAg.Id)).ConfigureAwait(false);
                GroupAccount topLevelAccount = await HierarchyUtils.GetGroupAccountByIdAsync(this._context, topLevelAgId, false).ConfigureAwait(false);
                if (!topLevelAccount.Active || topLevelAccount.ExpirationDate.HasValue && topLevelAccount.ExpirationDate.Value < DateTimeOffset.UtcNow)
                    return new PlayerActivationPinResult(false, "ERR_ACCOUNT_DISABLED: The account is either disabled or expired");
                if (qrActivation && topLevelAccount != null && !topLevelAccount.AllowCodeActivation)
                    return new PlayerActivationPinResult(false, "ERR_QRCODE_DISALLOWED: QR code device activation not allowed");
                if (!string.IsNullOrEmpty(platform) && !await ValidatePlayerConfiguration(dbPin.PlayerId, platform).ConfigureAwait(false))
                    return new PlayerActivationPinResult(false, "ERR_PLAYER_TYPE: validate player type in studio");    
                string activationResult = await ActivatePlayerAsync(dbPin.PlayerId).ConfigureAwait(false);
                if (activationResult != "SUCCESS")
                    return new PlayerActivationPinResult(false, activationResult);

                _context.PlayerActivationPins.Attach(dbPin);
                dbPin.UsedDate = new DateTimeOffset?(DateTimeOffset.Now);
                await _context.SaveChangesAsync(new CancellationToken()).ConfigureAwait(false);
                return new PlayerActivationPinResult(true, dbPin.PlayerId);
            }
            return new PlayerActivationPinResult(false, "ERR_INVALID_PIN: failed to validate pin");

        }

        private async Task<bool> ValidatePlayerConfiguration(long playerId, string platform)
        {
            // The player's type is its ProductType; the generic Player type accepts any platform.
            var playerType = (Calvora.EvtaVel.Products.ProductTypes)await _context.Players.Where(p => p.Id == playerId).Select(p => p.ProductType).FirstOrDefaultAsync();

            if (playerType != Calvora.EvtaVel.Products.ProductTypes.Player)
            {
                if (playerType.ToString().ToLower() != platform.ToLower())
                    return false;
            }

            return true;
        }

        internal async Task<PlayerActivationPinResult> _ValidateAndUseSerialAsync(string serial, string platform = null)
        {
            PlayerActivationSerial dbPin = await (from p in this._context.PlayerActivationSerials
                                                  orderby p.Id descending
                                                  select p)
                                                  .FirstOrDefaultAsync(p => p.Serial == serial && p.UsedDate == null && p.Player.Deleted == false)
                                                  .ConfigureAwait(false);
            if (dbPin != null)
            {
                if (!string.IsNullOrEmpty(platform) &&
                    !await ValidatePlayerConfiguration(dbPin.PlayerId, platform).ConfigureAwait(false))
                    return new PlayerActivationPinResult(false, "ERR_PLAYER_TYPE: validate player configuration in studio");

                string activationResult = await this.ActivatePlayerAsync(dbPin.PlayerId).ConfigureAwait(false);

                if (activationResult != "SUCCESS")
                    return new PlayerActivationPinResult(false, activationResult);

                this._context.PlayerActivationSerials.Attach(dbPin);
                dbPin.UsedDate = new DateTimeOffset?(DateTimeOffset.Now);
                await this._context.SaveChangesAsync(new CancellationToken()).ConfigureAwait(false);
                return new PlayerActivationPinResult(true, dbPin.PlayerId);
            }
            return new PlayerActivationPinResult(false, "ERR_INVALID_SERIAL: failed to validate serial");
        }

#if OTHER_VARIANT // a repeat of ActivatePlayerAsync in PlayersServices.CopyActivationAlertsLogs.cs; one copy is built
        private async Task<string> ActivatePlayerAsync(long playerId)
        {
            PlayerConfiguration configuration = await _context.PlayerConfiguration.FirstOrDefaultAsync(pc => pc.PlayerId == playerId).ConfigureAwait(false);

            if(configuration == null)
            {
                configuration = new PlayerConfiguration()
                {
                    PlayerId = playerId
                };

                _context.PlayerConfiguration.Add(configuration);
                await _context.SaveChangesAsync();
            }

            configuration.ActivationDateTime = new DateTimeOffset?(DateTimeOffset.Now);
            await _context.SaveChangesAsync().ConfigureAwait(false);

            return "SUCCESS";
        }
#endif


#if OTHER_VARIANT // another variant of this method, built on members this tree lacks; not compiled
        /// <summary>
        /// Validates and registers a display preview link
        /// </summary>
        /// <param name="identifier">The link id</param>
        internal async Task<PlayerActivationLinkResult> _ValidatePreviewLinkAsync(string identifier, string linkType)
        {
            string trimmedGuid = identifier.Replace("-", "").ToLower();

            PlayerDisplayPreviewLink dbLink = await EntityFrameworkQueryableExtensions.FirstOrDefaultAsync<PlayerDisplayPreviewLink>((IQueryable<PlayerDisplayPreviewLink>)this._context.PlayerDisplayPreviewLinks, (Expression<Func<PlayerDisplayPreviewLink, bool>>)(p => p.Guid == trimmedGuid), new CancellationToken()).ConfigureAwait(false);
            if (dbLink == null)
                return new PlayerActivationLinkResult(false, "ERR_INVALID_LINK: Invalid link");

            if (!string.IsNullOrEmpty(linkType) && dbLink.Platform != linkType)
                return new PlayerActivationLinkResult(false, "ERR_INVALID_LINK_TYPE: Invalid link type");

            dbLink.LastUsedDate = new DateTimeOffset?(DateTimeOffset.Now);
            await this._context.SaveChangesAsync(new CancellationToken()).ConfigureAwait(false);
            return new PlayerActivationLinkResult(true, dbLink.PlayerDisplay.PlayerId);
        }
#endif

        /// <summary>
        /// Gets the player id from guid on new id link
        /// </summary>
        public async Task<long?> GetPlayerIdFromDisplayPreviewGuid(Guid guid)
        {
            string stringGuid = guid.ToString().ToLower();
            return await EntityFrameworkQueryableExtensions.FirstOrDefaultAsync<long?>(from p in this._context.PlayerDisplayPreviewLinks
                                                                                       where p.Guid == stringGuid
                                                                                       select p.PlayerDisplay.PlayerId, new CancellationToken()).ConfigureAwait(false);
        }

        /// <summary>Gets the playlists of a display template link </summary>
        public async Task<IEnumerable<DisplayTemplateLinkPlaylist>> GetPlaylistZonesOfDisplayTemplateLinkAsync(long linkId)
        {
            await this.CheckAccessToEntityAsync(new DisplayTemplateLink()
            {
                Id = linkId
            }, Operations.Read, null, false).ConfigureAwait(false);
            return await this._repositoryProvider.GetRepositoryRelated(typeof(DisplayTemplateLink), typeof(List<DisplayTemplateLinkPlaylist>)).GetAsync(linkId, new CancellationToken()) as IEnumerable<DisplayTemplateLinkPlaylist>;
        }

        internal async Task<List<DisplayTemplateLinkPlaylist>> _GetPlaylistsForLinkAsync(long linkId, bool includePlaylist = true)
        {
            List<DisplayTemplateLinkPlaylist> playlistZones = new List<DisplayTemplateLinkPlaylist>();
            foreach (DisplayPlaylistZone pz in await EntityFrameworkQueryableExtensions.ToListAsync<DisplayPlaylistZone>(from pz in this._context.DisplayPlaylistsZones
                                                                                                                         where pz.DisplayId == linkId
                                                                                                                         select pz, new CancellationToken()).ConfigureAwait(false))
            {
                DisplayTemplateLinkPlaylist playlistZone = await this._GetPlaylistZone(pz.Id, includePlaylist).ConfigureAwait(false);
                playlistZones.Add(playlistZone);
            }
            return playlistZones;
        }

        internal async Task<DisplayTemplateDynamicField> _GetTemplateDynamicField(long id)
        {
            PlayerDisplayTemplateDynamicInputValue valueDb = await this._context.PlayerDisplayTemplateDynamicInputValues.FindAsync(new object[] { id }).ConfigureAwait(false);
            if (valueDb != null)
                return this._mapper.Map<DisplayTemplateDynamicField>(valueDb);
            return null;
        }

        internal async Task<DisplayTemplateLinkPlaylist> _GetPlaylistZone(long id, bool includePlaylist = true)
        {
            DisplayPlaylistZone zoneDb = await EntityFrameworkQueryableExtensions.FirstOrDefaultAsync<DisplayPlaylistZone>(EntityFrameworkQueryableExtensions.Include<DisplayPlaylistZone, TemplateComponent>((IQueryable<DisplayPlaylistZone>)this._context.DisplayPlaylistsZones, (Expression<Func<DisplayPlaylistZone, TemplateComponent>>)(pz => pz.TemplateComponent)), (Expression<Func<DisplayPlaylistZone, bool>>)(pz => pz.Id == id), new CancellationToken()).ConfigureAwait(false);
            if (zoneDb != null)
            {
                DisplayTemplateLinkPlaylist playlistZone = this._mapper.Map<DisplayTemplateLinkPlaylist>(zoneDb);
                if (includePlaylist)
                    playlistZone.Playlist = await this._playlistServices.GetPlaylistAsync(zoneDb.PlaylistId).ConfigureAwait(false);
                return playlistZone;
            }
            return null;
        }

        internal async Task<Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot> _GetPlayerDisplayScreenshotAsync(long id)
        {
            Calvora.DAL.Entities.PlayerDisplayScreenshot dbScreenshot = await EntityFrameworkQueryableExtensions.FirstOrDefaultAsync<Calvora.DAL.Entities.PlayerDisplayScreenshot>(this._context.PlayerDisplayScreenshots, (Expression<Func<Calvora.DAL.Entities.PlayerDisplayScreenshot, bool>>)(s => s.Id == id), new CancellationToken()).ConfigureAwait(false);
            if (dbScreenshot != null)
                return this._mapper.Map<Calvora.DAL.Entities.PlayerDisplayScreenshot, Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot>(dbScreenshot);
            return null;
        }

        internal async Task<StreamWithType> _GetPlayerDisplayScreenshotContentAsync(long id)
        {
            if (this._fileStoreManager == null)
                throw new InvalidOperationException("No filestore manager was provided");
            Calvora.DAL.Entities.PlayerDisplayScreenshot dbScreenshot = await EntityFrameworkQueryableExtensions.FirstOrDefaultAsync<Calvora.DAL.Entities.PlayerDisplayScreenshot>(this._context.PlayerDisplayScreenshots, (Expression<Func<Calvora.DAL.Entities.PlayerDisplayScreenshot, bool>>)(s => s.Id == id), new CancellationToken()).ConfigureAwait(false);
            if (dbScreenshot != null)
            {
                IFileStoreContainer container = await this._fileStoreManager.GetContainerByName(FileStoreBaseContainersName.Screenshots, dbScreenshot.StorageInstanceId).ConfigureAwait(false);
                if (container == null)
                    throw new InvalidOperationException("No screenshots store is configured for this instance");
                IFileStoreFile fileStoreFile = await container.GetFileAsync(Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot.GetFileName(dbScreenshot.Guid, dbScreenshot.FileExtension), true).ConfigureAwait(false);
                if (fileStoreFile != null)
                    return new StreamWithType()
                    {
                        Stream = await fileStoreFile.GetStreamAsync().ConfigureAwait(false),
                        ContentType = fileStoreFile.ContentType
                    };
            }
            return null;
        }

        internal async Task<SaveResult> _SavePlayerDisplayScreenshotAsync(Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot screenshot)
        {
            if (this._fileStoreManager == null)
                throw new InvalidOperationException("No filestore manager was provided");
            screenshot.ServerTime = DateTimeOffset.Now;
            if (screenshot.Guid == Guid.Empty)
                screenshot.Guid = Guid.NewGuid();
            if (screenshot.DateTime == DateTimeOffset.MinValue)
                screenshot.DateTime = DateTimeOffset.Now;
            using Stream stream = screenshot.ContentStream ?? new MemoryStream(screenshot.Content);
            string contentType;
            if (screenshot.FileExtension == "jpg")
                contentType = "image/jpeg";
            else
                contentType = "image/" + screenshot.FileExtension;
            IEnumerable<IFileStoreContainer> containersResult = await this._fileStoreManager.GetContainerInstancesByName(FileStoreBaseContainersName.Screenshots).ConfigureAwait(false);
            byte? storageInstanceId = new byte?();
            Exception lastException = null;
            foreach (IFileStoreContainer container in containersResult.Where<IFileStoreContainer>(s => s.Status == FileStoreContainerStatus.Available))
            {
                try
                {
                    stream.Position = 0L;
                    string fileName = screenshot.GetFileName();
                    IFileStoreFile fileStoreFile = await container.UploadStreamAsync(stream, fileName, contentType).ConfigureAwait(false);
                    storageInstanceId = new byte?(fileStoreFile.StorageInstanceId);
                    break;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                }
            }
            if (!storageInstanceId.HasValue)
                throw new InvalidOperationException("Failed to save file to any storage instance", lastException);
            IRepository<IBaseEntity> repository = this._repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Products.Player.PlayerDisplayScreenshot));
            screenshot.StorageInstanceId = storageInstanceId.Value;
            return await repository.PersistAsync(screenshot, null, true).ConfigureAwait(false);
        }

        internal async Task CheckAccessToDislayTemplateLink(long linkId, Operations operation)
        {
            DisplayTemplateLink link = new DisplayTemplateLink()
            {
                Id = linkId
            };
            if (!(await AuthorizationServiceExtensions.AuthorizeAsync(this._authorizationService, this.Identity.User, link, this.GetJalbeNorAuthorizationRequirement(operation)).ConfigureAwait(false)).Succeeded)
                throw new AuthorizationException("DisplayModelLink", linkId.ToString(), operation);
        }
        public async Task CheckAccessToPlayer(long playerId, Operations operation)
        {
            PlayerDefinition player = new PlayerDefinition()
            {
                Id = playerId
            };
            if (!(await AuthorizationServiceExtensions.AuthorizeAsync(this._authorizationService, this.Identity.User, player, this.GetJalbeNorAuthorizationRequirement(operation)).ConfigureAwait(false)).Succeeded)
                throw new AuthorizationException("Player", playerId.ToString(), operation);
        }

        protected override void _AttachIdentity(IEvvavioIdentity identity)
        {
            base._AttachIdentity(identity);
            if (this._playlistServices != null)
                this._playlistServices.AttachIdentity(identity);
        }
        public async Task<string> GenerateLinkIdAsync()
        {
            return await PlayerDisplayPreviewLink.GenerateLinkIdAsync(this._context).ConfigureAwait(false);
        }

        public async Task<List<PlayerDefinition>> GetPlayerCreatedBy(long id)
        {

            List<PlayerDefinition> players = new List<PlayerDefinition>();
            foreach (Calvora.DAL.Entities.Player i in await this._context.Players.Where<Calvora.DAL.Entities.Player>((Expression<Func<Calvora.DAL.Entities.Player, bool>>)(p => p.CreatedBy == new long?(id) && !p.Deleted)).ToListAsync().ConfigureAwait(false))
                players.Add(this._mapper.Map<Calvora.DAL.Entities.Player, PlayerDefinition>(i));
            return players;
        }

        public async Task<SaveResult> SavePartnerForm(PartnerForm form, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            return await _repositoryProvider.GetRepository(typeof(PartnerForm)).PersistAsync(form, resourcesToDelete, true).ConfigureAwait(false);
        }
    }
}
