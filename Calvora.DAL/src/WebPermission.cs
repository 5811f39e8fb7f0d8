/*
 * Permission named by Module and PermissionKey, linked to users, roles and template input fields
 * through three collections.
 */
namespace Calvora.DAL.Entities
{
    public class WebPermission : NorleTroEntity
    {
        /// <summary>
        /// All three collections start as empty sets, so a new permission can take links without
        /// null checks.
        /// </summary>
        public WebPermission()
        {
            LinkIuserWebPermissions = new HashSet<LinkIuserWebPermission>();
            LinkRoleWebPermissions = new HashSet<LinkRoleWebPermission>();
            TemplateInputFields = new HashSet<TemplateInputField>();
        }

        public string Module { get; set; } = null!;
        public string PermissionKey { get; set; } = null!;

        public ICollection<LinkIuserWebPermission> LinkIuserWebPermissions { get; set; }
        public ICollection<LinkRoleWebPermission> LinkRoleWebPermissions { get; set; }
        public ICollection<TemplateInputField> TemplateInputFields { get; set; }
        /// <summary>
        /// Joins the two parts with a dot, so Module "Players" and key "Edit" give "Players.Edit".
        /// </summary>
        public override string ToString()
        {
            return Module + "." + PermissionKey;
        }
    }
}
