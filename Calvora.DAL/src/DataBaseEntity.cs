/*
 * Gives entities a long Id, returned by both identifier methods.
 */
using Calvora.Common;

namespace Calvora.DAL;

public class DataBaseEntity<Context> : SharedDataBaseEntity<Context>, INumericalId
{
	public long Id { get; set; }

	public override object GetIdentifier()
		=> Id;

	public override long? GetNumericIdentifier()
		=> Id;
}
