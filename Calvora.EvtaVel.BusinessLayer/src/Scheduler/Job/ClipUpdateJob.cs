/*
 * Quartz job that pushes fresh data for one clip to every display that uses the clip's playlist.
 * The definition stores ClipId in JobValues under the key "ClipId", which the job reads back from
 * MergedJobDataMap. The job loads the clip under a GodIdentity and stops if the clip is missing or
 * inactive. Otherwise it loads related entities and recomputes the clip data per display. Each
 * result is sent to the display's running instance.
 */
using Calvora.EvtaVel.Iplayer.Update;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Quartz;
using Microsoft.Extensions.DependencyInjection;
using Calvora.Common.Logging;
using Calvora.Common;
using Calvora.EvtaVel.Iplayer;
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.Common.Utils;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job;

/// <summary>
/// Job que actualiza el contenido de un <see cref="Clip"/>.
/// </summary>
[DisallowConcurrentExecution]
public class ClipUpdateJob : BaseJob
{
    protected long ClipId { get; set; }
    public ClipUpdateJob(ISessionProvider sessionProvider, ICalvoraLogger logger = null) : base(sessionProvider, logger)
    {
    }
    protected override async Task _Execute(IJobExecutionContext context, ISession scope)
    {
        // The key nameof(ClipId) must match the key the definition writes into JobValues.
        ClipId = context.MergedJobDataMap.GetLong(nameof(ClipId));

        // The session scope is disposed when the job finishes, including on exceptions.
        using (scope)
        {
            var definitionProvider = scope.GetService<IDefinitionProvider>();
            var repositoryProvider = scope.GetService<IRepositoryProvider>();
            var playlistServices = scope.GetService<PlaylistServices>();
            playlistServices.AttachIdentity(new GodIdentity());
            var clip = await playlistServices.GetClipAsync(ClipId, false).ConfigureAwait(false);
            // A missing or inactive clip ends the job without touching any display.
            if (clip?.IsActive == true)
            {
                var entitiesCrawler = scope.GetService<EntitiesCrawler>();
                entitiesCrawler.AllowDisabled = false;
                entitiesCrawler.AllowFetch = false;
                entitiesCrawler.IgnoreMissingRepositories = true;
                await entitiesCrawler.LoadRelatedEntitiesAsync(clip, repositoryProvider, false).ConfigureAwait(false);
                var displayServices = scope.GetService<PlayersServices>();
                var screenStarter = scope.GetService<IScreenStarter>();
                displayServices.AttachIdentity(new GodIdentity());
                var displays = await displayServices.GetDisplaysUsingPlaylistAsync(clip.PlaylistId).ConfigureAwait(false);
                foreach (var display in displays)
                {
                    // Data is recomputed for each display id, so every display gets its own update
                    // payload.
                    var updatedData = await definitionProvider.UpdateClipDataAsync(display.Id, clip).ConfigureAwait(false);
                    var displayInstance = screenStarter.Get(display.Id);
                    // Displays without a running instance are skipped after their data has been
                    // recomputed.
                    if (displayInstance != null)
                        await displayInstance.SendPackageUpdateAsync(IplayerUpdate.CreateUpdateWithDatasources(updatedData)).ConfigureAwait(false);
                }
            }
        }
    }
    public override string ToString()
    {
        // For example, "ClipUpdateJob-42" for clip 42.
        return $"{GetType().Name}-{ClipId}";
    }
}

/// <summary>
/// <see cref="ClipUpdateJob"/>'s definition.
/// </summary>
public class ClipUpdateJobDefinition : BaseJobDefinition<ClipUpdateJob>
{
    /// <summary>
    /// <see cref="Clip"/> <see cref="Clip.Id"/>'s value.
    /// </summary>
    public long ClipId { get; }

    public ClipUpdateJobDefinition(ClipUpdateInfo info)
    {
        ClipId = info.ClipId;

        // The "ClipId" entry is the one the job reads back when it executes.
        JobValues = new Dictionary<string, object>();
        JobValues.Add(nameof(ClipId), ClipId);
    }

    public override string ToString()
    {
        return $"{base.ToString()}-{ClipId}";
    }

}
