namespace Calvora.ServerFileStore;

/// <summary>
/// Represents the current state of a copy operation
/// </summary>
public abstract class CopyState
{
	/// <summary>
	/// Gets the status of the current copy operation
	/// </summary>
	public abstract Task<CopyStatus> GetStatusAsync();
}
