/*
 * A named licence type whose permissions are reached through LicencesTypesPermission rows, held in
 * a collection the constructor starts empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LicencesType : NorleTroEntity
{
    public LicencesType()
    {
        LicencesTypesPermissions = new HashSet<LicencesTypesPermission>();
    }

    public string Name { get; set; }

    // Relations
    public ICollection<LicencesTypesPermission> LicencesTypesPermissions { get; set; }
}
