/*
 * Contract adding context-aware create, update and pre-tracking hooks, a mapped-from source and a
 * skip flag to IBaseEntity.
 */
using Calvora.Common;

namespace Calvora.DAL;

public interface IDataBaseEntity<Context> : IBaseEntity
{
	Task OnCreateAsync(Context context);

	Task BeforeTrackAsync(Context context, List<IDataBaseEntity<Context>> changes);

	Task OnUpdateAsync(Context context);

	IBaseEntity? MappedFrom { get; set; }
	bool SkipBeforeTrack { get; set; }
}
