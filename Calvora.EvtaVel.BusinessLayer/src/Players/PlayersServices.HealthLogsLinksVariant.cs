/*
 * Serves player-device operations over the database context and the file store. Health reads take
 * the newest health row per requested id and can add player names, site names and status from a
 * second query. Log writes first check that the calling identity is the player being written for.
 * A daily log upload goes to the log-files container. A zip upload is tried on each initialized
 * data storage instance in turn and is recorded as a database row once one upload succeeds.
 * Activation codes resolve to a preview link and its display, and a display past its end date is
 * switched off on the way.
 */
using AutoMapper;
using CsvHelper;
using CsvHelper.Configuration;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Configurations;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Maps;
using Calvora.EvtaVel.BusinessLayer.Notifications;
using Calvora.EvtaVel.BusinessLayer.Organizations;
using Calvora.EvtaVel.BusinessLayer.Products;
using Calvora.EvtaVel.BusinessLayer.Secure;
using Calvora.ServerFileStore;
using Calvora.EvtaVel.BusinessLayer.Storage;
using Calvora.EvtaVel.BusinessLayer.Users;
using Calvora.EvtaVel.BusinessLayer.Zones;
using Calvora.EvtaVel.Common;
using Calvora.EvtaVel.Common.Extensions;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Assets;
using Calvora.EvtaVel.Products.Layouts;
using Calvora.EvtaVel.Products.ODATA.Event;
using Calvora.EvtaVel.Products.ODATA.LiveProduction;
using Calvora.EvtaVel.Products.ODATA.Player;
using Calvora.EvtaVel.Products.ODATA.PlayerOnline;
using Calvora.EvtaVel.Products.ODATA.PrintJob;
using Calvora.EvtaVel.Products.ODATA.PrintPreviewLink;
using Calvora.EvtaVel.Products.ODATA.ProductionFullAccessLink;
using Calvora.EvtaVel.Products.ODATA.ScaleDevices;
using Calvora.EvtaVel.Products.ODATA.Site;
using Calvora.EvtaVel.Products.ODATA.SiteWifiSettings;
using Calvora.EvtaVel.Products.ODATA.StorageInstance;
using Calvora.EvtaVel.Products.ODATA.ContainerStatus;
using Calvora.EvtaVel.Products.Playlists;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Secure;
using Calvora.EvtaVel.Products.Server.CacheServers;
using Calvora.EvtaVel.Products.Server.Timer;
using Calvora.EvtaVel.Products.User;
using Calvora.EvtaVel.Products.Widgets;
using Calvora.EvtaVel.Products.Wifi;
using Calvora.EvtaVel.Utils;
using Calvora.Weather;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;
using System.IO.Compression;
using TimeZoneConverter;
using Calvora.DAL.Enums;
using Calvora.EvtaVel.BusinessLayer.Files;
using Calvora.EvtaVel.BusinessLayer.Helpers;
using File = System.IO.File;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public partial class PlayersServices : EvvavioBaseServices
    {
        /// <summary>
        /// Returns an empty list without querying when no ids are given. Ids with no health rows
        /// add nothing, because the cross apply drops products that have no match.
        /// </summary>
        public async Task<IEnumerable<Calvora.EvtaVel.Products.Player.PlayerHealth>> GetLatestHealthForPlayersIds(List<long> playerIds,
            bool includePlayerNames)
        {
            List<Calvora.EvtaVel.Products.Player.PlayerHealth> resultSet = new();
            if (playerIds.Any())
            {
                // For ids 3 and 17 this builds "[3,17]". It goes to the query as one interpolated
                // parameter, and OpenJson splits it back into integer rows.
                string jsonIds = "[" + string.Join(",", playerIds.Select(d => d.ToString())) + "]";

                // For each matching product, the cross apply picks the playerhealth row with the
                // highest Id. Those Ids are collected in the table variable, then joined back to
                // return the full rows.
                var pHealthList = await _context.Playerhealth.FromSql($@"
declare @list listOfIds

INSERT INTO @list
 select ds.* 
 from products as p
 cross apply 
     (select top 1 Id
      from playerhealth 
      where PlayerId = p.Id
      order by Id desc) as ds
JOIN OpenJson({jsonIds}) WITH ([Value] integer '$') AS v ON v.Value = p.Id

SELECT v.* from @list l INNER JOIN playerhealth v ON v.Id = l.Id
").ToListAsync().ConfigureAwait(false);

                foreach (var playerHealth in pHealthList)
                {
                    var healthProd = _mapper.Map<Calvora.EvtaVel.Products.Player.PlayerHealth>(playerHealth);
                    resultSet.Add(healthProd);
                }

                if (includePlayerNames)
                {
                    // A single query loads descriptions, site names and status for all requested
                    // players, keyed by Id for the lookup below.
                    var players = await _context.Players.Where(p => playerIds.Contains(p.Id)).Select(p =>
                        new
                        {
                            p.Id,
                            p.Description,
                            SiteName = p.Site.Name,
                            Status = p.PlayerStatus
                        }).ToDictionaryAsync(p => p.Id, p => p).ConfigureAwait(false);

                    foreach (var health in resultSet)
                    {
                        // Health rows whose player is not found keep their mapped values and get
                        // no names.
                        if (players.TryGetValue(health.PlayerId, out var player))
                        {
                            health.PlayerDescription = player.Description;
                            health.SiteName = player.SiteName;
                            // A stored status of null, zero or below becomes 4. Any positive value
                            // is kept, so a stored 2 gives 2.
                            health.PlayerStatus = (PlayerStatus?)(player.Status > 0 ? player.Status.Value : 4);
                        }
                    }
                }
            }

            return resultSet;
        }

        /// <summary>
        /// Only a caller whose identity is a PlayerIdentity with this same id may upload; anyone
        /// else gets an AuthorizationException.
        /// </summary>
        public async Task SavePlayerLogForPlayerId(long playerId, string type, DateOnly date, Stream fileStream, string inputContentEncoding)
        {
            if (!(Identity is PlayerIdentity) || (Identity as PlayerIdentity).Id != playerId)
            {
                throw new AuthorizationException("PlayerDefinition", playerId.ToString(), Operations.InsertInto);
            }

            if (_fileStoreManager is null)
            {
                throw new InvalidOperationException("No filestore manager was provided");
            }

            // The path is built from player id, log type and the date as yyyyMMdd. A second upload
            // for the same player, type and day therefore reuses the same name.
            var filename = $"players/{playerId}/{type}/{date.ToString("yyyyMMdd")}.txt";

            var logFilesContainer = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.LogFiles)
                .ConfigureAwait(false);
            _fileStoreManager.TryGetContentType(filename, out string contentType);

            await logFilesContainer.UploadStreamAsync(fileStream, filename, contentType, inputContentEncoding, "gzip", null)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The caller must be the player itself, as in SavePlayerLogForPlayerId.
        /// </summary>
        public async Task<Calvora.Common.SaveResult> SaveLogFilesForPlayerId(long playerId, Stream zipFileStream)
        {
            if (!(Identity is PlayerIdentity) || (Identity as PlayerIdentity).Id != playerId)
            {
                throw new AuthorizationException("PlayerDefinition", playerId.ToString(), Operations.InsertInto);
            }
            var now = DateTimeOffset.Now;

            // The timestamp goes down to seconds, so two uploads by one player within the same
            // second get the same name.
            string filename = $"LogFiles {playerId} {now.ToString("yyyy-MM-dd HHmmss")}.zip";
            var dataBase = new DAL.Entities.PlayerLogFile
            {
                Filename = filename,
                CreationDate = now,
                LastUpdate = now,
                PlayerId = playerId
            };

            // The row is only tracked here. It is saved after an upload succeeds, so that
            // StorageInstanceId is set first.
            _context.PlayerLogFiles.Add(dataBase);

            if (_fileStoreManager is null)
            {
                throw new InvalidOperationException("No filestore manager was provided");
            }

            var dataContainers = await _fileStoreManager.GetContainerInstancesByName(FileStoreBaseContainersName.Data)
                .ConfigureAwait(false);
            _fileStoreManager.TryGetContentType(filename, out string contentType);

            Exception lastEx = null;
            // Containers are tried in the order returned, and only those whose status is
            // Initialized. The first upload that succeeds ends the loop.
            foreach (var container in dataContainers.Where(s => s.Status == FileStoreContainerStatus.Initialized))
            {
                var uploaded = false;
                try
                {
                    // Rewinding is needed because an earlier failed attempt may have read part of
                    // the stream. The stream must therefore be seekable.
                    zipFileStream.Position = 0;
                    var fileInfo = await container
                        .UploadStreamAsync(zipFileStream, filename, "application/zip", null, null, null)
                        .ConfigureAwait(false);

                    uploaded = true;
                    dataBase.StorageInstanceId = fileInfo.StorageInstanceId;

                    await _context.SaveChangesAsync().ConfigureAwait(false);

                    return new Calvora.Common.SaveResult()
                    {
                        Identifier = dataBase.Id,
                        Result = Calvora.Common.SaveResultTypes.Created
                    };
                }
                catch (Exception ex) when (!uploaded)
                {
                    lastEx = ex;
                }
            }

            // Reached when every initialized container failed, or when there were none. In that
            // second case the inner exception is null.
            throw new InvalidOperationException("Failed to save file to any storage instance", lastEx);
        }

        /// <summary>
        /// Returns true only when a non-deleted player exists and its stored product type equals
        /// the parsed platform.
        /// </summary>
        public async Task<bool> IsDevicePlatformSupported(long playerId, string platform)
        {
            var productType = await _context.Players.Where(p => p.Id == playerId && !p.Deleted).Select(p => p.ProductType).FirstOrDefaultAsync().ConfigureAwait(false);

            // The platform is parsed case-insensitively as a ProductTypes name. A missing or
            // deleted player yields 0 and therefore false.
            if (productType == 0 || !Enum.TryParse<ProductTypes>(platform, true, out var playerTypeSelected) || productType != (int)playerTypeSelected)
            {
                return false;
            }

            return true;
        }

        public async Task<PlayerActivationLinkResult> CreateActivationLinkForPlayer(string identifier, string linkType)
        {
            var linkRepository = _context.PlayerDisplayPreviewLinks;
            PlayerDisplayPreviewLink displayLink;

            // The comparison is ordinal and case-sensitive, and any other link type is rejected
            // before the identifier is parsed.
            if (string.Equals(PlayerDisplayPreviewLinkTypes.Activation, linkType) ||
                string.Equals(PlayerDisplayPreviewLinkTypes.Link, linkType))
            {
                if (!int.TryParse(identifier, out var activationCode))
                {
                    throw new FormatException($"Provided string is not an Itevento Activation Code");
                }

                // The lookup accepts either link type whichever one was requested, and takes the
                // first link with the code.
                displayLink = await linkRepository.FirstOrDefaultAsync(p => p.ActivationCode == activationCode && (p.LinkType == PlayerDisplayPreviewLinkTypes.Activation || p.LinkType == PlayerDisplayPreviewLinkTypes.Link))
                    .ConfigureAwait(false);
            }
            else
            {
                throw new ArgumentException($"Unsupported Link type {linkType}", nameof(linkType));
            }

            if (displayLink is null)
            {
                throw new DataNotFoundException($"Activation code: {identifier} was not found");
            }

            // The organization code comes from the first general-settings row. It stays null when
            // there is none.
            var generalSettings =
                await _context.Generalsettings.FirstOrDefaultAsync().ConfigureAwait(false);


            PlayerDisplay display = null;
            if (displayLink.DisplayId is not null)
            {
                // The display is found only if it is not deleted and its site has at least one
                // contact that either has no user or has UserAppLogged set. Otherwise display
                // stays null, and the result carries only the link Id and organization code.
                display = await (from p in _context.PlayerDisplays
                                 join r in _context.Sites on p.SiteId equals r.Id
                                 join q in _context.Sitecontacts on r.Id equals q.SiteId
                                 where p.Id == displayLink.DisplayId && (p.Deleted == false) && ((q.UserId == null) || (q.UserAppLogged == true))
                                 select p)
                    .FirstOrDefaultAsync().ConfigureAwait(false);
            }

            PlayerActivationLinkResult result = new PlayerActivationLinkResult
            {
                Id = displayLink.Id,
                DisplayId = display?.Id,
                AppName = display?.Name,
                OrganizationCode = generalSettings?.Code,
                AppColor = display?.AppColor
            };

            if (display is not null)
            {
                // An expired display is switched off in the database. Save errors are swallowed,
                // so the result reports it as disabled even if that write fails.
                if (display.AppEndDate < DateTimeOffset.Now.UtcDateTime)
                {
                    try
                    {
                        display.Status = false;
                        await base.SaveChangesAsync().ConfigureAwait(false);
                    }
                    catch
                    {

                    }

                    result.IsEnabled = false;
                }
                else
                {
                    // A null status counts as disabled.
                    result.IsEnabled = display.Status ?? false;
                }
            }

            return result;
        }
    }
}
