using System.ComponentModel;
using System.Runtime.Serialization;

namespace Calvora.Common
{
    /// <summary>
    /// Share of one object with an account group; the group counterpart of
    /// EvvavioUserObjectSpecialPermission. Its database twin is GroupObjectSpecialPermission.
    /// </summary>
    public class AccountGroupObjectSpecialPermission : BaseEntity
    {
        public long ObjectId { get; set; }

        public long AccountGroupId { get; set; }
        public ObjectPermissionsObjectType ObjectType { get; set; }

        /// <summary>
        /// The share also applies to the descendants of the account group.
        /// </summary>
        public bool AllDescendants { get; set; }

        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }
        public bool CanDelete { get; set; }
        public SharePermissions PermissionValue { get; set; }

        [ReadOnly(true)]
        public string AccountGroupName { get; set; }

        [RelatedEntity(RelationType.Parent, "AccountGroupId", false)]
        [IgnoreDataMember]
        public AccountGroup AccountGroup { get; set; }
    }
}
