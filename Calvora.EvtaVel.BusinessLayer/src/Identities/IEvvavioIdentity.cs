using Calvora.Common;
using Calvora.Common.Hierarchy;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using IxraNix = Calvora.DAL.Entities.IxraNix;
using Calvora.EvtaVel.Alerts;
using System.Security.Claims;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Template;
using Calvora.Common.Fonts;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist;
using Calvora.EvtaVel.Data.Parkings;
using Calvora.EvtaVel.Data.Messages;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.Components;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Weather;
using Calvora.EvtaVel.Data.Schedule;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.MotionDetection;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Display.Preview;
using Calvora.EvtaVel.TextToSpeech;
using Calvora.EvtaVel.Transport;
using Calvora.EvtaVel.Utils;
using Microsoft.AspNetCore.Authorization;
using Calvora.EvtaVel.Products;

namespace Calvora.EvtaVel.BusinessLayer.Identities
{
    /// <summary>
    /// Represents a user identity associated with an account group and provides methods for checking permissions and
    /// refreshing rights.
    /// </summary>
    /// <remarks>An IEvvavioIdentity instance encapsulates user identity information, including account group
    /// association, claims, and access graph data. It is typically used within business logic to determine whether the
    /// user has permission to perform specific actions or access particular resources. All operations that modify rights
    /// or access graphs are asynchronous and may interact with the underlying data context.</remarks>
    public interface IEvvavioIdentity
    {
        /// <summary>
        /// Gets the unique identifier associated with the account group.
        /// </summary>
        string UniqueIdentifier { get; }

        /// <summary>
        /// Gets the current user's security context, including identity and claims information.
        /// </summary>
        ClaimsPrincipal User { get; }

        /// <summary>
        /// Asynchronously refreshes the user's rights using the specified data context.
        /// </summary>
        /// <remarks>Call this method when user permissions may have changed and require an update
        /// before further authorization checks. The operation is performed asynchronously and may involve database
        /// access.</remarks>
        /// <param name="context">The data context used to retrieve and update the user's rights.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task RefreshRightsAsync(IxraNix context);

        /// <summary>
        /// Asynchronously sets the access graph for the user, using the specified data context.
        /// </summary>
        /// <remarks>This method performs asynchronous operations and may update the user's access
        /// rights based on the provided graph. Call this method to establish or refresh the user's data access
        /// scope.</remarks>
        /// <param name="accessGraph">The access graph that defines the hierarchical relationships and permissions to be applied.</param>
        /// <param name="context">The data context used to retrieve and update access rights.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        Task SetAccessGraphAsync(AccessGraph accessGraph, IxraNix context);

        /// <summary>
        /// Retrieves the access graph associated with the current context.
        /// </summary>
        /// <returns>An <see cref="AccessGraph"/> object representing the access graph.</returns>
        AccessGraph GetAccessGraph();

        /// <summary>
        /// Gets the unique numeric identifier associated with the account group.
        /// </summary>
        long AccountGroupId { get; }

        /// <summary>
        /// Asynchronously processes the specified authorization requirement using the provided authorization context.
        /// </summary>
        /// <remarks>This method is called by the authorization infrastructure to evaluate whether the
        /// user meets the specified authorization requirement. Implementations should perform any necessary asynchronous
        /// operations to determine authorization outcomes.</remarks>
        /// <param name="context">The authorization context containing information about the current user and resource to be authorized.</param>
        /// <param name="requirement">The authorization requirement to evaluate.</param>
        /// <returns>A task that represents the asynchronous authorization operation.</returns>
        Task DefaultHandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement);

        /// <summary>
        /// Handles the evaluation of authorization requirements for a specific resource entity within the provided
        /// authorization context.
        /// </summary>
        /// <remarks>This method is typically used to enforce fine-grained access control based on resource type and associated
        /// requirements.</remarks>
        /// <param name="context">The authorization context containing information about the current user and the resource being accessed.</param>
        /// <param name="requirement">The authorization requirement to evaluate against the specified resource.</param>
        /// <param name="resource">The base entity representing the resource for which authorization is being handled.</param>
        /// <returns>A task that represents the asynchronous authorization operation.</returns>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, IBaseEntity resource);
        /// <summary>
        /// Each overload is chosen at compile time from the static type of the argument. A value
        /// held as IBaseEntity or object therefore goes to the IBaseEntity overload even when its
        /// runtime type has its own overload below, and an entity type with no overload of its own
        /// lands there too. As with ASP.NET Core authorization handlers in general, the returned
        /// task carries no verdict. The outcome has to be recorded on the
        /// AuthorizationHandlerContext.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, AccountGroup resource);
        /// <summary>
        /// The logging types are written with their full names because Calvora.Common.Logging is
        /// not among the using directives here, so the short names would not resolve.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Logging.Log resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Logging.ApplicationSession resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Logging.EntityType resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommand resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerCommandResult resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDefinition resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerHeartbeat resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerHealth resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayDefinition resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLink resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlaylistDefinition resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerDisplayScreenshot resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Messages.MessageCollection resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Transport.TransportMessageCollection resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TransportMessageItem resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroup resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Transport.TransportMessageDisplayGroupCollection resource);
        /// <summary>
        /// Written in full because System.IO types such as Stream are used in this project without
        /// a using directive. The short name File would then also match System.IO.File and make the
        /// parameter type ambiguous.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Files.File resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Files.FileGroup resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.DataGroup resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Products.Player.PlayerActivationPin resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Products.Player.PlayerActivationSerial resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerActivationLink resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinition resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLinkPlaylist resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Clip resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DynamicFieldDefinition resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ColorTheme resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ColorThemeEntry resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageItem resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDefinitionFile resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MessageField resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageConfig resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, UrgentMessageField resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateDynamicField resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Fonts.FontFamily resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Fonts.FontFamilyMember resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherCity resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherProvince resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WeatherCountry resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateComponent resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDataSourceLink resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TemplateDataSource resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Site resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ExternalDataSettings resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayTemplateLinkColorTheme resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, RecurrenceSettings resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.Fonts.FontFile resource);
        /// <summary>
        /// Written in full for the same reason as File: the short name Directory would also match
        /// System.IO.Directory. This type also shares its name with its own namespace.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Directory.Directory resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DirectoryEntry resource);
        /// <summary>
        /// Schedule has the same name as its namespace, Calvora.EvtaVel.Data.Schedule, so the
        /// full name leaves no doubt which one the parameter refers to.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Schedule.Schedule resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Schedule.PlayerDisplayOnOffSchedule resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Schedule.PlayerUpgradeSchedule resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ScheduleEntry resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DirectoryComponent resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayScenario resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, WebFrameComponent resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ExternalDataComponent resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, IwatchPlayerConfig resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerAdvanceDetails resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerSignalConnection resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayMonitoringValues resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUser resource);
        /// <summary>
        /// Calvora.Common.LandingPage is not imported, and the type has the same name as its
        /// namespace, so only the full name reaches this type.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.Common.LandingPage.LandingPage resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioRole resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayPreviewLink resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioPermission resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.DataProviderConfiguration resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.DataProviderConfigurationValue resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EntityUpdate resource);
        /// <summary>
        /// Calvora.EvtaVel.Playlist.Tag is not among the using directives, so the full name is
        /// needed to reach TagDefinition.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Playlist.Tag.TagDefinition resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Parkings.Parking resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, Calvora.EvtaVel.Data.Parkings.ParkingUser resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ParkingEntry resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, PlayerUsageHistory resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayDefinitionBrightSignConfigurations resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, LoginProvider resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ThresholdsConfiguration resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, ThresholdsConfigurationThreshold resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUserLoginProviderAccount resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontStyle resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontWeight resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, FontStretch resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, MotionDetectionComponent resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TextToSpeechComponent resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, TransportComponent resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, AccountGroupObjectSpecialPermission resource);
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, EvvavioUserObjectSpecialPermission resource);
        /// <summary>
        /// This overload receives any argument whose static type derives from DisplayConfigBase and
        /// has no overload of its own in this list. A derived type that does have its own overload
        /// binds to that one instead, because the more specific parameter type wins. New entity
        /// types are added as further overloads, and each one must then be implemented by every
        /// class that implements this interface, or those classes stop compiling.
        /// </summary>
        Task HandleRequirementAsync(AuthorizationHandlerContext context, JalbeNorAuthorizationRequirement requirement, DisplayConfigBase resource);
    }

    /// <summary>
    /// Defines the modules and associated claim values used for authorization and feature access in the BusinessLayer.
    /// </summary>
    /// <remarks>Each member of the <see cref="ModulesClaims"/> enum represents a distinct module within the
    /// BusinessLayer, such as messaging, player management, playlist control, and others. These values are typically
    /// used to manage permissions, restrict access to specific features, or route functionality within the application.
    /// The <see cref="ModulesClaims"/> enum is internal and intended for use within the BusinessLayer assembly
    /// only.</remarks>
    internal enum ModulesClaims
    {
        /// <summary>
        /// The members take the implicit values 0 through 9 in declaration order, so Message is 0
        /// and Font is 9. Inserting or reordering a member renumbers every member after it, which
        /// changes any numeric value that is stored or compared. The name text returned by ToString
        /// changes only when a member is renamed.
        /// </summary>
        Message,
        Player,
        PlayerContent,
        Playlist,
        Hierarchy,
        PlayerCommands,
        File,
        Weather,
        Template,
        /// <summary>
        /// Font is the last member, with value 9. New modules added after it leave the values of
        /// all existing members unchanged.
        /// </summary>
        Font
    }
}
