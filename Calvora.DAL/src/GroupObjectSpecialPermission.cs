/*
 * Stores a group account's permission settings for one object, identified by ObjectId and
 * ObjectType; each flag is a byte from 0 to 255, and PermissionValue may be null.
 */
namespace Calvora.DAL.Entities;

public class GroupObjectSpecialPermission : NorleTroEntity
{
    public long ObjectId { get; set; }
    public long GroupAccountId { get; set; }
    public byte ObjectType { get; set; }
    public byte AllDescendants { get; set; }
    public byte CanRead { get; set; }
    public byte CanWrite { get; set; }
    public byte CanDelete { get; set; }
    public byte? PermissionValue { get; set; }


    public GroupAccount GroupAccount { get; set; } = null!;
}
