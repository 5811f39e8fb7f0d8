namespace Calvora.ServerFileStore;

/// <summary>
/// Represents a copy operation that has already been completed
/// </summary>
public class CompletedCopyState : CopyState
{
	/// <inheritdoc/>
	public override Task<CopyStatus> GetStatusAsync()
	{
		// The copy has already finished, so Success is returned at once without waiting on
		// anything.
		return Task.FromResult(CopyStatus.Success);
	}
}
