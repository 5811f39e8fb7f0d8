/*
 * A permission with a description, joined to licence types through LicencesTypesPermission rows in
 * a collection the constructor starts empty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Calvora.Common;

namespace Calvora.DAL.Entities;

public class LicencesPermission : NorleTroEntity
{
    public LicencesPermission()
    {
        LicencesTypesPermissions = new HashSet<LicencesTypesPermission>();
    }

    public string Description { get; set; }

    // Relations
    public ICollection<LicencesTypesPermission> LicencesTypesPermissions { get; set; }
}
