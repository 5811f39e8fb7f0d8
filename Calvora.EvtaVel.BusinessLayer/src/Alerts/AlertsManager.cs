/*
 * Keeps an in-memory cache of alerts and pushes notifications about alerts that are new or
 * changed. RefreshCacheAsync loads from the database the alerts updated in the last day plus every
 * active alert. It maps only rows that are new or have a changed LastUpdate, then enriches them
 * with player, account-group and acknowledging-user data. It swaps in the rebuilt cache and a
 * per-player index of active alerts, then signals the changed alerts grouped by top-level account
 * group. The read methods return whatever the last refresh stored, and a semaphore serializes
 * refreshes.
 */
using AngleSharp.Dom;
using Calvora.Common;
using Calvora.DAL.Entities;
using Calvora.DAL.Utils;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Products.Player.Alerts;
using Calvora.ServerFileStore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;


namespace Calvora.EvtaVel.BusinessLayer.Alerts;

public class AlertsManager
{
    /// <summary>
    /// Allows one refresh at a time, so two overlapping RefreshCacheAsync calls cannot interleave
    /// their reads and their swap of the cache fields.
    /// </summary>
    private SemaphoreSlim cacheLock = new SemaphoreSlim(1, 1);

    /// <summary>
    /// All cached alerts by id; RefreshCacheAsync replaces this reference with a new dictionary
    /// rather than editing the old one.
    /// </summary>
    private Dictionary<long, BaseAlert> alertsCache = new();
    /// <summary>
    /// Active player alerts grouped by PlayerId, rebuilt from alertsCache on each refresh that
    /// fetched something.
    /// </summary>
    private Dictionary<long, List<PlayerAlert>> alertsCacheActiveByPlayer = new();
    private DateTimeOffset? lastUpdate;
    /// <summary>
    /// When null, the lease check in RefreshCacheAsync defaults to true, so signals are sent
    /// whenever a session provider exists.
    /// </summary>
    private readonly ILeaseProvider leaseProvider;
    /// <summary>
    /// When null, RefreshCacheAsync still refreshes the cache but sends no signals.
    /// </summary>
    private readonly ISessionProvider sessionProvider;

    public AlertsManager(ISessionProvider sessionProvider = null, ILeaseProvider leaseProvider = null)
    {
        this.leaseProvider = leaseProvider;
        this.sessionProvider = sessionProvider;
    }

    /// <summary>
    /// Returns the cached list itself, not a copy, or a new empty list when the player has no
    /// active alerts.
    /// </summary>
    public List<PlayerAlert> GetActiveAlertsForPlayer(long id)
    {

        if (this.alertsCacheActiveByPlayer.TryGetValue(id, out List<PlayerAlert> alerts))
        {
            return alerts;
        }

        return [];
    }

    /// <summary>
    /// Builds the alert codes a user receives by appending each enabled category's codes in a fixed
    /// order. ReceiveConnectionAlerts is compared with 1 while the other flags are booleans, and a
    /// null argument throws on the first property access.
    /// </summary>
    public static List<AlertCode> GetValidAlertCodesForUser(PlayerAlertUserPreferences playerAlertUserPreferences)
    {
        List<AlertCode> codes = new List<AlertCode>();


        if (playerAlertUserPreferences.ReceiveConnectionAlerts == 1)
        {
            codes.AddRange(BaseAlert.ConnectionAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveHardwareAlerts)
        {
            codes.AddRange(BaseAlert.HardwareAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveExternalHardwareAlerts)
        {
            codes.AddRange(BaseAlert.ExternalHardwareAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveNetworkIssuesAlerts)
        {
            codes.AddRange(BaseAlert.NetworkIssuesAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveOperatingSystemMaintenanceAlerts)
        {
            codes.AddRange(BaseAlert.OperatingSystemMaintenanceAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveSoftwareAlerts)
        {
            codes.AddRange(BaseAlert.SoftwareAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveContentAlerts)
        {
            codes.AddRange(BaseAlert.ContentAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveExternalContentAlerts)
        {
            codes.AddRange(BaseAlert.ExternalContentAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveBandwidthAlerts)
        {
            codes.AddRange(BaseAlert.BandwidthAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveManagementAlerts)
        {
            codes.AddRange(BaseAlert.ManagementAlertCodes);
        }
        if (playerAlertUserPreferences.ReceiveTransportDataAlerts)
        {
            codes.AddRange(BaseAlert.TransportDataAlertCodes);
        }

        return codes;
    }

    /// <summary>
    /// Wraps the live Values view of the current cache dictionary; a later refresh replaces the
    /// dictionary, so an earlier result keeps showing the older set.
    /// </summary>
    public Task<ICollection<BaseAlert>> GetAllAlertsAsync()
    {
        return Task.FromResult<ICollection<BaseAlert>>(alertsCache.Values);
    }

    public async Task RefreshCacheAsync(IxraNix context, AutoMapper.IMapper mapper)
    {
        await cacheLock.WaitAsync().ConfigureAwait(false);

        try
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            DateTimeOffset limit = now.AddDays(-1);

            // The one-day window keeps recently closed alerts visible, and the status test keeps
            // active alerts regardless of age.
            Dictionary<long, Alert> dbAlerts = await context.Alerts.Where(a => a.LastUpdate > limit || a.AlertStatus == (byte)AlertStatus.Active).ToDictionaryAsync(a => a.Id, a => a).ConfigureAwait(false);

            Dictionary<long, PlayerDefinition> playersById = null;
            Dictionary<long, EvvavioUser> usersTable = new();

            List<PlayerAlert> playerAlerts = new List<PlayerAlert>();
            List<AccountGroupAlert> groupAlerts = new List<AccountGroupAlert>();
             
            if (dbAlerts.Any())
            {
                // Starts from cached alerts whose ids are still in the database result, so entries
                // that left the window are dropped from the next cache.
                Dictionary<long, BaseAlert> alerts = alertsCache != null ? new Dictionary<long, BaseAlert>(alertsCache.Where(a => dbAlerts.ContainsKey(a.Key))) : new Dictionary<long, BaseAlert>();

               List < BaseAlert > alertsFetched = new List<BaseAlert>();

                Dictionary<long, List<BaseAlert>> alertsByAccountGroup = new Dictionary<long, List<BaseAlert>>();
                List<BaseAlert> alertsForAll = new List<BaseAlert>();

                // Maps only rows missing from the cache or whose LastUpdate differs from the
                // cached copy; unchanged alerts keep their cached, already enriched objects.
                foreach (KeyValuePair<long, Alert> item in dbAlerts.Where(a => !alerts.ContainsKey(a.Key) || (alerts[a.Key].LastUpdate != a.Value.LastUpdate)))
                {
                    BaseAlert alert = mapper.Map<BaseAlert>(item.Value);

                    if (alert is PlayerAlert)
                    {
                        playerAlerts.Add(alert as PlayerAlert);
                    }
                    else if (alert is AccountGroupAlert)
                    {
                        groupAlerts.Add(alert as AccountGroupAlert);
                    }
                    else if (alert is UnknownAlert)
                    {
                        // Unknown alerts are neither stored nor signalled; any other mapped type
                        // still goes into the cache.
                        continue;
                    }

                    alerts[alert.Id] = alert;

                    alertsFetched.Add(alert);
                }

               

                // Enrichment, the cache swap and the rebuilt index happen only when something
                // changed; otherwise the pruned dictionary is discarded and the previous cache
                // stays.
                if (alertsFetched.Any())
                {
                    #region aditional dat
                    var accountGroups = await DALUtils.GetGroupAccountsHierarchy(context, CommonUtils.EvvavioGroupId, true).ConfigureAwait(false);

                    Dictionary<long, AccountGroupHierarchy> accountGroupDictionary = accountGroups.ToDictionary(a => (long)a.Id, a => a);

                    if (playerAlerts.Any())
                    {

                        List<long> playerIds = playerAlerts.Select(a => a.PlayerId).Distinct().ToList();

                        // Players without a SiteId are left out of this dictionary, so their
                        // alerts are skipped later when the lookup fails.
                        playersById = await context.Players.Where(p => playerIds.Contains(p.Id) && p.SiteId.HasValue).Select(p => new PlayerDefinition()
                        {
                            Id = p.Id,
                            Description = p.Description,
                            ReferenceNumber = p.ReferenceNumber,
                            MonitoringEnabled = p.MonitoringEnabled == 1,
                            Site = new Products.Site()
                            {
                                Id = p.SiteId.Value,
                                AccountGroupId = p.Site.GroupAccountId,
                            },
                        }).ToDictionaryAsync(p => p.Id, p => p).ConfigureAwait(false);
                    }

                    List<long?> userIds = alertsFetched.Where(a => a.AcknowledgedByUserId != null).Select(a => a.AcknowledgedByUserId).Distinct().ToList();

                    if (userIds.Any())
                    {

                      

                        usersTable = await context.Users.Where(u => userIds.Contains(u.Id)).Select(u => new EvvavioUser()
                        {
                            Id = u.Id,
                            FirstName = u.FirstName,
                            LastName = u.LastName,
                            UserName = u.UserName,
                        }).ToDictionaryAsync(u => u.Id, u => u).ConfigureAwait(false);

                    }


                    // Links each fetched alert to its related data and files it under a top-level
                    // account group. Player alerts whose player is missing or has monitoring
                    // disabled stay in the cache, since they were stored earlier, but are not
                    // signalled.
                    foreach (BaseAlert item in alertsFetched)
                    {
                        long? accountGroupId = default;

                        if (item.AlertResourceType == AlertResourceType.Player)
                        {
                            if (!playersById.TryGetValue((item as PlayerAlert).PlayerId, out PlayerDefinition player))
                            {
                                continue;
                            }

                            (item as PlayerAlert).Player = player;

                            if (!(item as PlayerAlert).Player.MonitoringEnabled)
                            {
                                continue;
                            }

                            // A player alert is grouped through the account group of the player's
                            // site.
                            accountGroupId = (item as PlayerAlert).Player.Site.AccountGroupId;
                        }

                        else if (item.AlertResourceType == AlertResourceType.AccountGroup)
                        {
                            accountGroupId = (item as AccountGroupAlert).AccountGroupId;

                            (item as AccountGroupAlert).AccountGroup = new AccountGroup()
                            {
                                Name = accountGroupDictionary[accountGroupId.Value].Name,
                            };
                        }


                        else if (item.AlertResourceType == AlertResourceType.None)
                        {
                            // Alerts with no resource type have no account group, so they go only
                            // to the list sent to super admins.
                            alertsForAll.Add(item);
                        }

                        if (item.AcknowledgedByUserId.HasValue)
                        {
                            // The indexer throws if the acknowledging user was not found in the
                            // Users query.
                            item.AcknowledgedByUser = usersTable[item.AcknowledgedByUserId.Value];

                        }

                        if (accountGroupId != null)
                        {
                            // Walks up parent links until HLevel is 1 or no parent exists. For
                            // example, a group at HLevel 3 moves to its parent at level 2, then to
                            // that one's parent at level 1, and the alert is filed under the
                            // level-1 id.
                            AccountGroupHierarchy rootAccountGroup = accountGroupDictionary[accountGroupId.Value];

                        
                            //Obtener el account group el HLevel sea 1 dentro de la jerarquia para guardarlo en el diccionario de alertas por account group
                            while (rootAccountGroup.HLevel > 1 && rootAccountGroup.ParentGroup.HasValue)
                            {
                                rootAccountGroup = accountGroupDictionary[rootAccountGroup.ParentGroup.Value];
                            }


                            //Guarda la alerta en el diccionario de alertas por account group

                            if (!alertsByAccountGroup.TryGetValue(rootAccountGroup.Id, out List<BaseAlert> accountGroupAlerts))
                            {
                                accountGroupAlerts = new List<BaseAlert>();
                                alertsByAccountGroup[rootAccountGroup.Id] = accountGroupAlerts;
                            }

                            accountGroupAlerts.Add(item);
                        }
                    }
                    #endregion


                    // Runs over every alert in the new cache, not only the fetched ones.
                    await AlertsServices.FormatAlertResourceNames(context, alerts.Select(a => a.Value).ToList()).ConfigureAwait(false);

                    alertsCache = alerts;

                    // Rebuilt from the whole new cache, so a player whose alerts are all resolved
                    // no longer appears. For example, two active alerts for player 7 give one
                    // entry, 7 mapped to a list of both.
                    alertsCacheActiveByPlayer = alertsCache.Where(a => a.Value is PlayerAlert && a.Value.AlertStatus == AlertStatus.Active).Select(a => a.Value as PlayerAlert).GroupBy(p => p.PlayerId).ToDictionary(p => p.Key, p => p.ToList());

                    // Newest LastUpdate in the cache, or null when the cache is empty.
                    lastUpdate = alertsCache.Values.OrderByDescending(a => a.LastUpdate).FirstOrDefault()?.LastUpdate;
                }

                //SIGNAL TO ALL USER WITH NEW ALERTS 
                if (this.sessionProvider != null && (this.leaseProvider?.HasLease ?? true))
                {
                    using (ISession session = this.sessionProvider.StartSession())
                    {

                        IUserSignalNotifierService userSignalNotifierService = session.GetService<IUserSignalNotifierService>();

                        foreach (var item in alertsByAccountGroup)
                        {
                            // One signal per top-level account group, carrying that group's new or
                            // changed alerts.
                            await userSignalNotifierService.SendSignalAsync(item.Key, item.Value).ConfigureAwait(false);

                        }

                        if (alertsForAll.Any() || alertsByAccountGroup.Any())
                        {
                            // Super admins receive every grouped alert plus the ungrouped ones in
                            // a single call.
                            List<BaseAlert> privilegedAlerts = alertsByAccountGroup.SelectMany(a => a.Value).Concat(alertsForAll).ToList();

                            await userSignalNotifierService.SendSignalToSuperAdminsAsync(privilegedAlerts).ConfigureAwait(false);
                        }
                    };
                }
            }
        }
        finally
        {
            // Released in finally so a failed query or signal does not leave later refreshes
            // waiting forever.
            cacheLock.Release();
        }
    }
}
