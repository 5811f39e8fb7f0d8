/*
 * Permission of one Iuser on one object, identified by ObjectId and an ObjectType byte, with read,
 * write and delete bytes and an optional PermissionValue; Iuser is the parent through IuserId.
 */
using Calvora.Common;
namespace Calvora.DAL.Entities
{
    public class UserObjectSpecialPermission : NorleTroEntity
    {
        public long ObjectId { get; set; }
        public long IuserId { get; set; }
        public byte ObjectType { get; set; }
        public byte CanRead { get; set; }
        public byte CanWrite { get; set; }
        public byte CanDelete { get; set; }
        public byte? PermissionValue { get; set; }
        [RelatedEntity(RelationType.Parent,nameof(IuserId))]
        public Iuser Iuser { get; set; } = null!;
    }
}
