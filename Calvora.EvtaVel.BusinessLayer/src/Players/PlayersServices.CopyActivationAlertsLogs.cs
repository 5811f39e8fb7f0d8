using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.Common.Hierarchy;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Licences;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using Calvora.DAL;
using Calvora.DAL.Entities;
using Calvora.ServerFileStore;
using Microsoft.EntityFrameworkCore;
using PlayerActivationSerial = Calvora.DAL.Entities.PlayerActivationSerial;
using PlayerActivationPin = Calvora.DAL.Entities.PlayerActivationPin;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
  public partial class PlayersServices : EvvavioBaseServices
  {
    /// <summary>
    /// Creates a copy of an existing player. Returns the newly created player with all its properties copied.
    /// </summary>
    /// <param name="sourcePlayerId">The ID of the player to copy.</param>
    /// <param name="newName">Name of the player.</param>
    /// <param name="newRefNum">Reference number of the player.</param>
    /// <param name="suffix">The suffix to be added to the names of all sub-entities copied.</param>
    /// <param name="copyPlaylist">Make a complete copy of the playlist if true. No copy of the playlist if false.</param>
    /// <param name="referencePlaylist">Use true to point to the same playlist as the one of the source player.</param>
    /// <param name="targetSiteId">ID of the site where the player will be created. Use 0 to keep it the same as the source player.</param>
    /// <param name="monitorCopy">Use true to always enable live player monitoring</param>
    /// <param name="activateCopy">Use true to change the active state of the player to active after copy</param>
    /// <returns>Returns the newly created player with all its properties copied.</returns>
    public async Task<PlayerDefinition> CopyPlayerAsync(long sourcePlayerId, string newName, string newRefNum, string suffix, 
      bool copyPlaylist, bool referencePlaylist = false, long targetSiteId = 0, long targetAccountGroupId = 0, long? createdByUser = null, 
      EntitiesMapping mapping = null, bool monitorCopy = false, bool activateCopy = false)
    {
      // obtain the source player to copy
      PlayerDefinition player = await this.GetPlayerAsync(sourcePlayerId, false, false, false, false).ConfigureAwait(false);

      // A zero target site means the copy stays on the source player's site.
      if (targetSiteId == 0)
      {
        targetSiteId = player.SiteId;
      }

      // Checking if a user can create a new player with given siteid
      PlayerDefinition newPlayer = new PlayerDefinition() { Id = 0, SiteId = targetSiteId };
      // Create access is checked on a stub with only the target site set, before any entity is
      // retrieved or prepared for copying.
      await this.CheckAccessToEntityAsync(newPlayer, Operations.Create).ConfigureAwait(false);

      // A zero account group is taken from the target site. Licence availability below is checked
      // in this group.
      if (targetAccountGroupId == 0)
      {
        // Retrieve targetSite Account group ID
        var targetSite = await this.GetSiteByIdAsync(targetSiteId).ConfigureAwait(false);
        targetAccountGroupId = targetSite.AccountGroupId;
      }

      CopyOptions options = new CopyOptions
      {
        SourceEntity = player,
        Mapping = mapping,
        TargetAccountGroupId = targetAccountGroupId,
        Suffix = suffix
      };

      if (mapping?.Shares != null)
      {
        options.Shares = mapping.Shares;
      }

      // References are preferred over new copies only when no mapping is supplied.
      options.PreferReference = options.Mapping == null;

      //Decides whether to copy the playlist
      if (copyPlaylist)
      {
        // copyPlaylist wins over referencePlaylist when both are true.
        options.PropertiesToCopy.Add(typeof(DisplayTemplateLinkPlaylist).GetProperty(nameof(DisplayTemplateLinkPlaylist.Playlist)));
      }
      else if (referencePlaylist)
      {
        // Only playlist definitions are blocked, so the link objects are still copied while the
        // playlist itself is not.
        options.BlockedTypes = new List<Type> { typeof(PlaylistDefinition) };
      }
      else // Blocks copying of any object of type DisplayTemplateLinkPlaylist on the Player object
      {
        // With neither option set, the playlist links and the urgent message config are both left
        // out of the copy.
        options.BlockedTypes = new List<Type> { typeof(DisplayTemplateLinkPlaylist), typeof(Calvora.EvtaVel.Data.Messages.UrgentMessageConfig) };
      }

      //Retrieves all entities for the player that we want to copy
      await this.RetrieveAllEntitiesForCopyAsync(options).ConfigureAwait(false);

      //Copies all entities
      await this.PrepareEntityForCopyAsync(options).ConfigureAwait(false);

      // So that we can create the copy on the right site
      player.Description = newName;
      // These values are set on the prepared entity just before saving, so they are what the new
      // player is saved with.
      player.ReferenceNumber = newRefNum;
      player.CreatedBy = createdByUser;

      if (targetSiteId > 0)
      {
        player.SiteId = targetSiteId;
      }

      // The copy is inactive unless activateCopy is set, whatever the source's state was.
      player.Active = activateCopy;
      player.MonitoringEnabled = monitorCopy;

      //stop player activation when no available licences in the targetSiteId
      if (player.Active && player.LicenceTypeId > 0 && player.UseDedicatedLicence)
      {
        var availableLicences = (await this._hierarchyServices.GetAvailableLicencesInGroup(targetAccountGroupId).ConfigureAwait(false)).Item1;
        // A licence type that is missing from the dictionary counts the same as zero available.
        if (!availableLicences.TryGetValue((LicenceTypes)player.LicenceTypeId, out int qty) || qty == 0)
        {
          player.Active = false;
        }
      }

      //Saves the newly created player and its entire object hierarchy
      SaveResult res = await this.SavePlayerAsync(player).ConfigureAwait(false);

      // Only an Error result throws. Any other result returns the player.
      if (res.Result == SaveResultTypes.Failed)
      {
        throw new InvalidOperationException("Failed to save player");
      }

      if(mapping != null)
      {
        // The mapping is updated only after the save has succeeded.
        options.UpdateMapping();
      }

      await PatchesAfterCopyAsync(options, serviceProvider);
  
      return player;
    }

    public async Task<string> GeneratePlayerActivationPinAsync(long playerId, long userId)
    {

      // An unused PIN longer than five characters is reused, so repeated calls return the same
      // PIN. Shorter stored PINs are ignored and a new one is created.
      PlayerActivationPin dbPin = await _context.PlayerActivationPins.FirstOrDefaultAsync(p => p.PlayerId == playerId && p.UsedDate == null && p.Pin.Length > 5).ConfigureAwait(false);
      if (dbPin == null) 
      {
        string pin = await GeneratePinAsync().ConfigureAwait(false);

        dbPin = new PlayerActivationPin
        {
          Pin = pin,
          CreationDate = DateTimeOffset.Now,
          GeneratedBy = userId,
          PlayerId = playerId
        };

        _context.Add(dbPin);
        await _context.SaveChangesAsync().ConfigureAwait(false);
      }

      return dbPin.Pin;
    }

    private async Task<string> GeneratePinAsync()
    {
      bool exists;
      string pin;
      do
      {
        // The upper bound is exclusive and "D6" pads with zeros, so 42 becomes "000042" and every
        // PIN is six digits.
        pin = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        // Uniqueness is checked against all stored PINs, used or not, and the loop retries until
        // no match is found.
        exists = await _context.PlayerActivationPins.AnyAsync(p => p.Pin == pin).ConfigureAwait(false);
      } while (exists);

      return pin;
    }

    public async Task RegisterActivationPinAsync(long playerId, string serial, long userId)
    {
      // A player keeps one unused serial. It is updated in place, so tracking is needed for the
      // edits to be saved.
      PlayerActivationSerial dbSerial = await _context.PlayerActivationSerials.AsTracking().FirstOrDefaultAsync(p => p.PlayerId == playerId && p.UsedDate == null).ConfigureAwait(false);

      if (dbSerial == null) 
      {
        dbSerial = new PlayerActivationSerial
        {
          Serial = serial,
          CreationDate = DateTimeOffset.Now,
          GeneratedBy = userId,
          PlayerId = playerId
        };
        _context.Add(dbSerial);
      }
      else
      {
        dbSerial.Serial = serial;
        dbSerial.GeneratedBy = userId;
        dbSerial.CreationDate = DateTimeOffset.Now;
      }

      await _context.SaveChangesAsync().ConfigureAwait(false);
    }

    public async Task<PlayerActivationSerial> GetSerialNumberAsync(long playerId)
    {
      await CheckAccessToPlayer(playerId, Operations.Read);
      return await _context.PlayerActivationSerials.FirstOrDefaultAsync(p => p.PlayerId == playerId && p.UsedDate == null).ConfigureAwait(false);
    }
    public async Task<string> ActivatePlayerAsync(long playerId)
    {
      // Tracking lets the Active and first-activation changes persist. No save happens here, so
      // they are written only when the context is saved later.
      Calvora.DAL.Entities.Player player = await _context.Players.Include(p => p.Site).AsTracking().FirstOrDefaultAsync(p => p.Id == playerId && !p.Deleted).ConfigureAwait(false);
      // A deleted player, or one without a site, is reported as a type error.
      if (player == null || player.SiteId == null) 
      {
        return "ERR_PLAYER_TYPE: player type cannot be activated";
      }
      
      if (!player.UseDedicatedLicence)
      {
        return "ERR_LICENCE_TYPE: licence does not allow player to be activated";
      }

      // Active is stored as 1. An already active player only has its first activation time filled
      // in, and no licence is checked.
      if(player.Active == 1)
      {
        player.FirstPlayerActiveDateTime ??= DateTimeOffset.Now;
        return "SUCCESS";
      }

      var licencesServices = serviceProvider.GetService(typeof(LicencesServices)) as LicencesServices;
      LicenceTypes licenceType = (LicenceTypes)player.LicenceTypeId;
      (Dictionary<LicenceTypes, int> Available, Dictionary<LicenceTypes, int> allTypes) res = await licencesServices.GetAvailableLicencesTypesAsync(player.Site.GroupAccountId, player.Id).ConfigureAwait(false);
      if (!res.Available.TryGetValue(licenceType, out int qty) || qty == 0)
      {
        // A wrong licence type is told apart from having no licence of any type left.
        if (res.Available.Any(l => l.Value > 0))
        {
          return "ERR_LICENCE_TYPE: no licence available for the requested licence type";
        }
        else
        {
          return "ERR_NO_LICENCE: no licence available to activate a player";
        }
      }

      player.FirstPlayerActiveDateTime ??= DateTimeOffset.Now;
       
      player.Active = 1;

      return "SUCCESS";
    }
    #region Alerts

    public async Task SavePlayerAlertsAsync(AlertPayload alertPayload)
    {
      // Only a player identity may post alerts. The player ID comes from the identity, never from
      // the payload.
      if (!(Identity is PlayerIdentity))
      {
        throw new AuthorizationException("PlayerAlert", "0", Operations.Create);
      }

      long playerId = (Identity as PlayerIdentity)?.Id ?? 0;

      // Stored alerts with status 1 or 2 are never matched, so an incoming alert with the same
      // code and identifier adds a new row instead.
      var currentAlerts = await _context.Alerts.AsTracking().Where(p => p.PlayerId == playerId && p.AlertStatus != (byte)AlertStatus.Resolved && p.AlertStatus != (byte)AlertStatus.Expired).ToListAsync().ConfigureAwait(false);

      foreach (var alert in alertPayload.ActiveAlerts)
      {
        var current = currentAlerts.FirstOrDefault(a => a.AlertCode == (byte)alert.AlertCode && a.UniqueIdentifier == alert.UniqueIdentifier);
        if (current != null)
        {
          current.LastRefresh = DateTimeOffset.Now;
	        current.Threshold = alert.Threshold;
	        current.CriticalThreshold = alert.CriticalThreshold;
          current.Value = alert.Value;
          current.Details = alert.SerializeDetails();
          current.LastUpdate = current.LastRefresh;
		      // Each refresh pushes the expiration 15 minutes past the current UTC time.
		      current.Expiration = DateTimeOffset.UtcNow.AddMinutes(15);
		      current.CriticalStartDate = alert.CriticalStartDate;
        }
        else
        {
          _context.Alerts.Add(new Calvora.DAL.Entities.Alert
          {
            AlertCode = (int)alert.AlertCode,
            AlertStatus = (byte)AlertStatus.Active,
            CreationDate = DateTimeOffset.Now,
            Details = alert.SerializeDetails(),
            LastRefresh = DateTimeOffset.Now,
            LocalStartDate = alert.LocalStartDate,
            PlayerId = playerId,
            Threshold = alert.Threshold,
            CriticalThreshold = alert.CriticalThreshold,
            UniqueIdentifier = alert.UniqueIdentifier,
            Value = alert.Value,
            LastUpdate = DateTimeOffset.Now,
            Expiration = DateTimeOffset.UtcNow.AddMinutes(15),
            CriticalStartDate = alert.CriticalStartDate
          });
        }
      }

      // Mark resolved alerts
      foreach (var alert in alertPayload.ResolvedAlerts)
      {
        // ResolvedAlerts is keyed by alert code, and the value is the unique identifier.
        var current = currentAlerts.FirstOrDefault(a => a.AlertCode == (byte)alert.Key && a.UniqueIdentifier == alert.Value);
        if (current != null)
        {
          current.AlertStatus = (byte)AlertStatus.Resolved;
          current.ResolvedDate = DateTimeOffset.Now;
          current.LastUpdate = current.ResolvedDate.Value;
        }
      }

      // Every update, insert and resolution is written in one save.
      await _context.SaveChangesAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Save a logfile for a given player and day
    /// </summary>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="BusinessLayerException"></exception>
    public async Task SaveLogFileAsync(long playerId, string type, DateOnly date, Stream fileStream, string inputContentEncoding = null)
    {
      PlayerDefinition player = new PlayerDefinition() { Id = playerId };
      Operations checkType;
      switch (type)
      {
        // A log file is inserted into the player, whatever its type; an unknown type throws before
        // the access check.
        case "dbg" or "error" or "sys":
          checkType = Authorizations.Operations.InsertInto;
          break;
        case "traffic":
          checkType = Authorizations.Operations.InsertInto;
          break;
        // The daily logs the iwatch sends, under the types the raw-log reader lists.
        case var logType when Array.IndexOf(ServerFileStorePlayerRawLogsProvider.LOG_FILE_TYPES, logType) >= 0:
          checkType = Authorizations.Operations.InsertInto;
          break;
        default:
          throw new ArgumentException("Invalid type");
      }
      await CheckAccessToEntityAsync(player, checkType).ConfigureAwait(false);


      if (_fileStoreManager == null)
      {
        throw new BusinessLayerException("No filestore manager was provided");
      }

      // For example, player 42 with type "sys" maps to players/42/sys/, an eight-digit yyyyMMdd
      // date, then .txt.
      var serverLogFile = $"players/{playerId}/{type}/{date:yyyyMMdd}.txt";
      var container = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.LogFiles).ConfigureAwait(false);
#if OTHER_VARIANT // another variant of this block, built on file-store members this tree lacks (GetFile, CreateFile, SetMetadataValue, CloseAsync); not compiled
      var file = container.GetFile(serverLogFile);
      // Uploads for the same player, type and day always target the same file.
      if (file == null)
      {
        file = container.CreateFile(serverLogFile);
      }

      file.ContentType = "text/plain";
      if (inputContentEncoding != null)
      {
        // The encoding is only recorded as metadata. The bytes are copied as received.
        file.SetMetadataValue("content-encoding", inputContentEncoding);
      }

      var stream = await file.GetStreamAsync().ConfigureAwait(false);
      await fileStream.CopyToAsync(stream).ConfigureAwait(false);
      await stream.FlushAsync().ConfigureAwait(false);
      await file.CloseAsync().ConfigureAwait(false);
#endif
      // Uploads for the same player, type and day always target the same file. The encoding is
      // passed on with the bytes as received.
      await container.UploadStreamAsync(fileStream, serverLogFile, "text/plain", inputContentEncoding).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieve a log file for a given player and day
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public async Task<StreamWithType> GetLogFileAsync(long playerId, string type, DateOnly date)
    {
      PlayerDefinition player = new PlayerDefinition() { Id = playerId };
      await CheckAccessToEntityAsync(player, Authorizations.Operations.Read).ConfigureAwait(false);

      // Unlike saving, an unknown type returns null rather than throwing, and this happens after
      // the read access check.
      if (type is not ("dbg" or "error" or "sys" or "traffic"))
      {
        return null;
      }

      if (_fileStoreManager == null)
      {
        throw new InvalidOperationException("No filestore manager was provided");
      }

      var serverLogFile = $"players/{playerId}/{type}/{date:yyyyMMdd}.txt";
      var container = await _fileStoreManager.GetContainerByName(FileStoreBaseContainersName.LogFiles).ConfigureAwait(false);
      var file = await container.GetFileAsync(serverLogFile, true).ConfigureAwait(false);
      if (file == null)
      {
        return null;
      }

      // The caller receives the open stream and must dispose it.
      var stream = await file.GetStreamAsync().ConfigureAwait(false);

      return new StreamWithType
      {
        ContentType = file.ContentType,
        LastModified = file.ModificationDate,
        Stream = stream
      };
    }

    #endregion
    /// <summary>
    /// The path runs from the root down: account groups, then site, then player, then display. The
    /// list is empty when the display is not found.
    /// </summary>
    public async Task<List<string>> GetDisplayPathNameAsync(AccessGraph cachedUserAccessGraph, long displayId)
    {
      List<string> path = new List<string>();
      DisplayDefinition resDisplay = await GetDisplayAsync(displayId);

      if (resDisplay != null)
      {
        path.Insert(0, resDisplay.Name);
        var player = await GetPlayerAsync(resDisplay.PlayerId);
        path.Insert(0, player.Description);
        var site = await GetSiteByIdAsync(player.SiteId);
        path.Insert(0, site.Name);

        // Iterating in reverse while inserting at the front keeps the graph's order. For example,
        // [A, B] ends as [A, B, site, player, display].
        foreach (Calvora.Common.AccountGroup accountGroup in Enumerable.Reverse(HierarchyUtils.GetPathToAccountGroupUsingGraph(cachedUserAccessGraph, site.AccountGroupId)))
        {
          path.Insert(0, accountGroup.Name);
        }
      }

      return path;
    }
  }
}
