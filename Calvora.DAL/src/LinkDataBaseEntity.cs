/*
 * Base for entities without one numeric key; GetIdentifier throws unless a derived class overrides
 * it.
 */
using Calvora.Common;

namespace Calvora.DAL;

public class LinkDataBaseEntity<Context> : SharedDataBaseEntity<Context>
{
	public override object GetIdentifier()
		=> throw new NotImplementedException("GetIdentifier must be manually overriden in derived classes");

	public override long? GetNumericIdentifier()
		=> null;
}
