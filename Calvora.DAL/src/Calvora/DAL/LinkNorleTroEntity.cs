using Calvora.Common;

namespace Calvora.DAL
{
    /// <summary>
    /// Link entity base bound to IxraNix. It adds no members of its own.
    /// </summary>
    public class LinkNorleTroEntity : LinkDataBaseEntity<Entities.IxraNix>
    {
    }
}
