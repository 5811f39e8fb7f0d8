using Calvora.DAL.RealEstate.Entities;

namespace Calvora.DAL.RealEstate;

/// <summary>
/// Unlike SyneRioDataBaseEntity this is not abstract, so it can be instantiated directly;
/// same context type.
/// </summary>
public class LinkSyneRioDataBaseEntity : LinkDataBaseEntity<SyneRioDataContext>
{
}
