/*
 * Defines the data models for user accounts, roles, permissions, login providers, partner forms,
 * alert preferences and change-tracking records; apart from constructors, the ticks conversions,
 * the lazily built user-type list and the identifier overrides, the code is property storage.
 * EntityUpdate and EntityUpdatesList share the REFERENCE_POINT constant, so a tick count offset by
 * one can be converted back by the other or by the static helpers. Link entities derive from
 * LinkBaseEntity and must override GetIdentifier with a composite string of their two foreign
 * keys, because the base version throws. Attributes such as RelatedEntity, CopyRestrictions,
 * CreationDate and ModificationDate are metadata only; no type in this file reads them.
 */
using Newtonsoft.Json;

using NJsonSchema.NewtonsoftJson.Converters;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Serialization;

namespace Calvora.Common
{
    /// <summary>
    /// Records one change to a named entity, with its identifier, optional parent, the operation,
    /// the acting user, optional content and related entities; its timestamp is exposed both as
    /// absolute UTC ticks and as ticks offset by REFERENCE_POINT.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public class EntityUpdate : BaseEntity
    {
        /// <summary>
        /// Offset in DateTime ticks (100-nanosecond units) used by every "Since2020" member and
        /// helper in this file; the ticks setters and helpers here all use this one value, so
        /// changing it shifts every stored offset at once.
        /// </summary>
        public const long REFERENCE_POINT = 637134336000000000;
        public string Name { get; set; }
        public object Identifier { get; set; }
        public string ParentName { get; set; }
        public object ParentIdentifier { get; set; }
        /// <summary>
        /// Within this class the only assignment is in the LastUpdateTicksSince2020 setter, so code
        /// outside the class sets the time through that offset value.
        /// </summary>
        public DateTimeOffset LastUpdate { get; private set; }
        /// <summary>
        /// UtcTicks ignores the offset, so two instants that are equal but written with different
        /// offsets give the same number.
        /// </summary>
        public long LastUpdateTicks
        {
            get
            {
                return LastUpdate.UtcTicks;
            }
        }
        /// <summary>
        /// Example: a LastUpdate whose UtcTicks is REFERENCE_POINT + 10,000,000 reads back as
        /// 10,000,000, which is one second after the reference point; instants earlier than the
        /// reference point give negative values.
        /// </summary>
        public long LastUpdateTicksSince2020
        {
            get
            {
                return LastUpdate.UtcTicks - REFERENCE_POINT;
            }

            set
            {
                // The rebuilt value always carries a zero offset, so a round trip keeps the
                // instant but not the original offset; a sum outside the DateTimeOffset tick range
                // makes the constructor throw ArgumentOutOfRangeException.
                LastUpdate = new DateTimeOffset(value + REFERENCE_POINT, TimeSpan.Zero);
            }
        }
        /// <summary>
        /// Same subtraction as the instance getter, for raw tick values that are not attached to an
        /// instance; it does no range check, so passing the result of ConvertFromTicksFrom2020
        /// gives back the starting value.
        /// </summary>
        public static long ConvertToTicksSince2020(long ticks)
        {
            return ticks - REFERENCE_POINT;
        }
        /// <summary>
        /// Inverse of ConvertToTicksSince2020; the result is only a valid DateTimeOffset tick count
        /// if it lies within that type's range, and nothing here checks.
        /// </summary>
        public static long ConvertFromTicksFrom2020(long ticks)
        {
            return ticks + REFERENCE_POINT;
        }

        /// <summary>
        /// Nullable, so an update can exist without a user; the User navigation below names this
        /// property as its key.
        /// </summary>
        public long? UserId { get; set; }

        public string Content { get; set; }

        public EntityState Operation { get; set; }

        [RelatedEntity(RelationType.Requirement, "UserId", false)]
        public EvvavioUser User { get; set; }

        /// <summary>
        /// Starts as an empty list so callers can add entries without a null check.
        /// </summary>
        public List<TypeNameWithIdentifier> Related { get; set; } = new List<TypeNameWithIdentifier>();
    }
    /// <summary>
    /// Wraps a batch of updates with the time they were checked; it uses the same ticks-offset
    /// scheme as EntityUpdate, through that class's constant.
    /// </summary>
    public class EntityUpdatesList
    {
        /// <summary>
        /// Set only through SetVerificationTime or the ticks-offset setter below.
        /// </summary>
        public DateTimeOffset VerificationTime { get; private set; }
        public long VerificationTimeTicks
        {
            get
            {
                return VerificationTime.UtcTicks;
            }
        }
        /// <summary>
        /// Example: a stored offset of 0 becomes exactly REFERENCE_POINT ticks in UTC; the setter
        /// again forces a zero offset, while SetVerificationTime keeps whatever offset it is given.
        /// </summary>
        public long VerificationTimeTicksSince2020
        {
            get
            {
                return VerificationTime.UtcTicks - EntityUpdate.REFERENCE_POINT;
            }

            set
            {
                VerificationTime = new DateTimeOffset(value + EntityUpdate.REFERENCE_POINT, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Takes the value as given, including its offset; the ticks getters still report UTC, so
        /// the offset does not change the numbers they return.
        /// </summary>
        public void SetVerificationTime(DateTimeOffset verificationTime)
        {
            VerificationTime = verificationTime;
        }

        public List<EntityUpdate> EntityUpdates { get; set; } = new List<EntityUpdate>();
    }

    /// <summary>
    /// Adds a list of numeric ids to an update, starting empty, for updates that concern several
    /// entities at once.
    /// </summary>
    public class EntityUpdateWithListOfIds : EntityUpdate
    {
        public IEnumerable<long> ListOfIds { get; set; } = new List<long>();
    }

    /// <summary>
    /// Input for copying one group into another under a new name, with an optional expiration date
    /// and an optional mapping.
    /// </summary>
    public class GroupCopyRequest
    {
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public long SourceGroupId { get; set; }
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public long TargetGroupId { get; set; }
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string GroupName { get; set; }
        public DateTimeOffset? ExpirationDate { get; set; }
        /// <summary>
        /// Defaults to true, so the sites flag stays on unless the request turns it off.
        /// </summary>
        public bool IncludeSites { get; set; } = true;

        public EntitiesMapping Mapping { get; set; }
    }
    /// <summary>
    /// Output of a group copy: names sorted into copied, referenced and ignored lists, a timing map
    /// keyed by string, the new group id and the mapping; every collection starts empty.
    /// </summary>
    public class GroupCopyResult
    {
        public Dictionary<string, double> Benchmark { get; set; } = new();
        public List<string> Copied { get; set; } = new();
        public List<string> Referenced { get; set; } = new();
        public List<string> Ignored { get; set; } = new();
        public long NewGroupId { get; set; }
        public EntitiesMapping Mapping { get; set; }
    }    
    /// <summary>
    /// Plain holder pairing a parent's identifier with the parent object and its type; it has no
    /// logic of its own.
    /// </summary>
    public class ParentDefinition
    {
        public object ParentIdentifier { get; set; }
        public IBaseEntity Parent { get; set; }
        public Type ParentType { get; set; }
    }
    /// <summary>
    /// Pairs an entity with a flag telling whether it was added; no logic.
    /// </summary>
    public class UpdateObject
    {
        public IBaseEntity Entity { get; set; }
        public bool Added { get; set; }
    }
    /// <summary>
    /// Marker attribute with no members; any meaning comes from code that reads it.
    /// </summary>
    public class IndependentAttribute : Attribute
    {
    }
    /// <summary>
    /// A user account of application type; the constructor passes EvvavioUserType.Application to
    /// the base constructor instead of the default User type.
    /// </summary>
    public class EvvavioApplicationUser : EvvavioUser
    {
        /// <summary>
        /// Character set and length constants for client secrets; nothing in this class uses them.
        /// </summary>
        public const string CLIENT_SECRET_SPECIAL_CHARACTERS = @"!#$%&()*+,-./:;=?@[]^_`{|}~";
        public const int CLIENT_SECRET_LENGTH = 64;

        public EvvavioApplicationUser() : base(EvvavioUserType.Application) { }
    }
    /// <summary>
    /// A permission identified by module and key, sortable through IComparable by its dotted path.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public class EvvavioPermission : BaseEntity, IComparable
    {
        public string Module { get; set; }

        public string PermissionKey { get; set; }

        /// <summary>
        /// Example: Module "Media" and PermissionKey "Edit" give "Media.Edit"; a null part
        /// concatenates as empty, so a null Module gives ".Edit".
        /// </summary>
        public string FullPath
        {
            get
            {
                return Module + "." + PermissionKey;
            }
        }

        /// <summary>
        /// Same pair joined with an underscore, e.g. "Media_Edit", for use where a dot-free key is
        /// wanted.
        /// </summary>
        public string FullPathKey
        {
            get
            {
                return Module + "_" + PermissionKey;
            }
        }

        public int CompareTo(object obj)
        {
            // obj must be a non-null EvvavioPermission. Anything else makes the as-cast yield null,
            // and reading FullPath then throws NullReferenceException. Ordering is
            // string.CompareTo on FullPath, which is culture-sensitive.
            return FullPath.CompareTo((obj as EvvavioPermission).FullPath);
        }
    }
    /// <summary>
    /// A named role inside an account group, owning its permission links and its name/value group
    /// links as components.
    /// </summary>
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class EvvavioRole : BaseEntity, IBaseEntityWithDates
    {
        public long AccountGroupId { get; set; }

        [RelatedEntity(RelationType.ParentContainer, "AccountGroupId", false)]
        public AccountGroup AccountGroup { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string Name { get; set; }
        
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
       
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Each link joins this role to one permission; the links are listed as components of the
        /// role through the RelatedEntityList attribute.
        /// </summary>
        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<LinkEvvavioRoleEvvavioPermission> EvvavioPermissions { get; set; } = new List<LinkEvvavioRoleEvvavioPermission>();

        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<LinkEvvavioRoleGroup> LinkRoleGroups { get; set; } = new List<LinkEvvavioRoleGroup>();
        
        /// <summary>
        /// Join entity between a role and a permission, identified by the pair of ids instead of a
        /// numeric id.
        /// </summary>
        [CopyRestrictions(CopyRestriction.ExplicitOnly)]
        public class LinkEvvavioRoleEvvavioPermission : LinkBaseEntity
        {
            public long EvvavioRoleId { get; set; }

            /// <summary>
            /// The back-reference to the owning role is kept out of data contract serialization,
            /// which stops role-to-link-to-role cycles from being written.
            /// </summary>
            [IgnoreDataMember]
            [RelatedEntity(RelationType.Parent, "EvvavioRoleId", false)]
            public EvvavioRole EvvavioRole { get; set; }

            public long EvvavioPermissionId { get; set; }

            [RelatedEntity(RelationType.Requirement, "EvvavioPermissionId", false)]
            public EvvavioPermission EvvavioPermission { get; set; }

            /// <summary>
            /// Example: role 7 with permission 42 gives "7_42"; the role id always comes first, so
            /// two links are equal in identifier only when both ids match.
            /// </summary>
            public override object GetIdentifier()
            {
                return $"{EvvavioRoleId}_{EvvavioPermissionId}";
            }
        }
    }
    /// <summary>
    /// The "discriminator" JSON property tells the converter which EvvavioUser subtype to create. The
    /// KnownType method lists those subtypes for data contract serialization.
    /// </summary>
    [JsonConverter(typeof(JsonInheritanceConverter), "discriminator")]
    [KnownType(nameof(GetAllUserTypes))]
    [CopyRestrictions(CopyRestriction.Never)]
    public class EvvavioUser : BaseEntity, IBaseEntityWithDates
    {
        public const string NAME_PLACEHOLDER = "************";
        /// <summary>
        /// Cache for GetAllUserTypes; null until the first call fills it.
        /// </summary>
        private static List<Type> _UsersTypes = null;
        /// <summary>
        /// The list is built on the first call and reused for every later call, even if
        /// ReflectionUtils.GetTypes would return more types afterwards. It includes EvvavioUser
        /// itself, because IsAssignableFrom is true for the same type.
        /// </summary>
        public static IEnumerable<Type> GetAllUserTypes()
        {
            if (_UsersTypes == null)
            {
                List<Type> types = new List<Type>();
                foreach (Type type in ReflectionUtils.GetTypes())
                {
                    if (typeof(EvvavioUser).IsAssignableFrom(type))
                    {
                        types.Add(type);
                    }
                }
                _UsersTypes = types;
            }
            return _UsersTypes;
        }

        /// <summary>
        /// The parameterless constructor marks the account as a regular user; subclasses pick
        /// another type through the second constructor.
        /// </summary>
        public EvvavioUser() 
        { 
            Type = EvvavioUserType.User;
        }

        /// <summary>
        /// Lets a subclass fix its type at construction, as EvvavioApplicationUser does with
        /// Application.
        /// </summary>
        public EvvavioUser(EvvavioUserType userType)
        {
            Type = userType;
        }

        public EvvavioUserType Type { get; set; }
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Defaults to 1000; no unit is given in this type.
        /// </summary>
        public int DiskSpaceAllowed { get; set; } = 1000;
        public long AccountGroupId { get; set; }

        [RelatedEntity(RelationType.ParentContainer, "AccountGroupId", false)]
        public AccountGroup AccountGroup { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        public DateTimeOffset? LastConnection { get; set; }
        public DateTimeOffset? LastActivity { get; set; }
        public DateTimeOffset? ExpirationDate { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string FirstName { get; set; }
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string LastName { get; set; }
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string UserName { get; set; }
        public string Email { get; set; }
        public string GroupEmail { get; set; }
        public string PartnerName { get; set; }
        /// <summary>
        /// The DataType attribute only marks the property as a password for UI and validation
        /// metadata; it does not hash or hide the value.
        /// </summary>
        [DataType(DataType.Password)]
        public string Password { get; set; }
        public short PreferredLanguage { get; set; }
        public Guid? Guid { get; set; }
        public string Timezone { get; set; }
        public bool PlaylistClipsOpenedByDefault { get; set; }
        public bool PlaylistFilterExpiredClipsByDefault { get; set; }
        public bool PlaylistFilterDisabledClipsByDefault { get; set; }
        public bool TermsAndConditionAccepted { get; set; }
        public string PhoneNumber { get; set; }
        public DateTimeOffset? TermsAndConditionAcceptedDateTime { get; set; }
        /// <summary>
        /// Message to be show when user is redirected back from external provider with failed login
        /// </summary>
        public string ExternalLoginMessage { get; set; }
        public bool IsTwoFactorAuthenticationActive { get; set; }
        public string SecondEmail { get; set; }
        public TwoFactorAuthenticationChannel Preferred2FAMethod { get; set; }
        public bool ShouldCompleteProfileInfos { get; set; }
        public string AccountGroupWithPath { get; set; }
        public int AccessFailedCount { get; set; }
        public DateTimeOffset PwdModificationDate { get; set; }

        /// <summary>
        /// Kept out of data contract serialization, so it does not appear in that serialized
        /// output.
        /// </summary>
        [IgnoreDataMember]
        public string SecurityStamp { get; set; }
        public string ResetPasswordToken { get; set; }
        public DateTimeOffset? DateInvitationSent { get; set; }

        /// <summary>
        /// These two properties are read-only to component-model consumers and tagged with
        /// CopyAction.SetToDefault.
        /// </summary>
        [ReadOnly(true)]
        [CopyAction(CopyAction.SetToDefault)]
        public long? HubspotId { get; set; }
        [ReadOnly(true)]
        [CopyAction(CopyAction.SetToDefault)]
        public bool HubspotDeleted { get; set; }
        /// <summary>
        /// New users start with InvitationStatus.SENT unless a caller sets otherwise.
        /// </summary>
        public InvitationStatus InvitationStatus { get; set; } = InvitationStatus.SENT;
        
        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<LinkEvvavioUserEvvavioRole> Roles { get; set; } = new List<LinkEvvavioUserEvvavioRole>();

        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<LinkEvvavioUserAdditionalGroup> AdditionalGroups { get; set; } = new List<LinkEvvavioUserAdditionalGroup>();

        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<LinkEvvavioUserEvvavioPermission> EvvavioPermissions { get; set; } = new List<LinkEvvavioUserEvvavioPermission>();

        /// <summary>
        /// Created eagerly, so a new user always carries a preference object with that type's
        /// defaults.
        /// </summary>
        [RelatedEntity(RelationType.Component, "Id", false)]
        public PlayerAlertUserPreference PlayerAlertUserPreference { get; set; } = new PlayerAlertUserPreference();

        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<LinkPartnerUserPlayer> PlayerModels { get; set; } = new List<LinkPartnerUserPlayer>();

        [RelatedEntityList(RelationType.Component, "Id", false)]
        public List<EvvavioUserLoginProviderAccount> LoginProvidersAccounts { get; set; } = new List<EvvavioUserLoginProviderAccount>();

        /// <summary>
        /// Landing pages are related as children, not components like the link lists above.
        /// </summary>
        [RelatedEntityList(RelationType.Child, "Id", false)]
        public List<Common.LandingPage.LandingPage> LandingPages { get; set; } = new List<Common.LandingPage.LandingPage>();

        /// <summary>
        /// Join entity giving a user membership in an extra account group beyond AccountGroupId.
        /// </summary>
        [CopyRestrictions(CopyRestriction.ExplicitOnly)]
        public class LinkEvvavioUserAdditionalGroup : LinkBaseEntity
        {
            public long EvvavioUserId { get; set; }

            [IgnoreDataMember]
            [RelatedEntity(RelationType.Parent, "EvvavioUserId", false)]
            public EvvavioUser EvvavioUser { get; set; }

            public long AccountGroupId { get; set; }

            [RelatedEntity(RelationType.Requirement, "AccountGroupId", false)]
            public AccountGroup AccountGroup { get; set; }

            /// <summary>
            /// Example: user 12 in group 3 gives "12_3"; the user id always comes first.
            /// </summary>
            public override object GetIdentifier()
            {
                return $"{EvvavioUserId}_{AccountGroupId}";
            }
        }

        /// <summary>
        /// Join entity granting a permission to one user directly, separate from permissions
        /// granted through roles.
        /// </summary>
        [CopyRestrictions(CopyRestriction.ExplicitOnly)]
        public class LinkEvvavioUserEvvavioPermission : LinkBaseEntity
        {
            public long EvvavioUserId { get; set; }

            [IgnoreDataMember]
            [RelatedEntity(RelationType.Parent, "EvvavioUserId", false)]
            public EvvavioUser EvvavioUser { get; set; }

            public long EvvavioPermissionId { get; set; }

            [RelatedEntity(RelationType.Requirement, "EvvavioPermissionId", false)]
            public EvvavioPermission EvvavioPermission { get; set; }

            public override object GetIdentifier()
            {
                // Example: user 12 with permission 42 gives "12_42".
                return $"{EvvavioUserId}_{EvvavioPermissionId}";
            }
        }

        /// <summary>
        /// Join entity assigning a role to a user.
        /// </summary>
        [CopyRestrictions(CopyRestriction.ExplicitOnly)]
        public class LinkEvvavioUserEvvavioRole : LinkBaseEntity
        {
            public long EvvavioUserId { get; set; }

            [IgnoreDataMember]
            [RelatedEntity(RelationType.Parent, "EvvavioUserId", false)]
            public EvvavioUser EvvavioUser { get; set; }

            public long EvvavioRoleId { get; set; }

            [RelatedEntity(RelationType.Requirement, "EvvavioRoleId", false)]
            public EvvavioRole EvvavioRole { get; set; }

            public override object GetIdentifier()
            {
                // Example: user 12 with role 7 gives "12_7"; a user holding the same role twice
                // would produce two links with the same identifier.
                return $"{EvvavioUserId}_{EvvavioRoleId}";
            }
        }

        /// <summary>
        /// Join entity linking a user to a player by id; there is no navigation property for the
        /// player itself.
        /// </summary>
        [CopyRestrictions(CopyRestriction.ExplicitOnly)]
        public class LinkPartnerUserPlayer : LinkBaseEntity
        {
            public long EvvavioUserId { get; set; }

            [IgnoreDataMember]
            [RelatedEntity(RelationType.Parent, "EvvavioUserId", false)]
            public EvvavioUser EvvavioUser { get; set; }

            public long PlayerId { get; set; }

            /// <summary>
            /// Example: user 12 with player 900 gives "12_900".
            /// </summary>
            public override object GetIdentifier()
            {
                return $"{EvvavioUserId}_{PlayerId}";
            }
        }
    }
    /// <summary>
    /// An external login account tied to a user and to the LoginProvider that authenticated it,
    /// with the provider's group ids kept as strings.
    /// </summary>
    [CopyRestrictions(CopyRestriction.Never)]
    public class EvvavioUserLoginProviderAccount : BaseEntity
    {
        public long UserId { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        [RelatedEntity(RelationType.Parent, "UserId", false)]
        public EvvavioUser User { get; set; }

        public LoginProviderPlatform Platform { get; set; }
        public DateTimeOffset CreationDate { get; set; }

        public long LoginProviderId { get; set; }

        [RelatedEntity(RelationType.Requirement, "LoginProviderId", false)]
        public LoginProvider LoginProvider { get; set; }
        /// <summary>
        /// Starts empty so group ids can be appended without a null check.
        /// </summary>
        public List<string> GroupsIds { get; set; } = new List<string>();
        public string PasswordTosend { get; set; }
        public string Subject { get; set; }
    }

    /// <summary>
    /// Per-object access granted to one user, stored both as three booleans and as a
    /// SharePermissions value; nothing in this type keeps the two forms in sync.
    /// </summary>
    public class EvvavioUserObjectSpecialPermission : BaseEntity
    {
        public long ObjectId { get; set; }

        public long EvvavioUserId { get; set; }
        public ObjectPermissionsObjectType ObjectType { get; set; }

        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }
        public bool CanDelete { get; set; }
        public SharePermissions PermissionValue { get; set; }

        /// <summary>
        /// Marked read-only for component-model consumers.
        /// </summary>
        [ReadOnly(true)]
        public string EvvavioUserName { get; set; }

        [RelatedEntity(RelationType.Parent, "EvvavioUserId", false)]
        [IgnoreDataMember]
        public EvvavioUser EvvavioUser { get; set; }
    }

    /// <summary>
    /// Base for join entities that are keyed by a pair of foreign keys instead of a numeric id.
    /// </summary>
    public abstract class LinkBaseEntity : SharedBaseEntity
    {
        /// <summary>
        /// Throws unless a subclass overrides it, so every concrete link type must build its own
        /// identifier.
        /// </summary>
        public override object GetIdentifier()
        {
            throw new NotImplementedException("GetIdentifier must be manually overriden in derived classes");
        }

        /// <summary>
        /// Link entities report no numeric identifier by default; PlayerAlertUserPreference is the
        /// one type here that overrides it.
        /// </summary>
        public override long? GetNumericIdentifier()
        {
            return null;
        }
    }
    /// <summary>
    /// Join entity linking an account group to a login partner given as an int.
    /// </summary>
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class LinkGroupAccountLoginPartner : LinkBaseEntity
    {
        public int LoginPartner { get; set; }

        public long GroupAccountId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "GroupAccountId", false)]
        public AccountGroup AccountGroup { get; set; }

        /// <summary>
        /// Unlike the user and role links, the partner value comes first: partner 2 in group 5
        /// gives "2_5".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{LoginPartner}_{GroupAccountId}";
        }
    }

    /// <summary>
    /// Name/value pair attached to a role; it derives from BaseEntity rather than LinkBaseEntity,
    /// so it keeps BaseEntity's identifier behaviour instead of a composite string.
    /// </summary>
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class LinkEvvavioRoleGroup : BaseEntity
    {
        public long EvvavioRoleId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "EvvavioRoleId", false)]
        public EvvavioRole EvvavioRole { get; set; }

        public string Name { get; set; }
        public string Value { get; set; }
    }
    /// <summary>
    /// Configuration of an external login provider owned by an account group, with client
    /// credentials and endpoint addresses limited to 255 characters.
    /// </summary>
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class LoginProvider : BaseEntity, IBaseEntityWithDates
    {
        [StringLength(60)]
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string Name { get; set; }

        public long AccountGroupId { get; set; }

        [RelatedEntity(RelationType.ParentContainer, "AccountGroupId", false)]
        public AccountGroup AccountGroup { get; set; }
        
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string ClientId { get; set; }

        [StringLength(255)]
        public string ClientSecret { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string AccessTokenEndpoint { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        [StringLength(255)]
        public string AuthorizeEndpoint { get; set; }

        public bool UseGroupsFromClaims { get; set; }

        public bool AssignGroupBasedOnRoles { get; set; }
        public bool Inheritable { get; set; }
        /// <summary>
        /// Each new instance gets a fresh random Guid, so two providers only share one if a caller
        /// assigns it.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
    }

    /// <summary>
    /// Marker placed on the CreationDate properties in this file; it has no members.
    /// </summary>
    public class CreationDateAttribute : Attribute
    {
    }

    /// <summary>
    /// Marker placed on the LastUpdate properties in this file; it has no members.
    /// </summary>
    public class ModificationDateAttribute : Attribute
    {
    }

    /// <summary>
    /// Marker attribute with no members.
    /// </summary>
    public class NameAttribute : Attribute
    {
    }
    /// <summary>
    /// Data for a partner ordering licences for an end user, plus the outcome fields of processing
    /// that order.
    /// </summary>
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class PartnerForm : BaseEntity
    {
        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string PurchaseOrderNumber { get; set; }
        public long CompanyId { get; set; }

        [RelatedEntity(RelationType.Requirement, "CompanyId", false)]
        public AccountGroup GroupAccount { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string CompanyName { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public int NumberOfLicences { get; set; }
        public long PlayerModelId { get; set; }
        public bool ConditionsAccepted { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string EndUserEmail { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string EndUserFirstName { get; set; }

        [Required(ErrorMessageResourceName = nameof(Resources.Validation_RequiredField), ErrorMessageResourceType = typeof(Resources))]
        public string EndUserLastName { get; set; }
        public short PreferredLanguage { get; set; }
        public int NumberOfPlayerCreated { get; set; }
        public long SiteId { get; set; }

        /// <summary>
        /// The outcome starts as a failure with a generic message, so a form counts as failed until
        /// processing sets Failed to false.
        /// </summary>
        public string ErrorMessage { get; set; } = "Interruption of the process";
        public bool Failed { get; set; } = true;

        /// <summary>
        /// True if the error is from the server, not a validation
        /// </summary>
        public bool isError { get; set; }

        public long PartnerId { get; set; }
        public long EndUserId { get; set; }

        [RelatedEntity(RelationType.Requirement, "EndUserId", false)]
        public EvvavioUser User { get; set; }
        public string PhoneNumber { get; set; }
    }
    /// <summary>
    /// Alert settings for one user, stored as a component of that user and keyed by the user's id.
    /// </summary>
    [CopyRestrictions(CopyRestriction.ExplicitOnly)]
    public class PlayerAlertUserPreference : LinkBaseEntity
    {

        [RelatedEntity(RelationType.Parent, "EvvavioUserId", false)]
        public EvvavioUser EvvavioUser { get; set; }
        public long EvvavioUserId { get; set; }
        public string AlertEmail { get; set; }
        public bool AllowNonCriticalEmailNotifications { get; set; }
        public bool ReceiveConnectionAlerts { get; set; } = true;
        public bool ReceiveHardwareAlerts { get; set; }
        public bool ReceiveExternalHardwareAlerts { get; set; }
        public bool ReceiveNetworkIssuesAlerts { get; set; }
        public bool ReceiveOperatingSystemMaintenanceAlerts { get; set; }
        public bool ReceiveSoftwareAlerts { get; set; }
        public bool ReceiveContentAlerts { get; set; }
        public bool ReceiveExternalContentAlerts { get; set; }
        public bool ReceiveBandwidthAlerts { get; set; }
        public bool ReceiveManagementAlerts { get; set; }
        public bool ReceiveTransportDataAlerts { get; set; }
        /// <summary>
        /// Defaults to receiving alerts within a time range of 08:00 to 17:00, stored as nullable
        /// TimeSpan values.
        /// </summary>
        public UserAlertsReceptionPreference AlertReceptionPreference { get; set; } = UserAlertsReceptionPreference.WITHIN_RANGE;
        public TimeSpan? AlertReceptionLowTime { get; set; } = TimeSpan.FromHours(8);
        public TimeSpan? AlertReceptionTopTime { get; set; } = TimeSpan.FromHours(17);
        public bool ReceiveSummary { get; set; } = true;
        public bool ReceiveInApp { get; set; } = true;
        /// <summary>
        /// The summary time defaults to 09:00 and is nullable like the range bounds.
        /// </summary>
        public TimeSpan? SummaryTime { get; set; } = TimeSpan.FromHours(9);
        public bool ReceiveFeed { get; set; } = true;
        public bool AllowEmailNotificationsWhileLoggedIn { get; set; } = true;
        public bool AllowMultipleNotifications { get; set; } = true;

        /// <summary>
        /// Both identifier methods return the user id, so each user can have only one preference
        /// record with a distinct identifier; user 12 gives 12 from each.
        /// </summary>
        public override object GetIdentifier()
        {
            return EvvavioUserId;
        }

        public override long? GetNumericIdentifier()
        {
            return EvvavioUserId;
        }
    }
}
