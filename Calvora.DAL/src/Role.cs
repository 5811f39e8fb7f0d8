/*
 * A named role inside a group account, tied to users, web permissions and groups through three
 * link collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class Role : NorleTroEntity, INorleTroEntityWithDates
    {
        public Role()
        {
            LinkIuserRoles = new HashSet<LinkIuserRole>();
            LinkRoleWebPermissions = new HashSet<LinkRoleWebPermission>();
            // Replaces the List assigned by the LinkRoleGroups property initializer, which runs
            // before this constructor body, so a new Role holds a HashSet there.
            LinkRoleGroups = new HashSet<LinkRoleGroup>();
        }


        public string Name { get; set; }

        /// <summary>
        /// Stored in an int column, so the id must fit in 32 bits despite the long type.
        /// </summary>
        [Column(TypeName = "int")]
        public long GroupAccountId { get; set; }
        [CreationDateAttribute]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDateAttribute]
        public DateTimeOffset LastUpdate { get; set; }
        public GroupAccount GroupAccount { get; set; }
        public ICollection<LinkIuserRole> LinkIuserRoles { get; set; }
        public ICollection<LinkRoleWebPermission> LinkRoleWebPermissions { get; set; }
        public ICollection<LinkRoleGroup> LinkRoleGroups { get; set; } = new List<LinkRoleGroup>();

    }
}
