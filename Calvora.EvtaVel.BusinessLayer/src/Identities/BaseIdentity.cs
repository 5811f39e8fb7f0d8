/*
 * Holds a signed-in identity's claims principal, main account group and AccessGraph, and answers
 * permission checks against that graph. SetAccessGraphAsync installs the graph and derives
 * AccountGroupId from it. The static Validate helpers then look up a resource by id and type and
 * map the requested operation onto the found node's CanRead, CanWrite or CanDelete flag. The
 * HandleRequirementAsync overloads, one per resource type, deny by default, except that reads
 * succeed for entity types and for font style, weight and stretch. The protected async helpers
 * grow the graph for special object permissions: each loads the object through the IxraNix
 * context, adds any missing account groups and folders above it, and attaches a node for the
 * object.
 */
using Calvora.Common;
using Calvora.Common.Fonts;
using Calvora.Common.Hierarchy;
using Calvora.Common.Logging;
using GroupAccount = Calvora.DAL.Entities.GroupAccount;
using GroupObjectSpecialPermission = Calvora.DAL.Entities.GroupObjectSpecialPermission;
using IxraNix = Calvora.DAL.Entities.IxraNix;
using PlaylistElement = Calvora.DAL.Entities.PlaylistElement;
using TemplateDatasource = Calvora.DAL.Entities.TemplateDatasource;
using UserObjectSpecialPermission = Calvora.DAL.Entities.UserObjectSpecialPermission;
using Calvora.EvtaVel.Alerts;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Display.Preview;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Playlist.Tag;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.EvtaVel.Transport;
using Calvora.EvtaVel.Utils.Hierarchy;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Identities {

    /// <summary>
    /// Abstract only because UniqueIdentifier has no body here; every other member has a working
    /// default that a subclass can override or reuse.
    /// </summary>
    public abstract class BaseIdentity : IEvvavioIdentity {        

        public ClaimsPrincipal User { get; protected set; }

        public abstract string UniqueIdentifier { get; }

        /// <summary>
        /// SetAccessGraphAsync keeps this equal to the graph's MainAccountGroupId. A subclass that
        /// assigns AccessGraph through the protected setter has to update this value itself, or the
        /// two will differ.
        /// </summary>
        public long AccountGroupId { get; protected set; }

        /// <summary>
        /// Null until SetAccessGraphAsync runs or a subclass assigns it.
        /// ValidateAccessToAccountGroup reads it with no null check, so it must be set before that
        /// call.
        /// </summary>
        public AccessGraph AccessGraph { get; protected set; }

        /// <summary>
        /// Always false in the base class. The property is virtual so a subclass can return true,
        /// and no member of this class reads it.
        /// </summary>
        public virtual bool ForcedReadOnly => false;

        /// <summary>
        /// Does nothing and returns an already completed task, so callers can await it on any
        /// identity, including ones that don't override it.
        /// </summary>
        public virtual Task RefreshRightsAsync(IxraNix context)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// accessGraph must not be null, because its MainAccountGroupId is read right after the
        /// assignment. The method finishes synchronously and returns a completed task so that
        /// overrides can do real asynchronous work.
        /// </summary>
        public virtual Task SetAccessGraphAsync(AccessGraph accessGraph, IxraNix context)
        {
            AccessGraph = accessGraph;
            AccountGroupId = accessGraph.MainAccountGroupId;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns the same reference the AccessGraph property holds, so changes made to the
        /// returned graph are visible through the identity.
        /// </summary>
        public AccessGraph GetAccessGraph()
        {
            return AccessGraph;
        }

        /// <summary>
        /// True for every operation except Read and InsertInto. For example, Delete gives true and
        /// Read gives false. InsertInto counts as non-editing here, although
        /// ValidateOperationWithAccessGraph checks it against CanWrite.
        /// </summary>
        protected bool IsEditionOperation(Operations operation)
        {
            return !(operation is Operations.Read or Operations.InsertInto);
        }

        /// <summary>
        /// Update, CreateOrUpdate, InsertInto and EditContent all need CanWrite, Read needs CanRead
        /// and Delete needs CanDelete. Any other Operations value falls to the discard arm and is
        /// denied whatever the node's flags are.
        /// </summary>
        public static bool ValidateOperationWithAccessGraph(AccessGraphNode node, Operations operation)
        {
            return operation switch
            {
                Operations.Update or Operations.CreateOrUpdate or Operations.InsertInto or Operations.EditContent => node.CanWrite,
                Operations.Read => node.CanRead,
                Operations.Delete => node.CanDelete,
                _ => false
            };
        }

        /// <summary>
        /// Looks the resource up by both id and CLR type, so a player and a folder that share an id
        /// are kept apart. The second AuthorizationResult argument is true only when a node was
        /// found. Callers can therefore tell found-but-denied (false, true) from not-in-graph
        /// (false, false).
        /// </summary>
        public static AuthorizationResult ValidateResourceWithAccessGraph(AccessGraph accessGraph, long resourceId, Type type, Operations operation)
        {
            var resourceInGraph = accessGraph.SearchById(resourceId, type);
            if (resourceInGraph != null)
            {
                return new AuthorizationResult(ValidateOperationWithAccessGraph(resourceInGraph, operation), true);
            }
            return new AuthorizationResult(false, false);
        }

        /// <summary>
        /// Looks up the id as an AccountGroup node in this identity's own graph. It returns a plain
        /// bool, so an account group missing from the graph and one present but without the needed
        /// flag both give false.
        /// </summary>
        public bool ValidateAccessToAccountGroup(long id, Operations operation)
        {
            var accountGroup = AccessGraph.SearchById(id, typeof(AccountGroup));

            if (accountGroup == null)
            {
                return false;
            }

            return ValidateOperationWithAccessGraph(accountGroup, operation);
        }

        /// <summary>
        /// Calls context.Fail. In ASP.NET Core authorization a failed context makes the check fail
        /// even if another handler calls Succeed for the same requirement. A delegating overload is
        /// therefore an explicit denial, not an abstention.
        /// </summary>
        public virtual Task DefaultHandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement)
        {
            context.Fail();
            return Task.CompletedTask;
        }

        /// <summary>
        /// C# picks an overload at compile time from the declared type of the resource argument. A
        /// caller holding the resource as IBaseEntity lands here even when the object is one of the
        /// more specific types below.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, IBaseEntity resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// This overload, and every later one whose body only calls DefaultHandleRequirementAsync,
        /// denies all operations. To grant access to a resource type, a subclass overrides the
        /// overload with that exact parameter type.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, AccountGroup resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Log resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ApplicationSession resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// Read succeeds for any identity. Other operations neither succeed nor fail here, so other
        /// handlers decide the outcome; if none succeeds, ASP.NET Core leaves the requirement unmet
        /// and authorization fails.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EntityType resource)
        {
            if (requirement.Operation == Operations.Read)
            {
                context.Succeed(requirement);
            }
            return Task.CompletedTask;
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommand resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommandResult resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDefinition resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerHeartbeat resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerHealth resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayDefinition resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLink resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlaylistDefinition resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDisplayScreenshot resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// Message collections are denied by default. The business type is written out in full
        /// here, while the graph helpers below use the separate DAL entity of the same short name.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Messages.MessageCollection resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Transport.TransportMessageCollection resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TransportMessageItem resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TransportMessageDisplayGroup resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TransportMessageDisplayGroupCollection resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Files.File resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Files.FileGroup resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.DataGroup resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationPin resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationSerial resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationLink resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerSignalConnection resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinition resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLinkPlaylist resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Clip resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DynamicFieldDefinition resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ColorTheme resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ColorThemeEntry resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageItem resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageConfig resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinitionFile resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageField resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageField resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateDynamicField resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Fonts.FontFamily resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontFamilyMember resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherCity resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherProvince resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherCountry resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateComponent resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Products.Site resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ExternalDataSettings resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLinkColorTheme resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDataSourceLink resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDataSource resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, RecurrenceSettings resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontFile resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Directory.Directory resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DirectoryEntry resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Schedule.Schedule resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDisplayOnOffSchedule resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerUpgradeSchedule resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ScheduleEntry resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayScenario resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DirectoryComponent resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WebFrameComponent resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MotionDetectionComponent resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TextToSpeechComponent resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TransportComponent resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ExternalDataComponent resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, IwatchPlayerConfig resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerAdvanceDetails resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayMonitoringValues resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// User, role, permission and login-provider resources go to the same default denial as the
        /// content types above.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUser resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.LandingPage.LandingPage resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioRole resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayPreviewLink resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioPermission resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DataProviderConfiguration resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DataProviderConfigurationValue resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EntityUpdate resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TagDefinition resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvtaVel.Data.Parkings.Parking resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ParkingUser resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ParkingEntry resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerUsageHistory resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayDefinitionBrightSignConfigurations resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.LoginProvider resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ThresholdsConfiguration resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ThresholdsConfigurationThreshold resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUserLoginProviderAccount resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// These special-permission resources are also denied by default. They are separate types
        /// from the aliased DAL GroupObjectSpecialPermission and UserObjectSpecialPermission rows
        /// that the graph helpers below read.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, AccountGroupObjectSpecialPermission resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUserObjectSpecialPermission resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayConfigBase resource)
        {
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// Read succeeds and returns at once. Every other operation reaches
        /// DefaultHandleRequirementAsync and fails the context. This differs from the EntityType
        /// overload, which leaves non-read operations undecided.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontStyle resource)
        {
            if (requirement.Operation == Operations.Read)
            {
                context.Succeed(requirement);
                return Task.CompletedTask;
            }
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// Same rule as the FontStyle overload: read is always allowed, any other operation is
        /// explicitly failed.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontWeight resource)
        {
            if (requirement.Operation == Operations.Read)
            {
                context.Succeed(requirement);
                return Task.CompletedTask;
            }
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// Same read-only rule as FontStyle and FontWeight.
        /// </summary>
        public virtual Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontStretch resource)
        {
            if (requirement.Operation == Operations.Read)
            {
                context.Succeed(requirement);
                return Task.CompletedTask;
            }
            return DefaultHandleRequirementAsync(context, requirement);
        }

        /// <summary>
        /// Builds and attaches a graph node for one object that carries a special permission, and
        /// returns it, or null when it can't be placed. The object is loaded by id for its type.
        /// Its owning account group chain is added through ParseUpwardHierarchy with
        /// baseGroupReadOnly true, and the object node is attached under that chain. Folders and
        /// playlists also get their folder chain added. The returned node's flags are overwritten
        /// afterwards by AddGroupObjectsSpecialPermission.
        /// </summary>
        protected async Task<AccessGraphNode> ParseSpecialPermissionAsync(long permissionObjectId,
            ObjectPermissionsObjectType permissionObjectType,
            byte? permissionValue,
            AccessGraph root,
            IxraNix context,
            IEnumerable<GroupObjectSpecialPermission> groupPermission,
            IEnumerable<UserObjectSpecialPermission> userPermission)
        {
            // Both stay null on every path that can't place the object: a missing row, a deleted
            // owning group or an unhandled object type. A null result tells the caller nothing was
            // added.
            AccessGraphNode parentGroup = null;
            AccessGraphNode graph = null;

            switch (permissionObjectType)
            {
                case ObjectPermissionsObjectType.PLAYER:
                    // The site and its GroupAccount are loaded eagerly because the player node is
                    // hung directly under the site's account group. The site itself gets no node.
                    DAL.Entities.Player player = await context.Players.Where(p => p.Id == permissionObjectId)
                        .Include(p => p.Site)
                        .ThenInclude(p => p.GroupAccount)
                        .FirstOrDefaultAsync()
                        .ConfigureAwait(false);
                    if (player != null)
                    {
                        // Passing true makes the newly created base account group node neither
                        // writable nor deletable, so a special permission on one player does not
                        // widen rights on its group.
                        parentGroup = await ParseUpwardHierarchy(player.Site.GroupAccount, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            // The node label is the description, or the reference number when the
                            // description is null or empty. For example, a player with Description
                            // "" and ReferenceNumber "R-12" is labelled "R-12". The node is
                            // created with canTraverse false and typed as PlayerDefinition.
                            graph = new AccessGraph(parentGroup, string.IsNullOrEmpty(player.Description) ? player.ReferenceNumber : player.Description, player.Id, false, typeof(Products.Player.PlayerDefinition));
                            // Each node creation in this class passes the parent to the
                            // constructor and then calls Add on that parent explicitly.
                            parentGroup.Add(graph);
                        }
                    }
                    break;
                case ObjectPermissionsObjectType.FOLDER:
                    // No Include is needed here: the owning account group is found through
                    // HierarchyUtils from the folder id, not from a navigation property.
                    DAL.Entities.DataGroup folder = await context.Datagroups.Where(p => p.Id == permissionObjectId).FirstOrDefaultAsync().ConfigureAwait(false);
                    if (folder != null)
                    {
                        GroupAccount group = await HierarchyUtils._GetAccountGroupForDataGroupAsync(context, folder.Id).ConfigureAwait(false);
                        parentGroup = await ParseUpwardHierarchy(group, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            // Returns the node of the requested folder itself, after any missing
                            // ancestor folders have been created between it and the group node.
                            graph = await AddParentFolderToGraph(folder, parentGroup, context, groupPermission, userPermission).ConfigureAwait(false);
                        }
                    }
                    break;

                case ObjectPermissionsObjectType.PLAYLIST:
                    // AddPlaylistToGraph reuses an existing playlist node when there is one, and
                    // otherwise builds the group and folder chain that the playlist sits under.
                    Calvora.DAL.Entities.Playlist playlist = await context.Playlists.Where(p => p.Id == permissionObjectId).FirstOrDefaultAsync().ConfigureAwait(false);
                    if (playlist != null)
                    {
                        graph = await AddPlaylistToGraph(playlist, context, root, groupPermission, userPermission).ConfigureAwait(false);
                    }

                    break;

                case ObjectPermissionsObjectType.CLIP:
                    // The parent Playlist is loaded eagerly because the clip node can only be
                    // attached once its playlist node exists.
                    PlaylistElement clip = await context.PlaylistElements.Where(p => p.Id == permissionObjectId)
                        .Include(c => c.Playlist)
                        .FirstOrDefaultAsync().ConfigureAwait(false);
                    if (clip != null)
                    {
                        // If the playlist's owning group is deleted, playlistGraph is null and no
                        // clip node is created, so the method returns null.
                        AccessGraphNode playlistGraph = await AddPlaylistToGraph(clip.Playlist, context, root, groupPermission, userPermission).ConfigureAwait(false);
                        if (playlistGraph != null)
                        {
                            // The clip node sits directly under its playlist node, is labelled
                            // with the clip title and is typed as Clip, which matches how lookups
                            // by id and type find it later.
                            graph = new AccessGraph(playlistGraph, clip.ClipTitle, clip.Id, false, typeof(Playlist.Clips.Clip));
                            playlistGraph.Add(graph);
                        }
                    }
                    break;

                case ObjectPermissionsObjectType.MESSAGE_COLLECTION:
                    // Message collections, transport message collections, font families, login
                    // providers, roles and datasources all follow the player pattern with no
                    // intermediate site. Each is loaded with its account group included, the group
                    // chain is built, and the object node is attached typed as its business-layer
                    // class.
                    DAL.Entities.MessageCollection messageCollection = await context.MessageCollection
                        .Where(p => p.Id == permissionObjectId)
                        .Include(p => p.AccountGroup)
                        .FirstOrDefaultAsync()
                        .ConfigureAwait(false);
                    if (messageCollection != null)
                    {
                        parentGroup = await ParseUpwardHierarchy(messageCollection.AccountGroup, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            graph = new AccessGraph(parentGroup, messageCollection.Name, messageCollection.Id, false, typeof(Calvora.EvtaVel.Data.Messages.MessageCollection));
                            parentGroup.Add(graph);
                        }
                    }
                    break;
                case ObjectPermissionsObjectType.TRANSPORT_MESSAGE_COLLECTION:
                    DAL.Entities.TransportMessageCollection transportMessageCollection = await context.TransportMessageCollections
                        .Where(p => p.Id == permissionObjectId)
                        .Include(p => p.AccountGroup)
                        .FirstOrDefaultAsync()
                        .ConfigureAwait(false);
                    if (transportMessageCollection != null)
                    {
                        parentGroup = await ParseUpwardHierarchy(transportMessageCollection.AccountGroup, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            graph = new AccessGraph(parentGroup, transportMessageCollection.Name, transportMessageCollection.Id, false, typeof(Calvora.EvtaVel.Data.Transport.TransportMessageCollection));
                            parentGroup.Add(graph);
                        }
                    }
                    break;
                case ObjectPermissionsObjectType.FONTFAMILY:
                    DAL.Entities.FontFamily fontFamily = await context.FontFamilies.Where(p => p.Id == permissionObjectId)
                        .Include(f => f.GroupAccount)
                        .FirstOrDefaultAsync().ConfigureAwait(false);
                    if (fontFamily != null)
                    {
                        parentGroup = await ParseUpwardHierarchy(fontFamily.GroupAccount, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            graph = new AccessGraph(parentGroup, fontFamily.Name, fontFamily.Id, false, typeof(Calvora.Common.Fonts.FontFamily));
                            parentGroup.Add(graph);
                        }
                    }

                    break;
                case ObjectPermissionsObjectType.LOGINPROVIDER:
                    DAL.Entities.LoginProvider loginProvider = await context.LoginProviders
                        .Where(p => p.Id == permissionObjectId)
                        .Include(f => f.GroupAccount)
                        .FirstOrDefaultAsync()
                        .ConfigureAwait(false);
                    if (loginProvider != null)
                    {
                        parentGroup = await ParseUpwardHierarchy(loginProvider.GroupAccount, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            graph = new AccessGraph(parentGroup, loginProvider.Name, loginProvider.Id, false, typeof(Calvora.Common.LoginProvider));
                            parentGroup.Add(graph);
                        }
                    }
                    break;
                case ObjectPermissionsObjectType.ROLE:
                    DAL.Entities.Role role = await context.Roles.Where(p => p.Id == permissionObjectId)
                        .Include(f => f.GroupAccount)
                        .FirstOrDefaultAsync().ConfigureAwait(false);
                    if (role != null)
                    {
                        parentGroup = await ParseUpwardHierarchy(role.GroupAccount, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            // Roles are typed as EvvavioRole in the graph, the same type the
                            // matching HandleRequirementAsync overload takes, so later lookups by
                            // that type find this node.
                            graph = new AccessGraph(parentGroup, role.Name, role.Id, false, typeof(Calvora.Common.EvvavioRole));
                            parentGroup.Add(graph);
                        }
                    }
                    break;
                case ObjectPermissionsObjectType.DATASOURCE:
                    TemplateDatasource datasource = await context.TemplateDatasources.Where(p => p.Id == permissionObjectId)
                        .Include(f => f.GroupAccount)
                        .FirstOrDefaultAsync().ConfigureAwait(false);
                    if (datasource != null)
                    {
                        parentGroup = await ParseUpwardHierarchy(datasource.GroupAccount, root, context, true).ConfigureAwait(false);
                        if (parentGroup != null)
                        {
                            graph = new AccessGraph(parentGroup, datasource.Name, datasource.Id, false, typeof(Template.TemplateDataSource));
                            parentGroup.Add(graph);
                        }
                    }

                    break;
                // Other object types are not placed in the graph. The null result makes
                // AddGroupObjectsSpecialPermission skip the permission.
                default:
                    break;
            }
            return graph;
        }

        /// <summary>
        /// Returns the playlist's existing node when root already has one, and otherwise creates it
        /// under its folder chain. The owning account group is resolved from the playlist's data
        /// group, that group chain is added, and the folder chain is built. The new node then gets
        /// its flags through ParseFinalPermissionForNode before it is attached. The result is null
        /// when the owning group is deleted.
        /// </summary>
        private async Task<AccessGraphNode> AddPlaylistToGraph(DAL.Entities.Playlist playlist,
            IxraNix context, AccessGraph root,
            IEnumerable<GroupObjectSpecialPermission> groupPermission,
            IEnumerable<UserObjectSpecialPermission> userPermission)
        {
            // The lookup covers the whole graph from root, so a playlist already added for an
            // earlier permission, or for one of its clips, is reused and not duplicated.
            AccessGraphNode playlistGraph = root.SearchById(playlist.Id, typeof(PlaylistDefinition));
            if (playlistGraph == null)
            {
                // Requires the playlist to have a DataGroupId. Reading Value on a null
                // Nullable<long> throws InvalidOperationException, which the catch in
                // AddGroupObjectsSpecialPermission does not handle.
                GroupAccount group = await HierarchyUtils._GetAccountGroupForDataGroupAsync(context, playlist.DataGroupId.Value).ConfigureAwait(false);
                AccessGraphNode parentGroup = await ParseUpwardHierarchy(group, root, context, true).ConfigureAwait(false);
                if (parentGroup != null)
                {
                    // The folder row is loaded again by the same DataGroupId so that
                    // AddParentFolderToGraph can walk its ParentGroup links.
                    DAL.Entities.DataGroup playlistFolder = await context.Datagroups.Where(p => p.Id == playlist.DataGroupId).FirstOrDefaultAsync().ConfigureAwait(false);
                    AccessGraphNode parentFolder = await AddParentFolderToGraph(playlistFolder, parentGroup, context, groupPermission, userPermission).ConfigureAwait(false);
                    playlistGraph = new AccessGraph(parentFolder, playlist.Name, playlist.Id, false, typeof(Playlist.PlaylistDefinition));
                    // Flags are resolved in this order: the user's special permission on the
                    // playlist, then the group's, then the parent folder's flags.
                    ParseFinalPermissionForNode(playlistGraph, parentFolder, playlist.Id, ObjectPermissionsObjectType.PLAYLIST, groupPermission, userPermission);
                    parentFolder.Add(playlistGraph);
                }
            }
            return playlistGraph;
        }

        /// <summary>
        /// Returns the graph node for group, creating it and any missing ancestors. It walks
        /// ParentGroup links upward until it meets an ancestor already in root, then creates nodes
        /// downward from there. Returns null when group is marked Deleted; only the passed group's
        /// flag is checked, not its ancestors'. When the group already exists its node is returned
        /// unchanged, and baseGroupReadOnly is ignored.
        /// </summary>
        protected async Task<AccessGraphNode> ParseUpwardHierarchy(GroupAccount group, AccessGraph root, IxraNix context, bool baseGroupReadOnly = false)
        {
            if (group.Deleted)
            {
                return null;
            }

            // The lookup is by id alone, with no type, so any node whose id matches is treated as
            // this group's node.
            var existingElement = root.SearchById(group.Id);
            if (existingElement != null)
            {
                return existingElement; ;
            }

            // If not exist in the graph we push the acount group on the list since we need to add it.
            List<GroupAccount> sharedParents = new List<GroupAccount>() { group };
            GroupAccount selectedGroup = group;
            // For example, if C's parent is B, B's parent is A and A is already in root: the list
            // starts as [C], B is loaded and inserted in front to give [B, C], and the loop stops
            // because A is found.
            while (selectedGroup.ParentGroup != null)
            {
                var parent = root.SearchById((long)selectedGroup.ParentGroup);
                if (parent != null)
                {
                    break;
                }
                else
                {
                    // FindAsync checks tracked entities before it queries the database, and each
                    // loaded parent is put at the front so the list runs from top to bottom.
                    selectedGroup = await context.GroupAccounts
                                  .FindAsync(selectedGroup.ParentGroup)
                                  .ConfigureAwait(false);
                    sharedParents.Insert(0, selectedGroup);
                }
            }

            // The chain must end at an ancestor already in root. The first entry's ParentGroup is
            // cast to long and looked up as the attach point, so a chain that reaches a group with
            // no parent has nothing to attach under.
            AccessGraph graph = ParseGroupToAccessGraph(root.SearchById((long)sharedParents.First().ParentGroup), sharedParents.First(), true);
            // The first group was attached above, so it is removed before the loop nests each
            // remaining group under the node made in the previous step.
            sharedParents.RemoveAt(0);
            foreach (GroupAccount sharedGroup in sharedParents)
            {
                graph = ParseGroupToAccessGraph(graph, sharedGroup, true);
            }
            // Only the last node, the starting group, gets these flags set from baseGroupReadOnly.
            // Intermediate ancestors keep whatever the AccessGraph constructor set. All callers in
            // this class pass true.
            graph.CanDelete = !baseGroupReadOnly;
            graph.CanWrite = !baseGroupReadOnly;

            return graph;
        }

        /// <summary>
        /// Creates the node for one account group under parentGraph, copies its licence, expiry and
        /// active state onto the node, attaches it and returns it. parentGraph must not be null,
        /// because Add is called on it.
        /// </summary>
        protected AccessGraph ParseGroupToAccessGraph(AccessGraphNode parentGraph, GroupAccount group, bool canTraverse = false)
        {
            var newNode = new AccessGraph(parentGraph, group.Name, group.Id, canTraverse);
            // Licence flags are set only on nodes that report themselves as top-level account
            // groups, so licences of nested groups are not recorded on their nodes.
            if (newNode.IsTopLevelAccountGroup)
            {
                // Each licence flag is true when the unlimited flag is set or either the regular
                // or the concurrent count is positive. For example, LicencesPro 0 and
                // LicencesProConcurrent 2 give HasProLicence true.
                newNode.HasFreeTrialLicence = group.UnlimitedLicencesFreeTrial || group.LicencesFreeTrial > 0 || group.LicencesFreeTrialConcurrent > 0;
                newNode.HasStarterLicence = group.UnlimitedLicencesStarter || group.LicencesStarter > 0 || group.LicencesStarterConcurrent > 0;
                newNode.HasProLicence = group.UnlimitedLicencesPro || group.LicencesPro > 0 || group.LicencesProConcurrent > 0;
                newNode.HasPremiumLicence = group.UnlimitedLicencesPremium || group.LicencesPremium > 0 || group.LicencesPremiumConcurrent > 0;
                newNode.HasRealEstateStarterLicence = group.UnlimitedLicencesRealEstateStarter || group.LicencesRealEstateStarter > 0 || group.LicencesRealEstateStarterConcurrent > 0;
                newNode.HasRealEstateProLicence = group.UnlimitedLicencesRealEstatePro || group.LicencesRealEstatePro > 0 || group.LicencesRealEstateProConcurrent > 0;
                newNode.HasRealEstatePremiumLicence = group.UnlimitedLicencesRealEstatePremium || group.LicencesRealEstatePremium > 0 || group.LicencesRealEstatePremiumConcurrent > 0;
                newNode.HasRealEstateInteractiveLicence = group.UnlimitedLicencesRealEstateInteractive || group.LicencesRealEstateInteractive > 0 || group.LicencesRealEstateInteractiveConcurrent > 0;
            }
            // GetDaysRemaining works from the expiration date and the active flag, and IsActive is
            // copied so later checks need no database access.
            newNode.DaysRemaining = AccountGroup.GetDaysRemaining(group.ExpirationDate, group.Active);
            newNode.IsActive = group.Active;
            parentGraph.Add(newNode);
            return newNode;
        }

        /// <summary>
        /// Returns the node for folder under parentGroup, creating it and any missing ancestor
        /// folders. With a parent folder, it first recurses to that parent and then nests this
        /// folder under it. A top-level folder with a GroupAccountId sits directly under the group
        /// node and copies its permissions. A folder with neither gives null.
        /// </summary>
        protected async Task<AccessGraphNode> AddParentFolderToGraph(DAL.Entities.DataGroup folder, AccessGraphNode parentGroup,
            IxraNix context,
            IEnumerable<GroupObjectSpecialPermission> groupPermission,
            IEnumerable<UserObjectSpecialPermission> userPermission)
        {
            // The lookup covers only the subtree under parentGroup and matches type DataGroup, so
            // a folder node elsewhere in the graph is not reused here.
            AccessGraphNode parentFolder = parentGroup.SearchById(folder.Id, typeof(Calvora.Common.DataGroup));
            if (parentFolder == null)
            {
                if (folder.ParentGroup != null)
                {
                    DAL.Entities.DataGroup parent = await context.Datagroups
                        .Where(p => p.Id == folder.ParentGroup)
                        .FirstOrDefaultAsync()
                        .ConfigureAwait(false);
                    // The recursion climbs to the top folder first. For example, for F3 under F2
                    // under F1, where F1 has a GroupAccountId, F1 is created under the group, then
                    // F2 under F1 and finally F3 under F2.
                    AccessGraphNode grandParent = await AddParentFolderToGraph(parent, parentGroup, context, groupPermission, userPermission).ConfigureAwait(false);
                    parentFolder = new AccessGraph(grandParent, folder.Name, folder.Id, false, typeof(Calvora.Common.DataGroup));
                    // A nested folder takes the user's special permission, then the group's, and
                    // otherwise its parent folder's flags, so an unrestricted parent does not
                    // override a restriction recorded on the folder.
                    ParseFinalPermissionForNode(parentFolder, grandParent, folder.Id, ObjectPermissionsObjectType.FOLDER, groupPermission, userPermission);
                    grandParent.Add(parentFolder);
                }
                else if (folder.GroupAccountId != null)
                {
                    parentFolder = new AccessGraph(parentGroup, folder.Name, folder.Id, false, typeof(Calvora.Common.DataGroup));
                    // A top-level folder copies its flags straight from the account group node
                    // through SetPermission. Special permissions on it are not consulted here.
                    parentFolder.SetPermission(parentGroup);
                    parentGroup.Add(parentFolder);
                }
            }
            return parentFolder;
        }

        /// <summary>
        /// Sets node's CanDelete, CanRead, CanWrite and CanTraverse from the first user permission
        /// whose ObjectId and ObjectType match, otherwise from the first such group permission,
        /// otherwise from parentNode. Further matching rows after the first are ignored. The caller
        /// attaches the node.
        /// </summary>
        protected void ParseFinalPermissionForNode(AccessGraphNode node, AccessGraphNode parentNode,
            long resourceId,
            ObjectPermissionsObjectType resourceType,
            IEnumerable<GroupObjectSpecialPermission> groupPermission,
            IEnumerable<UserObjectSpecialPermission> userPermission)
        {
            // ObjectType is stored as an int, so the enum is cast for the comparison. Both
            // sequences are enumerated here, so a lazy query would run once for each node
            // resolved.
            UserObjectSpecialPermission finalSpecialPermissionUser = userPermission
                       .Where(p => p.ObjectId == resourceId && p.ObjectType == (int)resourceType)
                       .FirstOrDefault();
            if (finalSpecialPermissionUser != null)
            {
                // Only a stored value of exactly 1 grants a right. Any other value, such as 0 or
                // 2, gives false.
                node.CanDelete = finalSpecialPermissionUser.CanDelete == 1;
                node.CanRead = finalSpecialPermissionUser.CanRead == 1;
                node.CanWrite = finalSpecialPermissionUser.CanWrite == 1;
                // CanTraverse follows CanRead, so a node the user may not read can't be walked
                // through either.
                node.CanTraverse = finalSpecialPermissionUser.CanRead == 1;
            }
            else
            {
                // Checked only when no user permission matched, so a user's own special permission
                // always wins over a group's on the same object.
                GroupObjectSpecialPermission finalSpecialPermission = groupPermission
                    .Where(p => p.ObjectId == resourceId && p.ObjectType == (int)resourceType)
                    .FirstOrDefault();
                if (finalSpecialPermission != null)
                {
                    node.CanDelete = finalSpecialPermission.CanDelete == 1;
                    node.CanRead = finalSpecialPermission.CanRead == 1;
                    node.CanWrite = finalSpecialPermission.CanWrite == 1;
                    node.CanTraverse = finalSpecialPermission.CanRead == 1;
                }
                else
                {
                    // With no special permission at all, the node inherits all four flags from
                    // parentNode unchanged.
                    node.CanDelete = parentNode.CanDelete;
                    node.CanRead = parentNode.CanRead;
                    node.CanWrite = parentNode.CanWrite;
                    node.CanTraverse = parentNode.CanTraverse;
                }
            }
        }

        /// <summary>
        /// Applies each group special permission to the graph, in list order. It finds the object's
        /// node, or builds it and its missing ancestors, then overwrites the node's four flags with
        /// this permission's values. A node created for an earlier permission is found by later
        /// ones. The full group and user lists are passed down so that folders and playlists
        /// created on the way resolve their own special permissions.
        /// </summary>
        protected async Task AddGroupObjectsSpecialPermission(List<GroupObjectSpecialPermission> groupObjectsPermissions, AccessGraph root, IxraNix context,
            IEnumerable<UserObjectSpecialPermission> userObjectSpecialPermissions)
        {
            foreach (var permission in groupObjectsPermissions)
            {
                // An InvalidCastException raised while handling one permission skips that
                // permission and the loop continues. Other exceptions propagate and stop the loop.
                try
                {
                    // Turns the stored object-type code into the CLR type the graph uses, so the
                    // lookup below matches nodes created by ParseSpecialPermissionAsync.
                    var resourceType = AccessHierarchyUtils.ObjectPermissionsObjectTypeToAccessHierarchyType((ObjectPermissionsObjectType)permission.ObjectType);
                    var permissionInAccessGraph = root.SearchById(permission.ObjectId, resourceType);
                    if (permissionInAccessGraph == null)
                    {
                        // When this returns null, for an unhandled type, a missing row or a
                        // deleted owning group, the permission is not applied.
                        permissionInAccessGraph = await ParseSpecialPermissionAsync(permission.ObjectId, (ObjectPermissionsObjectType)permission.ObjectType, permission.PermissionValue, root, context, groupObjectsPermissions, userObjectSpecialPermissions)
                                .ConfigureAwait(false);
                    }
                    if (permissionInAccessGraph != null)
                    {
                        // These values replace whatever the node had, including flags that
                        // ParseFinalPermissionForNode set from a user permission while building a
                        // playlist node, and rights on a node that already existed.
                        permissionInAccessGraph.CanDelete = permission.CanDelete == 1;
                        permissionInAccessGraph.CanRead = permission.CanRead == 1;
                        permissionInAccessGraph.CanWrite = permission.CanWrite == 1;
                        // As in ParseFinalPermissionForNode, traversal is granted exactly when
                        // read is granted.
                        permissionInAccessGraph.CanTraverse = permission.CanRead == 1;
                    }
                }
                catch (InvalidCastException)
                {
                }
            }
        }
    }
}
