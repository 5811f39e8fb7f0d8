/*
 * Abstract base implementing IDataBaseEntity: the async hooks complete at once, synchronous create
 * and update delegate to SharedBaseEntity, and identifiers are left to subclasses. Flags marked
 * NotMapped hold per-instance state outside the database schema.
 */
using Calvora.Common;

namespace Calvora.DAL;

using System.ComponentModel.DataAnnotations.Schema;

public abstract class SharedDataBaseEntity<Context> : IDataBaseEntity<Context>
{
	public abstract object GetIdentifier();

	public abstract long? GetNumericIdentifier();

	[NotMapped]
	public bool SkipBeforeTrack { get; set; } = false;

	[NotMapped]
	public EntityState EntityState { get; set; }

	public ParentDefinition GetParent() => SharedBaseEntity.GetParent(this);

	public virtual void OnCreate() => SharedBaseEntity.OnCreate(this);

	public virtual Task OnCreateAsync(Context context)
		=> Task.CompletedTask;

	public virtual void OnUpdate() => SharedBaseEntity.OnUpdate(this);

	public virtual Task OnUpdateAsync(Context context)
		=> Task.CompletedTask;

	public void SetIdentifier(object identifier)
	{
		throw new NotImplementedException();
	}

	public void ResetIdentifier()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// No-op by default; overrides receive the context and the list of pending changes.
	/// </summary>
	public virtual Task BeforeTrackAsync(Context context, List<IDataBaseEntity<Context>> changes)
		=> Task.CompletedTask;

	public void ApplySuffix(string suffix)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Defaults to Never; derived classes override this to allow copying.
	/// </summary>
	public virtual CopyRestriction GetCopyRestriction()
		=> CopyRestriction.Never;

	[NotMapped]
	public bool Deleted { get; set; } = false;

	/// <summary>
	/// Starts null and is not mapped to a column.
	/// </summary>
	[NotMapped]
	public IBaseEntity? MappedFrom
	{
		get;
		set;
	} = null;
}
