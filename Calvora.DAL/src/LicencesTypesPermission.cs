/*
 * Join row pairing one licence type with one permission, each by id and navigation, without
 * relation attributes.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LicencesTypesPermission : NorleTroEntity
{
    public long LicenceTypeId { get; set; }
    public LicencesType LicencesType { get; set; }
    public long LicencePermissionId { get; set; }
    public LicencesPermission LicencesPermission { get; set; }
}
