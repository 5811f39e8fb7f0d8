using Calvora.DAL.RealEstate.Entities;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.RealEstate;

/// <summary>
/// Abstract, so only subclasses are instantiated; it fixes the context type to
/// SyneRioDataContext.
/// </summary>
public abstract class SyneRioDataBaseEntity : DataBaseEntity<SyneRioDataContext>
{

}
