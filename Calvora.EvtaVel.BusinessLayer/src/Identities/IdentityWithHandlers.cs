namespace Calvora.EvtaVel.BusinessLayer.Identities;

using Authorizations;
using Calvora.Common.Fonts;
using Calvora.Common.Hierarchy;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.Preview;
using Calvora.EvtaVel.Files;
using Handlers;
using EvtaVel.Alerts;
using EvtaVel.Products.Player;
using Microsoft.AspNetCore.Authorization;
using Playlist;
using Playlist.Clips;
using Playlist.Tag;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Template;
using IAuthorizationHandler = Calvora.EvtaVel.BusinessLayer.Identities.Handlers.IAuthorizationHandler;
using IxraNix = Calvora.DAL.Entities.IxraNix;
// The qualified names below mean the model namespaces, not this project's namespaces of the same name.
using Common = Calvora.Common;
using Data = Calvora.EvtaVel.Data;
using Display = Calvora.EvtaVel.Display;
using Components = Calvora.EvtaVel.Components;
using TextToSpeech = Calvora.EvtaVel.TextToSpeech;
using Transport = Calvora.EvtaVel.Transport;

/// <summary>
/// Represents an identity with handlers
/// </summary>
public abstract class IdentityWithHandlers : BaseIdentity, IHandlerFactory
{
    /// <summary>
    /// Static cache shared by every identity instance. The outer key is HandlerNamespace, and the
    /// inner map goes from the requested entity type to the chosen handler type. Entries are never
    /// removed, so handler types loaded after an entity type's first successful lookup are not seen
    /// for that type.
    /// </summary>
    private static ConcurrentDictionary<string, ConcurrentDictionary<Type, Type>> handlersTypesCache = new ConcurrentDictionary<string, ConcurrentDictionary<Type, Type>>();

    /// <summary>
    /// Checks a permission
    /// </summary>
    /// <param name="permission">The permission</param>
    /// <param name="requirement">The requirement</param>
    /// <returns>True if the permission is accessible</returns>
    public abstract bool CheckPermission(string permission, JalbeNorAuthorizationRequirement requirement);

    /// <summary>
    /// Gets the access graph
    /// </summary>
    /// <param name="context">The context</param>
    /// <returns>The access graph</returns>
    protected abstract Task<AccessGraph> GetAccessGraphAsync(IxraNix context);

    /// <summary>
    /// Handlers are matched by the last segment of their namespace. By default, an identity class
    /// named X uses handlers in a namespace ending in ".X", so renaming a derived identity class
    /// changes which handlers it finds.
    /// </summary>
    protected virtual string HandlerNamespace { get
    {
        return GetType().Name;
    } }

    /// <summary>
    /// Handlers whose namespace ends in the same segment as AccountGroupHandler's are candidates
    /// for every identity, alongside the identity's own ones.
    /// </summary>
    private static string BaseHandlerNamespace { get
    {
        return typeof(AccountGroupHandler).Namespace.Split('.').Last();
    } }


    /// <summary>
    /// Refreshes the rights
    /// </summary>
    /// <param name="context">The context</param>
    public override async Task RefreshRightsAsync(IxraNix context)
    {
        // The graph is fully computed before it replaces the current one. If GetAccessGraphAsync
        // throws, the previous AccessGraph stays in place.
        AccessGraph accessGraph = await GetAccessGraphAsync(context).ConfigureAwait(false);
        AccessGraph = accessGraph;
    }

    /// <summary>
    /// Gets an authorization handler
    /// </summary>
    /// <param name="entity">The entity</param>
    /// <param name="requirement">The requirement</param>
    /// <param name="context">The context</param>
    /// <param name="operation">The operation</param>
    /// <returns>The authorization handler</returns>
    public IAuthorizationHandler GetHandler(Common.IBaseEntity entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, Authorizations.Operations? operation=null)
    {
        // The runtime type is used, so a derived entity passed through a base-typed reference
        // still resolves its own handler.
        return GetHandler(entity.GetType(), entity, requirement, context, operation);
    }

    /// <summary>
    /// Builds an empty entity of the given type carrying only the identifier, for checks where just
    /// type and id are known. The handler sees default values for every other property.
    /// </summary>
    public IAuthorizationHandler GetHandler(Common.DataHandler.TypeWithIdentifier entityType, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, Authorizations.Operations? operation = null)
    {
        // Needs a public parameterless constructor, or Activator.CreateInstance throws
        // MissingMethodException. The cast throws InvalidCastException if the type does not
        // implement Common.IBaseEntity.
        Common.IBaseEntity typeEntity = (Common.IBaseEntity)Activator.CreateInstance(entityType.EntityType);
        typeEntity.SetIdentifier(entityType.Identifier);
        return GetHandler(entityType.EntityType, typeEntity , requirement, context, operation);
    }

    private IAuthorizationHandler GetHandler(Type entityType, Common.IBaseEntity entity, JalbeNorAuthorizationRequirement requirement, AuthorizationHandlerContext context, Authorizations.Operations? operation = null)
    {
        // GetOrAdd allocates a new inner dictionary on every call even when the key already
        // exists. Only the first one stored is kept.
        ConcurrentDictionary<Type, Type> handlerNamespaceTypes = handlersTypesCache.GetOrAdd(this.HandlerNamespace, new ConcurrentDictionary<Type, Type>());
        Type handlerType = null;
        if (!handlerNamespaceTypes.TryGetValue(entityType, out handlerType))
        {
            List<Type> types = new List<Type>();
            // Only assemblies already loaded into the AppDomain are searched, matched by a
            // substring of their full name. GetTypes throws ReflectionTypeLoadException if any
            // type in a matching assembly cannot be loaded.
            foreach (Type type in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.Contains("Calvora.EvtaVel.BusinessLayer")).SelectMany(a => a.GetTypes()))
            {
                // First pass keeps concrete handlers keyed on the entity type or on anything it
                // derives from or implements.
                if (!type.IsAbstract && IsSubclassOfRawGeneric(typeof(BaseAuthorizationHandler<,>), type, entityType, true))
                {
                    types.Add(type);
                }
            }
            // Returns null without caching, so the next call for this type scans again.
            if (types.Count == 0)
            {
                return null;
            }
            // Counts candidates from this identity's own handler namespace across every level of
            // the entity's hierarchy. It decides below whether a lone base-namespace match may be
            // used.
            int BaseHandlersCount = types.Where(t => t.Namespace.Split('.').Last() == this.HandlerNamespace).Count();
            bool rejectHandler = false;
            Type currentEntityType = entityType;
            // Walks the entity's class chain from the most derived type upwards and stops at the
            // first level that has any candidate, so the closest handler wins. For C : B : A with
            // candidates keyed on B and on A, the one keyed on B is chosen and the one keyed on A
            // is never considered. Only BaseType is followed, so a candidate keyed on an interface
            // passes the first filter but is never picked here.
            while (handlerType == null && currentEntityType != null)
            {
                // Exact match on the handler's first generic argument at this level, whereas the
                // first pass matched by assignability.
                List<Type> result = types.Where(t => IsSubclassOfRawGeneric(typeof(BaseAuthorizationHandler<,>), t, currentEntityType, false)).ToList();
                if (result != null && result.Count() >= 2)
                {
                    // With two or more candidates at one level, only one from this identity's own
                    // namespace is acceptable. Two base-namespace candidates and no own one reject
                    // the lookup. If several own ones exist, the first in assembly scan order is
                    // taken.
                    handlerType = result.FirstOrDefault(t => t.Namespace.Split('.').Last() == this.HandlerNamespace);
                    rejectHandler = handlerType == null;
                }
                else if (result != null && result.Count() == 1)
                {
                    handlerType = result.First();
                    // A lone candidate from the base namespace is refused whenever this identity
                    // has any own-namespace candidate for the entity, even one keyed on a more
                    // distant ancestor. Example: entity C : B, a base handler keyed on C and an
                    // own handler keyed on B. The count above is 1, level C finds only the base
                    // handler, it is rejected, and the walk stops before reaching B, so the lookup
                    // throws.
                    rejectHandler = BaseHandlersCount != 0 && handlerType.Namespace.Split('.').Last() != this.HandlerNamespace;
                }
                // Stops at the first level with a match or a rejection. A rejection is final and
                // ancestors are not tried.
                if (rejectHandler || handlerType != null)
                {
                    break;
                }
                currentEntityType = currentEntityType.BaseType;
            }
            // Reached on a rejection, or when the walk passes object without any exact match. The
            // message names the level where the rejection happened, or the original entity type if
            // the walk ran off the top of the chain.
            if (rejectHandler || handlerType == null)
            {
                throw new AuthorizationException.InternalAuthorizationException($"Missing a handler for the namespace {this.HandlerNamespace} supporting a type {(currentEntityType ?? entityType).FullName}");
            }
            // Only successful lookups are cached. A null result or the exception path scans the
            // assemblies again on the next call. Two threads that miss together both scan and
            // compute the same type from the same loaded assemblies, so the last write wins
            // harmlessly.
            handlerNamespaceTypes.AddOrUpdate(entityType, key => handlerType, (key, oldValue) => handlerType);
        }
        // Only the type is cached, and a fresh handler is built on every call. The handler type
        // needs a public constructor taking entity, requirement, context, identity and operation
        // in that order; otherwise Activator.CreateInstance throws MissingMethodException. If the
        // type does not implement this project's IAuthorizationHandler, "as" yields null.
        return Activator.CreateInstance(handlerType, new object[] { entity, requirement, context, this, operation}) as IAuthorizationHandler;
    }


    /// <summary>
    /// True when toCheck lives in the base or this identity's handler namespace, and some class in
    /// its base chain is a closed BaseAuthorizationHandler&lt;,&gt; whose first type argument is
    /// genericType (exact mode) or a type genericType can be assigned to (assignable mode). Types
    /// in another identity's namespace never match, so identities do not pick up each other's
    /// handlers.
    /// </summary>
    private bool IsSubclassOfRawGeneric(Type generic, Type toCheck, Type genericType, bool isAssignableFrom)
    {
        // Only the handler class's own namespace is tested, not those of its base classes. A type
        // in the global namespace yields null and is rejected.
        string toCheckNamespace = toCheck.Namespace?.Split('.').LastOrDefault();
        if (toCheckNamespace != BaseHandlerNamespace && toCheckNamespace != HandlerNamespace)
        {
            return false;
        }
        while (toCheck != null && toCheck != typeof(object))
        {
            var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
            // The open generic definition itself has no type arguments and is skipped.
            if (generic == cur && toCheck.GenericTypeArguments.Length > 0)
            {
                // In assignable mode a handler keyed on a base class or interface of the entity
                // also matches; one keyed on Common.IBaseEntity matches every entity.
                bool isAssignable = isAssignableFrom && toCheck.GenericTypeArguments[0].IsAssignableFrom(genericType);
                bool isSameType = !isAssignableFrom && toCheck.GenericTypeArguments[0] == genericType;
                if (isAssignable || isSameType)
                {
                    return true;
                }
            }
            toCheck = toCheck.BaseType;
        }
        return false;
    }


    /// <summary>
    /// Fallback for entity types without a dedicated overload. It throws a plain Exception when no
    /// candidate handler exists at all, while GetHandler itself throws
    /// InternalAuthorizationException when candidates exist but none fits.
    /// </summary>
    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.IBaseEntity resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (handler == null)
        {
            throw new Exception($"No handler for {resource.GetType().FullName}");
        }
        // A false result calls neither Succeed nor Fail, so the requirement stays unmet unless
        // another handler succeeds it.
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }
    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.AccountGroup resource)
    {
        // Pattern for the overloads below: the permission check runs before any handler is
        // resolved or built. In ASP.NET Core, Fail() marks the whole authorization as failed, and
        // a later Succeed for this requirement cannot reverse it. Operations that
        // IsEditionOperation rejects skip the permission and go straight to the handler.
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("SecurityAdmin.ManageAccountGroups", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommand resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Playlists.SendPlayerCommand", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDefinition resource)
    {
        // && binds tighter than ||, so this covers Create, or CreateOrUpdate on a resource whose
        // Id is 0. A CreateOrUpdate with Id 5 skips CreatePlayer here and is gated only by
        // EditPlayer below, when IsEditionOperation accepts it.
        if (requirement.Operation == Authorizations.Operations.Create || requirement.Operation == Authorizations.Operations.CreateOrUpdate && resource.Id == 0)
        {
            if (!CheckPermission("Playlists.CreatePlayer", requirement))
            {
                context.Fail();
                return;
            }
        }
        // Id > 0 keeps new players out of this check. A Create on a resource whose Id is already
        // above zero must pass both CreatePlayer and EditPlayer when IsEditionOperation accepts
        // Create.
        if (IsEditionOperation(requirement.Operation) && resource.Id > 0 && !CheckPermission("Playlists.EditPlayer", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Products.Site resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Playlists.EditPlayerSites", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayDefinition resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Player.ModifyDisplay", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLink resource)
    {
        if (IsEditionOperation(requirement.Operation))
        {
            // Either permission is enough, and both are evaluated before the test.
            bool canEditDisplayTemplate = CheckPermission("Playlists.ModifyDisplayTemplates", requirement);
            bool canEditMasterClip = CheckPermission("Playlists.EditMasterClips", requirement);
            if (!canEditDisplayTemplate && !canEditMasterClip)
            {
                context.Fail();
                return;
            }
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlaylistDefinition resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Playlists.Access", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.DataGroup resource)
    {
        if (IsEditionOperation(requirement.Operation))
        {
            bool hasPermission = false;
            // Default deny: a GroupType with no case leaves hasPermission false, so every edition
            // of such a group fails.
            switch(resource.GroupType)
            {
                case Common.DataGroupType.colorThemes:
                    hasPermission = CheckPermission("Templates.ColorThemeAdmin", requirement);
                    break;
                case Common.DataGroupType.playlists:
                    hasPermission = CheckPermission("Playlists.CreateFolders", requirement);
                    break;
#if OTHER_VARIANT // another variant's group type; DataGroupType here has no PlaylistAccess
                case Common.DataGroupType.PlaylistAccess:
                    hasPermission = CheckPermission("Playlists.ManagePlaylistAccess", requirement);
                    break;
#endif
                case Common.DataGroupType.scenarios:
                    hasPermission = CheckPermission("Playlists.DisplayScenarioManagement", requirement);
                    break;
                case Common.DataGroupType.templates:
                    hasPermission = CheckPermission("Templates.EditTemplate", requirement);
                    break;
                case Common.DataGroupType.dataproviders:
                    hasPermission = CheckPermission("DataProvider.Management", requirement);
                    break;
                case Common.DataGroupType.transportdisplaygroupcollections:
                    hasPermission = CheckPermission("Transport.ManageMessageDisplayGroupCollections", requirement);
                    break;
                case Common.DataGroupType.transportmessagecollections:
                    hasPermission = CheckPermission("Transport.ManageMessageLibraries", requirement);
                    break;
            }   
            if (!hasPermission)
            {
                context.Fail();
                return;
            }
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageCollection resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Message.ManageGroups", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Transport.TransportMessageCollection resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Transport.ManageMessageGroups", requirement))
        {
            context.Fail();
            return;
        }
        // A Delete must hold Transport.DeleteMessageGroups, on top of
        // Transport.ManageMessageGroups whenever IsEditionOperation accepts Delete.
        if (requirement.Operation == Authorizations.Operations.Delete && !CheckPermission("Transport.DeleteMessageGroups", requirement))
        {
            context.Fail();
            return;   
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, File resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Playlists.UploadFiles", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FileGroup resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Playlists.UploadFiles", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinition resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Clip resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Playlists.Access", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }
    
    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ColorTheme resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.ColorThemeAdmin", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageItem resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Message.ManageMessages", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Transport.TransportMessageItem resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Transport.ManageMessages", requirement))
        {
            context.Fail();
            return;
        }
        // Delete additionally needs Transport.DeleteMessages, in the same way as message groups.
        if (requirement.Operation == Authorizations.Operations.Delete && !CheckPermission("Transport.DeleteMessages", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Transport.TransportMessageDisplayGroup resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Transport.ManageMessageDisplayGroups", requirement))
        {
            context.Fail();
            return;
        }
        // Delete additionally needs Transport.DeleteMessageDisplayGroups.
        if (requirement.Operation == Authorizations.Operations.Delete && !CheckPermission("Transport.DeleteMessageDisplayGroups", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Transport.TransportMessageDisplayGroupCollection resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Transport.ManageMessageDisplayGroupCollections", requirement))
        {
            context.Fail();
            return;
        }
        // Delete additionally needs Transport.DeleteMessageDisplayGroupCollections.
        if (requirement.Operation == Authorizations.Operations.Delete && !CheckPermission("Transport.DeleteMessageDisplayGroupCollections", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageConfig resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Message.SendUrgentMessages", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontFamily resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontFamilyMember resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDataSource resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Directory.Directory resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Directory.BuildingManagement", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Directory.DirectoryEntry resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Directory.BuildingManagement", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Schedule resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Directory.BuildingScheduleAccess", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDisplayOnOffSchedule resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Player.PlayerEditOnOffSchedule", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerUpgradeSchedule resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Player.PlayerEditUpgradeSchedule", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ScheduleEntry resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Directory.BuildingScheduleAccess", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    /// <summary>
    /// No permission gate for this type, so the handler alone decides. The same holds for every
    /// overload that goes straight to GetHandler.
    /// </summary>
    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Directory.DirectoryComponent resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayScenario resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Components.ExternalDataComponent resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Components.WebFrameComponent resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MotionDetection.MotionDetectionComponent resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TextToSpeech.TextToSpeechComponent resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Transport.TransportComponent resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayConfigBase resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.EvvavioUser resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("SecurityAdmin.ManageUsers", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.LandingPage.LandingPage resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.EvvavioRole resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("SecurityAdmin.ManageRoles", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Template.TemplateComponent resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Template.ColorThemeEntry resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.ColorThemeAdmin", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinitionFile resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateDynamicField resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLinkColorTheme resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLinkPlaylist resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DynamicFieldDefinition resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDataSourceLink resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageField resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Message.ManageMessages", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontFile resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Templates.EditTemplate", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayMonitoringValues resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, IwatchPlayerConfig resource)
    {
        // Same create/edit split as PlayerDefinition: a new config needs Playlists.CreatePlayer,
        // and an existing one needs Playlists.EditPlayer.
        if (requirement.Operation == Authorizations.Operations.Create || requirement.Operation == Authorizations.Operations.CreateOrUpdate && resource.Id == 0)
        {
            if (!CheckPermission("Playlists.CreatePlayer", requirement))
            {
                context.Fail();
                return;
            }
        }
        if (IsEditionOperation(requirement.Operation) && resource.Id > 0 && !CheckPermission("Playlists.EditPlayer", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerAdvanceDetails resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageField resource)
    {
        if (IsEditionOperation(requirement.Operation) && !CheckPermission("Message.SendUrgentMessages", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Weather.WeatherCity resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Weather.WeatherCountry resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Weather.WeatherProvince resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommandResult resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDisplayScreenshot resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerHealth resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.ExternalDataSettings resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, RecurrenceSettings resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerSignalConnection resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationPin resource)
    {
        // Checked for every operation, reads included.
        if (!CheckPermission("Player.PlayerGeneratePin", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationSerial resource)
    {
        // Serials are gated by the same permission as PINs, for every operation.
        if (!CheckPermission("Player.PlayerGeneratePin", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayPreviewLink resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }
    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.Logging.Log resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.Logging.ApplicationSession resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.EvvavioPermission resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.DataProviderConfiguration resource)
    {
        // && binds tighter than ||, so this reads as (no DataProvider.Update and the operation is
        // Update) or (an edition without DataProvider.Management). Update therefore needs
        // DataProvider.Update, plus DataProvider.Management if IsEditionOperation accepts Update.
        // Other editions need only Management, and the remaining operations need neither.
        if (!CheckPermission("DataProvider.Update", requirement) && requirement.Operation == Operations.Update || IsEditionOperation(requirement.Operation) && !CheckPermission("DataProvider.Management", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.DataProviderConfigurationValue resource)
    {
        // Same rule as DataProviderConfiguration.
        if (!CheckPermission("DataProvider.Update", requirement) && requirement.Operation == Operations.Update || IsEditionOperation(requirement.Operation) && !CheckPermission("DataProvider.Management", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.EntityUpdate resource)
    {
        // Required for every operation, reads included.
        if (!CheckPermission("SecurityAdmin.ModificationsHistory", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TagDefinition resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Parkings.Parking resource)
    {
        // ParkingQuery passes without JDM.ParkingManagement, and every other operation needs it.
        if (!CheckPermission("JDM.ParkingManagement", requirement) && requirement.Operation != Authorizations.Operations.ParkingQuery)
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Parkings.ParkingUser resource)
    {
        // Same rule as Parking.
        if (!CheckPermission("JDM.ParkingManagement", requirement) && requirement.Operation != Authorizations.Operations.ParkingQuery)
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Data.Parkings.ParkingEntry resource)
    {
        // Only two operations can pass: ParkingQuery, with no permission, and Create, with
        // JDM.ParkingManagement. Every other operation fails here whatever the user holds. For
        // example, Update fails on the first clause, and Create without the permission fails on
        // the second.
        if (requirement.Operation != Authorizations.Operations.Create && requirement.Operation != Authorizations.Operations.ParkingQuery || !CheckPermission("JDM.ParkingManagement", requirement) && requirement.Operation != Authorizations.Operations.ParkingQuery)
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerUsageHistory resource)
    {
        // Same shape as ParkingEntry, with EVVAVIOAdmin.AllPermissions: ParkingQuery passes, Create
        // needs that permission, and everything else fails.
        if (requirement.Operation != Authorizations.Operations.Create && requirement.Operation != Authorizations.Operations.ParkingQuery || !CheckPermission("EVVAVIOAdmin.AllPermissions", requirement) && requirement.Operation != Authorizations.Operations.ParkingQuery)
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Display.DisplayDefinitionBrightSignConfigurations resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.LoginProvider resource)
    {
        // Same shape as DataProviderConfiguration, with SecurityAdmin.Update for Update and
        // SecurityAdmin.Management for editions.
        if (!CheckPermission("SecurityAdmin.Update", requirement) && requirement.Operation == Operations.Update || IsEditionOperation(requirement.Operation) && !CheckPermission("SecurityAdmin.Management", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ThresholdsConfiguration resource)
    {
        // Same shape as DataProviderConfiguration, with Alerts.ThresholdsUpdate for Update and
        // Alerts.ThresholdsManagement for editions.
        if (!CheckPermission("Alerts.ThresholdsUpdate", requirement) && requirement.Operation == Operations.Update || IsEditionOperation(requirement.Operation) && !CheckPermission("Alerts.ThresholdsManagement", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ThresholdsConfigurationThreshold resource)
    {
        // Same rule as ThresholdsConfiguration.
        if (!CheckPermission("Alerts.ThresholdsUpdate", requirement) && requirement.Operation == Operations.Update || IsEditionOperation(requirement.Operation) && !CheckPermission("Alerts.ThresholdsManagement", requirement))
        {
            context.Fail();
            return;
        }
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }
    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.EvvavioUserLoginProviderAccount resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }

    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.AccountGroupObjectSpecialPermission resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }
    public override async Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Common.EvvavioUserObjectSpecialPermission resource)
    {
        IAuthorizationHandler handler = GetHandler(resource, requirement, context);
        if (await handler.ValidateAsync().ConfigureAwait(false))
        {
            context.Succeed(requirement);
        }
    }
}
