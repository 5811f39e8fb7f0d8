/*
 * Decides whether an application, rather than a user, may read, create, update or delete each kind
 * of domain object. RefreshRightsAsync loads a hierarchy access graph and a fixed claim list, and
 * it must run before any handler because the handlers read both. Most HandleRequirementAsync
 * overloads first test the module claim through CheckClaim. They then look up the object's parent
 * id in the database and call the overload for the parent type, so a check climbs a chain such as
 * clip, playlist, data group and account group. The chain ends either in the AccountGroup
 * overload, which asks the access graph, or in CheckAccessToPlayer, which first resolves a
 * player's account group. Failures collect on the shared AuthorizationHandlerContext, and most
 * overloads mark the caller's requirement only when nothing along the chain failed.
 */
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.BusinessLayer.Files;
using File = Calvora.EvtaVel.Files.File;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.BusinessLayer.Display;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using DisplayDefinition = Calvora.EvtaVel.Display.DisplayDefinition;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Calvora.Common.Hierarchy;
using System.Threading.Tasks;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Files;
using Calvora.Common;
using Calvora.Common.Fonts;
using Microsoft.EntityFrameworkCore;


namespace Calvora.EvtaVel.BusinessLayer.Identities;

/// <summary>
/// Authorization identity for an application. It holds the application name and, after
/// RefreshRightsAsync, the account group id, access graph and claim list that every handler
/// consults.
/// </summary>
public class ApplicationIdentity : BaseIdentity
{
    public string ApplicationName { get; }
    /// <summary>
    /// Example: for an application named Kiosk this yields ApplicationIdentity_Kiosk.
    /// </summary>
    public override string UniqueIdentifier => "ApplicationIdentity_" + this.ApplicationName;

    /// <summary>
    /// Claim strings in Module.Operation form. The list is null until RefreshRightsAsync runs, and
    /// CheckClaim calls Contains on it, so a handler called before the refresh throws.
    /// </summary>
    private List<string> Permissions { get; set; }

    /// <summary>
    /// Only stores the name and the principal; the rights stay unset until RefreshRightsAsync is
    /// awaited.
    /// </summary>
    public ApplicationIdentity(string applicationName, ClaimsPrincipal user) : base()
    {
        ApplicationName = applicationName;
        User = user;
    }

    /// <summary>
    /// Rebuilds the rights from the database: the root group account, the access graph for it and
    /// the fixed claim list. The handlers use whatever these fields hold when they run.
    /// </summary>
    public async override Task RefreshRightsAsync(Calvora.DAL.Entities.IxraNix context)
    {
        var rootGroup = await HierarchyUtils.GetRootGroupAccount(context).ConfigureAwait(false);
        // When no root group is found, the id falls back to 0 instead of throwing.
        this.AccountGroupId = rootGroup?.Id ?? 0;
        // The AccountGroup overload searches this graph, so every resource chain that reaches an
        // account group is decided here.
        this.AccessGraph = await HierarchyUtils.GetAccessGraphAsync(context, rootGroup).ConfigureAwait(false);
        // Grants full create, read, update and delete on messages and files, and read only on the
        // other listed modules. Any module and operation pair not in this list makes CheckClaim
        // fail. For example, Template.Update is absent, so an update on a template fails the claim
        // step even when the hierarchy allows it.
        this.Permissions = [
            "Message.Read", "Message.Update", "Message.Create", "Message.CreateOrUpdate", "Message.Delete",
            "File.Read", "File.Update", "File.Create", "File.CreateOrUpdate", "File.Delete",
            "Player.Read",
            "PlayerContent.Read",
            "Playlist.Read",
            "Hierarchy.Read",
            "Template.Read",
            "Font.Read"
        ];
    }

    /// <summary>
    /// Builds the claim string from the module and operation, for example File with Update becomes
    /// File.Update. It only ever calls Fail and never Succeed. The caller keeps running, but an
    /// AuthorizationHandlerContext that has failed stays failed, so a later Succeed cannot undo
    /// this.
    /// </summary>
    private void CheckClaim(AuthorizationHandlerContext context, ModulesClaims module, Operations operation)
    {
        // InsertInto is tested as Read, so adding something under a parent needs only the read
        // claim on the parent's module. The parameter is a local copy, so the requirement itself
        // is unchanged.
        if (operation == Operations.InsertInto)
        {
            operation = Operations.Read;
        }
        if (!this.Permissions.Contains(module.ToString() + "." + operation.ToString()))
        {
            context.Fail();
        }
    }

    /// <summary>
    /// Resolves a player to the group account of its site, then applies the AccountGroup rules with
    /// the same requirement. That requirement's operation must therefore be Read or InsertInto, or
    /// the AccountGroup step fails. Every caller except the PlayerDefinition overload passes a
    /// fresh requirement with one of those two operations.
    /// </summary>
    private async Task CheckAccessToPlayer(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, long playerId)
    {
        // An id of 0 comes from an unset resource or from a caller's lookup that found no row,
        // because FirstOrDefaultAsync returns 0 for a missing long.
        if (playerId == 0)
        {
            context.Fail();
            return;
        }
        // Follows player to site to group account in one query; an unknown player id yields 0 and
        // fails below.
        long accountGroupId = await requirement.Context.Players.Where(p => p.Id == playerId).Select(p => p.Site.GroupAccountId).FirstOrDefaultAsync().ConfigureAwait(false);
        if (accountGroupId <= 0)
        {
            context.Fail();
            return;
        }

        // The AccountGroup overload calls Succeed on this same requirement when the group is in
        // the access graph.
        await HandleRequirementAsync(context, requirement, new AccountGroup
        {
            Id = accountGroupId
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Base of every chain. An account group is allowed when it appears in the access graph built
    /// by RefreshRightsAsync. This overload does not test HasFailed before calling Succeed, but a
    /// Fail from CheckClaim still leaves the context failed.
    /// </summary>
    public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, AccountGroup resource)
    {
        // Only Read and InsertInto are accepted. Callers that change something under a group
        // therefore pass InsertInto rather than their own operation, and an Update or Delete on a
        // group itself is refused here.
        if (requirement.Operation != Operations.Read && requirement.Operation != Operations.InsertInto)
        {
            context.Fail();
            return Task.CompletedTask;
        }
        // InsertInto is checked here as Hierarchy.Read.
        this.CheckClaim(context, ModulesClaims.Hierarchy, requirement.Operation);
        // Example: with id 12, the request passes only if the graph holds a node with id 12 and
        // type AccountGroup; otherwise the search gives null and the request fails.
        AccessGraphNode nodes = this.AccessGraph.SearchById(resource.Id, typeof(AccountGroup));
        if (nodes != null)
        {
            context.Succeed(requirement);
        }
        else
        {
            context.Fail();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Passes the caller's requirement on unchanged, so only Read or InsertInto can succeed once
    /// the AccountGroup step is reached. The success mark is set there, not in this method.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDefinition resource)
    {
        this.CheckClaim(context, ModulesClaims.Player, requirement.Operation);
        await CheckAccessToPlayer(context, requirement, resource.Id).ConfigureAwait(false);
    }

    /// <summary>
    /// Player health data is read only and is checked through its player.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerHealth resource)
    {
        // A non-Read request is failed, but the method does not return. The player lookup still
        // runs, and the HasFailed test at the end keeps the requirement unmarked.
        if (requirement.Operation != Operations.Read)
        {
            context.Fail();
        }
        this.CheckClaim(context, ModulesClaims.Player, requirement.Operation);
        // The player check runs on a derived Read requirement. The AccountGroup step marks that
        // derived one, and this method marks the caller's own requirement below.
        await CheckAccessToPlayer(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), resource.PlayerId).ConfigureAwait(false);
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A display is checked through the player it belongs to. The two guards that follow also
    /// appear in most overloads below: Create must not carry an id yet, and every other operation
    /// needs a positive id. A Create request passes after the claim step alone, because there is no
    /// stored row whose parent could be looked up.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayDefinition resource)
    {
        this.CheckClaim(context, ModulesClaims.Player, requirement.Operation);
        // Example: a Create with id 5 fails here.
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        // Only stored displays have a player to check; a Create skips straight to the final mark.
        if (resource.Id > 0)
        {
            // Reads the display's PlayerId; if no display row matches, the result is 0 and
            // CheckAccessToPlayer fails it.
            long playerId = await requirement.Context.PlayerDisplay.Where(pd => pd.Id == resource.Id).Select(pd => pd.PlayerId.Value).FirstOrDefaultAsync().ConfigureAwait(false);
            // A read needs read access to the player. Every other operation is checked as
            // InsertInto on the player, which the AccountGroup step accepts and CheckClaim tests
            // as Player.Read.
            if (requirement.Operation == Operations.Read)
            {
                await CheckAccessToPlayer(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), playerId).ConfigureAwait(false);
            }
            else
            {
                await CheckAccessToPlayer(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), playerId).ConfigureAwait(false);
            }
        }
        // Nested handlers mark only the derived requirements they were given. The caller's
        // requirement is marked here, and only if no step along the chain failed.
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A display template link is allowed when its display is. Example: an Update on link 9, whose
    /// row has DisplayId 4, checks display 4 with InsertInto, then that display's player with
    /// InsertInto, then the player's group in the access graph.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLink resource)
    {
        this.CheckClaim(context, ModulesClaims.PlayerContent, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // A missing link row yields 0, which the DisplayDefinition overload fails at its
            // positive-id check.
            long displayId = await requirement.Context.PlayerDisplayTemplates.Where(pd => pd.Id == resource.Id).Select(pd => pd.DisplayId).FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DisplayDefinition() { Id = displayId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DisplayDefinition() { Id = displayId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A playlist is allowed when the data group it belongs to is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlaylistDefinition resource)
    {
        this.CheckClaim(context, ModulesClaims.Playlist, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // Both a playlist without a data group and a missing row map to 0. The DataGroup
            // overload then fails it, because a non-Create request needs a positive id.
            long dataGroupId = await requirement.Context.Playlists.Where(p => p.Id == resource.Id).Select(p => p.DataGroupId ?? 0).FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DataGroup() { Id = dataGroupId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DataGroup() { Id = dataGroupId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// Data groups form a tree: each may name a group account, a parent data group, or both, and
    /// this check walks up that tree. A stored group is checked against its account group and then,
    /// recursively, against its parent, so every level on the way up must pass. Example: group 7
    /// has parent 3 and no account, and group 3 has account 12; a Read on 7 checks group 3, which
    /// checks account group 12 in the access graph.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DataGroup resource)
    {
        this.CheckClaim(context, ModulesClaims.Hierarchy, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // Loads only the two link columns. dbDataGroup is null when no row matches, and the
            // null-conditional tests below then see both links as null.
            DataGroup dbDataGroup = await requirement.Context.Datagroups.Where(p => p.Id == resource.Id)
                .Select(d => new DataGroup
                {
                    GroupAccountId = d.GroupAccountId,
                    ParentGroup = d.ParentGroup
                })
                .FirstOrDefaultAsync().ConfigureAwait(false);
            // A non-Read request on a group that links to nothing, or that does not exist, is
            // refused.
            if (requirement.Operation != Operations.Read && dbDataGroup?.GroupAccountId == null && dbDataGroup?.ParentGroup == null)
            {
                context.Fail();
                return;
            }
            // Reading needs read access to the account group. Any other operation asks for
            // InsertInto, since the AccountGroup overload accepts only those two.
            if (dbDataGroup?.GroupAccountId != null)
            {
                if (requirement.Operation == Operations.Read)
                {
                    await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new AccountGroup()
                    {
                        Id = dbDataGroup.GroupAccountId.Value
                    }).ConfigureAwait(false);
                }
                else
                {
                    await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new AccountGroup()
                    {
                        Id = dbDataGroup.GroupAccountId.Value
                    }).ConfigureAwait(false);
                }
            }
            // Recursion stops at a group with no parent or with a non-positive parent id. The
            // parent is checked even when an account group was already checked above, so both must
            // allow the request.
            if (dbDataGroup?.ParentGroup != null && dbDataGroup.ParentGroup != null && dbDataGroup.ParentGroup > 0)
            {
                if (requirement.Operation == Operations.Read)
                {
                    await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DataGroup() { Id = dbDataGroup.ParentGroup.Value }).ConfigureAwait(false);
                }
                else
                {
                    await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DataGroup() { Id = dbDataGroup.ParentGroup.Value }).ConfigureAwait(false);
                }
            }
        }

        // Only Create requests reach this with a non-positive id, because other operations failed
        // above. A new data group must name an account group or a parent.
        if (requirement.Operation != Operations.Read && resource.Id <= 0)
        {
            if (resource.GroupAccountId == null && resource.ParentGroup == null)
            {
                context.Fail();
                return;
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// Command results are read only and reach a player through their command.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommandResult resource)
    {
        this.CheckClaim(context, ModulesClaims.PlayerCommands, requirement.Operation);
        // Any operation other than Read, or a non-positive id, is refused before the database is
        // queried.
        if (requirement.Operation != Operations.Read || resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        // The player comes from the command named by PlayerCommandId. A missing command yields
        // player 0, which CheckAccessToPlayer fails.
        long playerId = await requirement.Context.PlayerCommands.Where(c => c.Id == resource.PlayerCommandId).Select(c => c.PlayerId.Value).FirstOrDefaultAsync().ConfigureAwait(false);
        await CheckAccessToPlayer(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), playerId).ConfigureAwait(false);
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// Screenshots are read only and are allowed when their player is readable.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDisplayScreenshot resource)
    {
        this.CheckClaim(context, ModulesClaims.Player, requirement.Operation);
        if (requirement.Operation != Operations.Read || resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        // A missing screenshot row gives player 0 and therefore a failure.
        long playerId = await requirement.Context.PlayerDisplayScreenshots.Where(c => c.Id == resource.Id).Select(s => s.PlayerId).FirstOrDefaultAsync().ConfigureAwait(false);
        await this.CheckAccessToPlayer(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), playerId).ConfigureAwait(false);
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// Signal connections follow the same read-only rule and are resolved through the connection's
    /// PlayerId.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerSignalConnection resource)
    {
        this.CheckClaim(context, ModulesClaims.Player, requirement.Operation);
        if (requirement.Operation != Operations.Read || resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        // A missing connection row yields 0, which CheckAccessToPlayer fails.
        long playerId = await requirement.Context.SignalConnections.Where(c => c.Id == resource.Id).Select(s => s.PlayerId.Value).FirstOrDefaultAsync().ConfigureAwait(false);
        await this.CheckAccessToPlayer(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), playerId).ConfigureAwait(false);
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A message collection is allowed when its account group is in the access graph. It is the top
    /// of the message chain of field, item and collection.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageCollection resource)
    {
        this.CheckClaim(context, ModulesClaims.Message, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            long accountGroupId = await requirement.Context.MessageCollection.Where(p => p.Id == resource.Id)
                .Select(c => c.AccountGroupId.Value)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            // Read stays Read; every other operation becomes InsertInto, which the AccountGroup
            // overload accepts.
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new AccountGroup() { Id = accountGroupId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new AccountGroup() { Id = accountGroupId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A file is allowed when its data group is, following the DataGroup overload up to the account
    /// groups.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, File resource)
    {
        this.CheckClaim(context, ModulesClaims.File, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // A missing file row gives data group 0, which the DataGroup overload fails at its
            // positive-id check.
            long dataGroupId = await requirement.Context.Files.Where(p => p.Id == resource.Id)
                .Select(f => f.DataGroupId.Value)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DataGroup() { Id = dataGroupId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DataGroup() { Id = dataGroupId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A template is allowed when its data group is. The component, dynamic field and template file
    /// checks all end here.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinition resource)
    {
        this.CheckClaim(context, ModulesClaims.Template, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // Reads the template's DataGroupId. Read stays Read, and every other operation becomes
            // InsertInto on that group.
            long dataGroupId = await requirement.Context.Templates.Where(p => p.Id == resource.Id)
                .Select(t => t.DataGroupId.Value)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DataGroup() { Id = dataGroupId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DataGroup() { Id = dataGroupId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A playlist placed in a display zone is checked through the DisplayTemplateLink overload.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLinkPlaylist resource)
    {
        this.CheckClaim(context, ModulesClaims.PlayerContent, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // The zone row's DisplayId becomes the Id of the DisplayTemplateLink checked next; a
            // missing row gives 0 and fails there.
            long displayId = await requirement.Context.DisplayPlaylistsZones.Where(p => p.Id == resource.Id)
                .Select(z => z.DisplayId)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DisplayTemplateLink { Id = displayId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DisplayTemplateLink { Id = displayId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A clip is allowed when its playlist is, so the chain runs clip, playlist, data group,
    /// account group.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Clip resource)
    {
        this.CheckClaim(context, ModulesClaims.Playlist, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // The PlaylistElements row supplies the clip's PlaylistId; a missing row gives 0 and
            // the playlist check fails.
            long playlistId = await requirement.Context.PlaylistElements.Where(p => p.Id == resource.Id)
                .Select(e => e.PlaylistId.Value)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new PlaylistDefinition { Id = playlistId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new PlaylistDefinition { Id = playlistId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A template input field is allowed when its template is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DynamicFieldDefinition resource)
    {
        this.CheckClaim(context, ModulesClaims.Template, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // TemplateInputFields supplies the TemplateId that is checked next; a missing row
            // gives 0 and fails at the template's positive-id check.
            long templateId = await requirement.Context.TemplateInputFields.Where(p => p.Id == resource.Id)
                .Select(f => f.TemplateId)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new TemplateDefinition { Id = templateId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new TemplateDefinition { Id = templateId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A color theme is allowed when its data group is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ColorTheme resource)
    {
        this.CheckClaim(context, ModulesClaims.Template, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // accountGroupId holds the theme's DataGroupId and is checked as a DataGroup.
            long accountGroupId = await requirement.Context.ColorThemes.Where(p => p.Id == resource.Id)
                .Select(c => c.DataGroupId.Value)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DataGroup { Id = accountGroupId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DataGroup { Id = accountGroupId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A message item is allowed when its collection is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageItem resource)
    {
        this.CheckClaim(context, ModulesClaims.Message, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // A missing item row gives collection 0, which the MessageCollection overload fails at
            // its positive-id check.
            long collectionId = await requirement.Context.MessageItem.Where(p => p.Id == resource.Id)
                .Select(i => i.MessageCollectionId)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new MessageCollection { Id = collectionId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new MessageCollection { Id = collectionId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// An urgent message configuration is allowed when its display is, and therefore when that
    /// display's player is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageConfig resource)
    {
        this.CheckClaim(context, ModulesClaims.Message, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // Read stays Read; any other operation becomes InsertInto on the display.
            long displayId = await requirement.Context.PlayerUrgentMessageConfigs.Where(p => p.Id == resource.Id)
                .Select(i => i.DisplayId)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DisplayDefinition { Id = displayId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DisplayDefinition { Id = displayId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// Linking a file to a template needs both ids: Update on the template and Read on the file.
    /// Both checks always run, and a failure in either leaves the context failed. The link's own id
    /// is not examined.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinitionFile resource)
    {
        this.CheckClaim(context, ModulesClaims.Template, requirement.Operation);
        // A zero or negative id on either side is refused before any lookup.
        if (resource.FileId <= 0 || resource.TemplateId <= 0)
        {
            context.Fail();
            return;
        }
        // With Update, the TemplateDefinition overload tests Template.Update and checks the
        // template's data group with InsertInto.
        await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Update), new TemplateDefinition { Id = resource.TemplateId }).ConfigureAwait(false);
        // Runs even if the template check failed; the outcome is read from HasFailed afterwards.
        await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new File { Id = resource.FileId }).ConfigureAwait(false);
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A message field value is allowed when its message item is, walking field, item, collection
    /// and account group.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageField resource)
    {
        this.CheckClaim(context, ModulesClaims.Message, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // The MessageInputValues row gives the owning MessageItemId; no row gives 0, which
            // fails at the item's positive-id check.
            long itemId = await requirement.Context.MessageInputValues.Where(c => c.Id == resource.Id).Select(v => v.MessageItemId).FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new MessageItem { Id = itemId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new MessageItem { Id = itemId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// An urgent message field value is allowed when its configuration is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageField resource)
    {
        this.CheckClaim(context, ModulesClaims.Message, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // The configuration id comes from PlayerUrgentMessageConfigInputValues; a missing row
            // gives 0 and fails in the next overload.
            long configId = await requirement.Context.PlayerUrgentMessageConfigInputValues.Where(c => c.Id == resource.Id).Select(v => v.PlayerUrgentMessageConfigId).FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new UrgentMessageConfig { Id = configId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new UrgentMessageConfig { Id = configId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A dynamic field value on a display template is allowed when that display template link is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateDynamicField resource)
    {
        this.CheckClaim(context, ModulesClaims.PlayerContent, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // The PlayerDisplayTemplateId read here is passed on as the DisplayTemplateLink id; a
            // missing row gives 0 and fails there.
            long templateId = await requirement.Context.PlayerDisplayTemplateDynamicInputValues.Where(c => c.Id == resource.Id).Select(v => v.PlayerDisplayTemplateId).FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await this.HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new DisplayTemplateLink { Id = templateId }).ConfigureAwait(false);
            }
            else
            {
                await this.HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new DisplayTemplateLink { Id = templateId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A font family is allowed when its group account is in the access graph.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontFamily resource)
    {
        this.CheckClaim(context, ModulesClaims.Font, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // Read stays Read; every other operation is checked as InsertInto on the account
            // group.
            long accountGroupId = await requirement.Context.FontFamilies.Where(c => c.Id == resource.Id).Select(f => f.GroupAccountId.Value).FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await this.HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new AccountGroup { Id = accountGroupId }).ConfigureAwait(false);
            }
            else
            {
                await this.HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new AccountGroup { Id = accountGroupId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// A font family member is allowed when its family is, so font checks end at the family's
    /// account group.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontFamilyMember resource)
    {
        this.CheckClaim(context, ModulesClaims.Font, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // The FontFamilyId found here goes through the FontFamily overload; no row gives 0,
            // which fails there.
            long familyId = await requirement.Context.FontFamilyMembers.Where(c => c.Id == resource.Id).Select(m => m.FontFamilyId).FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await this.HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new FontFamily { Id = familyId }).ConfigureAwait(false);
            }
            else
            {
                await this.HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new FontFamily { Id = familyId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// Weather cities are read only and not tied to the hierarchy. The resource is never inspected,
    /// and the result rests only on the claim check and the operation. Succeed is called without
    /// testing HasFailed, but a failed claim check still leaves the request refused.
    /// </summary>
    public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherCity resource)
    {
        this.CheckClaim(context, ModulesClaims.Weather, requirement.Operation);
        if (requirement.Operation == Operations.Read)
        {
            context.Succeed(requirement);
        }
        else
        {
            context.Fail();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Same rule as the city overload: Read passes unless the claim check failed, and anything else
    /// fails.
    /// </summary>
    public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherProvince resource)
    {
        this.CheckClaim(context, ModulesClaims.Weather, requirement.Operation);
        if (requirement.Operation == Operations.Read)
        {
            context.Succeed(requirement);
        }
        else
        {
            context.Fail();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Same rule again for countries, with no lookup of the resource.
    /// </summary>
    public override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherCountry resource)
    {
        this.CheckClaim(context, ModulesClaims.Weather, requirement.Operation);
        if (requirement.Operation == Operations.Read)
        {
            context.Succeed(requirement);
        }
        else
        {
            context.Fail();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// A template component is allowed when its template is, and therefore when the template's data
    /// group is.
    /// </summary>
    public async override Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateComponent resource)
    {
        this.CheckClaim(context, ModulesClaims.Template, requirement.Operation);
        if (requirement.Operation == Operations.Create && resource.Id > 0)
        {
            context.Fail();
            return;
        }
        if (requirement.Operation != Operations.Create && resource.Id <= 0)
        {
            context.Fail();
            return;
        }
        if (resource.Id > 0)
        {
            // TemplateComponents supplies the TemplateId; a missing row gives 0, which the
            // TemplateDefinition overload fails at its positive-id check.
            long templateId = await requirement.Context.TemplateComponents.Where(p => p.Id == resource.Id)
                .Select(c => c.TemplateId)
                .FirstOrDefaultAsync().ConfigureAwait(false);
            if (requirement.Operation == Operations.Read)
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.Read), new TemplateDefinition { Id = templateId }).ConfigureAwait(false);
            }
            else
            {
                await HandleRequirementAsync(context, new JalbeNorAuthorizationRequirement(requirement, Operations.InsertInto), new TemplateDefinition { Id = templateId }).ConfigureAwait(false);
            }
        }
        if (!context.HasFailed)
        {
            context.Succeed(requirement);
        }
    }
}
