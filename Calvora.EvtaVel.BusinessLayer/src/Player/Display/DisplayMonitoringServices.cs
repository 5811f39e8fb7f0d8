/*
 * Stores and reads monitoring readings and device configurations for player displays of four
 * hardware models, and checks the caller's rights through the base service before most operations.
 * A reading is mapped into the entity type for its model and saved. When its status is not OK, it
 * is also written as an error entry in the player's log. The latest readings are found by taking
 * the newest row per display, either one display at a time through LINQ or in bulk through raw SQL
 * grouped by model. Configurations for three models are fetched and persisted through the
 * repository provider, keyed by display id, and a null key fetches a default configuration.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.Hardware.Display;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.CzLed;
using Calvora.EvtaVel.Display.LedNet;
using Calvora.EvtaVel.Display.Watchdog;
using Calvora.EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DisplayConfigWatchdog = Calvora.EvtaVel.Display.Watchdog.DisplayConfigWatchdog;
using DisplayConfigLedNet = Calvora.EvtaVel.Display.LedNet.DisplayConfigLedNet;

namespace Calvora.EvtaVel.BusinessLayer.Player.Display
{
    /// <summary>
    /// Service for display readings and configurations built on the base class's context, mapper,
    /// repository provider and access checks. The single-display getters and the save methods check
    /// access first. The default getters and GetLastValuesForDisplaysAsync do no check of their
    /// own.
    /// </summary>
    public class DisplayMonitoringServices : EvvavioBaseServices
    {
        /// <summary>
        /// Only the context, authorization service, mapper and repository provider reach the base
        /// constructor; the remaining five base parameters receive null.
        /// </summary>
        public DisplayMonitoringServices(
            Calvora.DAL.Entities.IxraNix context,
            IAuthorizationService authorizationService,
            Calvora.Common.DataHandler.IRepositoryProvider repositoryProvider,
            IMapper mapper) : base(context, authorizationService, mapper, null, null, repositoryProvider, null, null, null) { }



        /// <summary>
        /// Save the current values for a display
        /// </summary>
        public async Task<SaveResult> SaveCurrentValuesAsync(DisplayMonitoringValues values, IEnumerable<IBaseEntity>? resourcesToDelete = null)
        {
            //Check if the user can create or update the resource
            await CheckAccessToEntityAsync(values, Operations.Create).ConfigureAwait(false);
            //Check that all the resources to delete are accessible
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            // The model type picks the current-values table for the reading. Each branch maps the
            // whole DisplayMonitoringValues object into that table's entity, so the mapping for
            // each entity decides which fields are kept.
            switch (values.Type)
            {
                case EDisplayModel.CZLED:
                    var czLed = _mapper.Map<DisplayConfigCzledcurrentValues>(values);
                    czLed.EntityState = Calvora.Common.EntityState.Added;
                    // Each reading becomes a new row and no earlier reading of the same display is
                    // changed, so each table keeps a history that the readers below reduce to its
                    // highest Id.
                    _context.DisplayConfigCzledcurrentValues.Add(czLed);
                    break;
                case EDisplayModel.WatchdogAttached:
                    var watchdog = _mapper.Map<DisplayConfigWatchdogCurrentValues>(values);
                    watchdog.EntityState = Calvora.Common.EntityState.Added;
                    _context.DisplayConfigWatchdogCurrentValues.Add(watchdog);
                    break;
                case EDisplayModel.LedNet:
                    var ledNet = _mapper.Map<DisplayConfigLedNetcurrentValues>(values);
                    ledNet.EntityState = Calvora.Common.EntityState.Added;
                    _context.DisplayConfigLedNetcurrentValues.Add(ledNet);
                    break;
                case EDisplayModel.Teleste:
                    var telestec = _mapper.Map<DisplayConfigTelestecurrentValues>(values);
                    telestec.EntityState = Calvora.Common.EntityState.Added;
                    _context.DisplayConfigTelestecurrentValues.Add(telestec);
                    break;
                default:
                    // An unsupported model throws before anything is saved, but after both access
                    // checks have already passed.
                    throw new InvalidOperationException("Unsupported screen type");
            }
            // The reading is committed before validation, so it stays saved even if writing the
            // log entry below throws.
            await _context.SaveChangesAsync().ConfigureAwait(false);

            //Validate the values
            await ValidateCurrentValuesAsync(values).ConfigureAwait(false);

            // The result type is always Updated, whichever branch ran.
            return new SaveResult { Result = SaveResultTypes.Updated };
        }

        /// <summary>
        /// Validate sensors status, and if not OK, add it to the player logs
        /// </summary>
        private async Task ValidateCurrentValuesAsync(DisplayMonitoringValues values)
        {
            // Only a status other than OK produces a log entry; an OK reading leaves the player
            // logs untouched.
            if (values.OperationStatus != DisplaySensorStatusResponse.OK) {

                //Get the player id
                var playerId = await _context.PlayerDisplay.Where(pd => pd.Id == values.DisplayId).Select(pd => pd.PlayerId)
                    .FirstAsync().ConfigureAwait(false);
                // The lookup above throws when no PlayerDisplay row has values.DisplayId. A
                // display that exists but has no player gets no log entry.
                if (!playerId.HasValue) return;

                // The entry is an error in the display category with the server as its source.
                // ResponseDetails fills both the English and French messages, or an empty string
                // when it is null. The capture time is kept as LocalTime and as its local DateTime
                // in SourceDate, while ServerTime and DateCreated take the server clock.
                _context.PlayerLogs.Add(new PlayerLog
                {
                    PlayerId = playerId.Value,
                    LocalTime = values.CaptureDate,
                    LogLevel = (byte)PlayerLogLevel.Error,
                    LogCategory = (byte)PlayerLogCategories.Display,
                    LogSource = (byte)PlayerLogSources.Server,
                    LogMessageCode = 90,
                    MessageEn = values.ResponseDetails ?? "",
                    MessageFr = values.ResponseDetails ?? "",
                    ServerTime = DateTimeOffset.Now,
                    DateCreated = DateTime.Now,
                    SourceDate = values.CaptureDate.LocalDateTime
                });

                // A second SaveChangesAsync is needed because the first one ran before this entry
                // was added.
                await _context.SaveChangesAsync().ConfigureAwait(false);
            }

            
        }

        /// <summary>
        /// Returns the display configuration of the CZLED display
        /// </summary>
        public async Task<DisplayConfigCzLed?> GetCzLedConfigAsync(long displayId)
        {
            // Read access is checked against a DisplayDefinition carrying only the requested id,
            // before the repository is queried.
            await CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);
            // The repository is looked up by configuration type and its result is cast with as, so
            // a missing configuration and an object of another type both come back as null.
            return await _repositoryProvider.GetRepository(typeof(DisplayConfigCzLed)).GetAsync(displayId).ConfigureAwait(false) as DisplayConfigCzLed;
        }

        /// <summary>
        /// Returns the default configuration for the CzLed device
        /// </summary>
        public async Task<DisplayConfigCzLed?> GetDefaultCzLedConfigAsync()
        {
            // Passing null instead of a display id asks the same repository for the default
            // configuration; no access check is made here.
            return await _repositoryProvider.GetRepository(typeof(DisplayConfigCzLed)).GetAsync(null).ConfigureAwait(false) as DisplayConfigCzLed;
        }

        /// <summary>
        /// Returns the display configuration of the watchdog display
        /// </summary>
        public async Task<DisplayConfigWatchdog?> GetWatchdogConfigAsync(long displayId)
        {
            // Same pattern as the CZLED getter: a read check on the display id, then a repository
            // fetch cast to the watchdog configuration type.
            await CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(DisplayConfigWatchdog)).GetAsync(displayId).ConfigureAwait(false) as DisplayConfigWatchdog;
        }

        /// <summary>
        /// Returns the default configuration for the watchdog device
        /// </summary>
        public async Task<DisplayConfigWatchdog?> GetDefaultWatchdogConfigAsync()
        {
            // Fetches the default watchdog configuration through a null key, without an access
            // check.
            return await _repositoryProvider.GetRepository(typeof(DisplayConfigWatchdog)).GetAsync(null).ConfigureAwait(false) as DisplayConfigWatchdog;
        }

        /// <summary>
        /// Returns the last display monitoring values for a display
        /// </summary>
        public async Task<DisplayMonitoringValues?> GetLastValuesForDisplayAsync(long displayId)
        {
            await CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);

            // The display's stored ConfigurationType chooses the table. A missing display or a
            // null type becomes a null switch value and falls to the default branch.
            switch ((EDisplayModel?)(await _context.PlayerDisplay.FirstOrDefaultAsync(d => d.Id == displayId).ConfigureAwait(false))?.ConfigurationType)
            {
                case EDisplayModel.CZLED:
                    // The newest reading is the row with the highest Id for this display; when
                    // there are no rows, null is passed to the mapper.
                    var czLed = await _context.DisplayConfigCzledcurrentValues.Where(v => v.DisplayId == displayId).OrderByDescending(d => d.Id).FirstOrDefaultAsync().ConfigureAwait(false);
                    return _mapper.Map<DisplayMonitoringValues>(czLed);
                case EDisplayModel.WatchdogAttached:
                    var watchdog = await _context.DisplayConfigWatchdogCurrentValues.Where(v => v.DisplayId == displayId).OrderByDescending(d => d.Id).FirstOrDefaultAsync().ConfigureAwait(false);
                    return _mapper.Map<DisplayMonitoringValues>(watchdog);
                case EDisplayModel.LedNet:
                    var ledNet = await _context.DisplayConfigLedNetcurrentValues.Where(v => v.DisplayId == displayId).OrderByDescending(d => d.Id).FirstOrDefaultAsync().ConfigureAwait(false);
                    return _mapper.Map<DisplayMonitoringValues>(ledNet);
                case EDisplayModel.Teleste:
                    var telestec = await _context.DisplayConfigTelestecurrentValues.Where(v => v.DisplayId == displayId).OrderByDescending(d => d.Id).FirstOrDefaultAsync().ConfigureAwait(false);
                    return _mapper.Map<DisplayMonitoringValues>(telestec);
                // Displays with an unknown or empty configuration type return null instead of
                // throwing, unlike the save path.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the last display monitoring values for the displays of an account group, site or player
        /// </summary>
        public async Task<List<DisplayMonitoringValues>?> GetLastValuesForDisplaysForPlayersAsync(long accountGroupId = 0, long siteId = 0, long playerId = 0, bool includePlayerNames = false)
        {
            // Only one scope is used: playerId wins over siteId, which wins over accountGroupId. A
            // value of zero or less means that scope is not given.
            List<long> displayIds = new List<long>();
            var values = new List<DisplayMonitoringValues>();

            if (playerId > 0)
            {
                await CheckAccessToEntityAsync(new PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);

                displayIds = await _context.PlayerDisplay.Where(pd => !pd.Deleted && pd.PlayerId == playerId).Select(pd => pd.Id).ToListAsync().ConfigureAwait(false);
            }
            else
            if (siteId > 0)
            {
                await CheckAccessToEntityAsync(new Site { Id = siteId }, Operations.Read).ConfigureAwait(false);

                // For a site, displays of deleted players are left out as well as deleted
                // displays; the player branch above only filters deleted displays.
                displayIds = await _context.PlayerDisplay.Where(pd => !pd.Deleted && pd.Player.Site.Id == siteId && !pd.Player.Deleted).Select(pd => pd.Id).ToListAsync().ConfigureAwait(false);
            }
            else if (accountGroupId > 0)
            {
                // Account-group rights use their own check, and the display ids come from a DAL
                // helper that gathers them below the group.
                await CheckAccessToAccountGroup(accountGroupId, Operations.Read).ConfigureAwait(false);
                displayIds = await DAL.Utils.DALUtils.GetAllDisplaysIdsBelowAccountGroupAsync(_context, accountGroupId).ConfigureAwait(false);
            }

            // When no scope is given or no displays are found, an empty list is returned; with no
            // scope, no access check has run.
            if (displayIds.Any())
            {
                return await GetLastValuesForDisplaysAsync(displayIds, includePlayerNames).ConfigureAwait(false);
            }
            return values;
        }

        /// <summary>
        /// Returns the last display monitoring values for a list of displays
        /// </summary>
        public async Task<List<DisplayMonitoringValues>?> GetLastValuesForDisplaysAsync(List<long> displayIds, bool includePlayerNames = false)
        {

            //Get the configuration type of the displays
            var dbDisplays = await _context.PlayerDisplay.Where(d => displayIds.Contains(d.Id) && d.ConfigurationType.HasValue).
                Select(d => new { d.Id, d.ConfigurationType, d.PlayerId, PlayerDescription = d.Player.Description, SiteName = d.Player.Site.Name }).
                    ToDictionaryAsync(d => d.Id, d => d).ConfigureAwait(false);

            var values = new List<DisplayMonitoringValues>();

            // Local function shared by the four branches below. It captures dbDisplays, values and
            // includePlayerNames, and turns one current-values entity into a
            // DisplayMonitoringValues enriched from the display lookup.
            void AddEntityToReturn(IBaseEntity entity, long displayId)
            {
                // A null mapping result is skipped, so that entity adds nothing to the list.
                var value = _mapper.Map<DisplayMonitoringValues?>(entity);
                if (value != null)
                {
                    // The key always exists because the SQL only returns rows for display ids
                    // taken from dbDisplays. A display without a player gets PlayerId 0.
                    value.PlayerId = dbDisplays[displayId].PlayerId??0;

                    // Site and player names are copied only on request; otherwise they keep
                    // whatever the mapper set.
                    if (includePlayerNames)
                    {
                        value.SiteName = dbDisplays[displayId].SiteName;
                        value.PlayerDescription = dbDisplays[displayId].PlayerDescription;
                    }
                    values.Add(value);
                }
            }

            // Displays are batched by model so each model's table is queried once. The dictionary
            // above holds only ids from displayIds that exist and have a type, so unknown ids and
            // duplicates drop out.
            foreach (var group in dbDisplays.Values.GroupBy(d => d.ConfigurationType))
            {
                // Reading Value is safe here because null types were filtered out above. A type
                // outside the four cases matches no case, and its displays are skipped.
                switch ((EDisplayModel)group.Key.Value)
                {
                    case EDisplayModel.CZLED:
                        // For each listed display, the CROSS APPLY takes the Id of its newest row;
                        // those ids go into a listOfIds table variable, and the outer SELECT joins
                        // back to get full rows. The ids are formatted as a JSON array, so
                        // displays 5 and 9 give "[5,9]", which OpenJson splits into integers.
                        // FromSql takes the interpolated string as a FormattableString, so the
                        // array is sent as a parameter. Displays with no readings produce no row.
                        var czLeds = await _context.DisplayConfigCzledcurrentValues.FromSql(
                            $@"
declare @list listOfIds

INSERT INTO @list
 select ds.* 
 from PlayerDisplay as pd
 cross apply 
     (select top 1 Id
      from DisplayConfig_CZLEDCurrentValues 
      where DisplayId = pd.Id
      order by Id desc) as ds
JOIN OpenJson({"[" + string.Join(",", group.Select(d => d.Id))+ "]"}) WITH ([Value] integer '$') AS v ON v.Value = pd.Id

SELECT v.* from @list l INNER JOIN DisplayConfig_CZLEDCurrentValues v ON v.Id = l.Id
").ToListAsync().ConfigureAwait(false);

                        // Rows come back without an ORDER BY, so the result list is not sorted by
                        // display.
                        foreach (var czLed in czLeds)
                        {
                            AddEntityToReturn(czLed, czLed.DisplayId);
                        }
                        break;
                    // Same query shape as the CZLED branch, against the watchdog readings table.
                    case EDisplayModel.WatchdogAttached:
                        var watchdogs = await _context.DisplayConfigWatchdogCurrentValues.FromSql(
                         $@"
declare @list listOfIds

INSERT INTO @list
 select ds.* 
 from PlayerDisplay as pd
 cross apply 
     (select top 1 Id
      from DisplayConfig_WatchdogCurrentValues 
      where DisplayId = pd.Id
      order by Id desc) as ds
JOIN OpenJson({"[" + string.Join(",", group.Select(d => d.Id)) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = pd.Id

SELECT v.* from @list l INNER JOIN DisplayConfig_WatchdogCurrentValues v ON v.Id = l.Id
").ToListAsync().ConfigureAwait(false);
                        foreach (var watchdog in watchdogs)
                        {
                            AddEntityToReturn(watchdog, watchdog.DisplayId);
                        }
                        break;
                    // Same query shape, against the LedNet readings table.
                    case EDisplayModel.LedNet:
                        var ledNets = await _context.DisplayConfigLedNetcurrentValues.FromSql(
                            $@"
declare @list listOfIds

INSERT INTO @list
 select ds.* 
 from PlayerDisplay as pd
 cross apply 
     (select top 1 Id
      from DisplayConfig_LedNetCurrentValues 
      where DisplayId = pd.Id
      order by Id desc) as ds
JOIN OpenJson({"[" + string.Join(",", group.Select(d => d.Id)) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = pd.Id

SELECT v.* from @list l INNER JOIN DisplayConfig_LedNetCurrentValues v ON v.Id = l.Id
").ToListAsync().ConfigureAwait(false);
                        foreach (var ledNet in ledNets)
                        {
                            AddEntityToReturn(ledNet, ledNet.DisplayId);
                        }
                        break;
                    // Same query shape, against the Teleste readings table; the results are
                    // enumerated directly instead of through a local variable.
                    case EDisplayModel.Teleste:
                        foreach (var tele in await _context.DisplayConfigTelestecurrentValues.FromSql(
                            $@"
declare @list listOfIds

INSERT INTO @list
 select ds.* 
 from PlayerDisplay as pd
 cross apply 
     (select top 1 Id
      from DisplayConfig_TelesteCurrentValues 
      where DisplayId = pd.Id
      order by Id desc) as ds
JOIN OpenJson({"[" + string.Join(",", group.Select(d => d.Id)) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = pd.Id

SELECT v.* from @list l INNER JOIN DisplayConfig_TelesteCurrentValues v ON v.Id = l.Id
").ToListAsync().ConfigureAwait(false))
                            AddEntityToReturn(tele, tele.DisplayId);

                        break;
                }
            }

            // The list holds at most one reading per display, grouped by model.
            return values;
        }


        /// <summary>
        /// Save a display configuration
        /// </summary>
        public async Task<SaveResult> SaveWatchdogConfigAsync(DisplayConfigWatchdog config)
        {
            // CreateOrUpdate access is checked on the configuration object itself before anything
            // is persisted.
            await CheckAccessToEntityAsync(config, Operations.CreateOrUpdate).ConfigureAwait(false);

            // The repository chosen by the watchdog configuration type persists the object, and
            // its SaveResult is returned unchanged.
            return await _repositoryProvider.GetRepository(typeof(DisplayConfigWatchdog)).PersistAsync(config, null, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Save a display configuration
        /// </summary>
        public async Task<SaveResult> SaveCzLedConfigAsync(DisplayConfigCzLed config)
        {
            // Same check-then-persist steps as the watchdog save, for the CZLED configuration
            // type.
            await CheckAccessToEntityAsync(config, Operations.CreateOrUpdate).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(DisplayConfigCzLed)).PersistAsync(config, null, true).ConfigureAwait(false);
        }



        /// <summary>
        /// Returns the display configuration of the LedNet display
        /// </summary>
        public async Task<DisplayConfigLedNet?> GetLedNetConfigAsync(long displayId)
        {
            // A read check on the display id, then a fetch cast to the LedNet type, giving null
            // when the configuration is absent or of another type.
            await CheckAccessToEntityAsync(new DisplayDefinition { Id = displayId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(DisplayConfigLedNet)).GetAsync(displayId).ConfigureAwait(false) as DisplayConfigLedNet;
        }

        /// <summary>
        /// Returns the default configuration for the LedNet device
        /// </summary>
        public async Task<DisplayConfigLedNet?> GetDefaultLedNetConfigAsync()
        {
            // Fetches the default LedNet configuration through a null key, without an access
            // check.
            return await _repositoryProvider.GetRepository(typeof(DisplayConfigLedNet)).GetAsync(null).ConfigureAwait(false) as DisplayConfigLedNet;
        }

        /// <summary>
        /// Save a display configuration
        /// </summary>
        public async Task<SaveResult> SaveLedNetConfigAsync(DisplayConfigLedNet config)
        {
            // Same check-then-persist pattern as the other configuration saves.
            await CheckAccessToEntityAsync(config, Operations.CreateOrUpdate).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(DisplayConfigLedNet)).PersistAsync(config, null, true).ConfigureAwait(false);
        }
    }
}
