namespace Calvora.ServerFileStore;

/// <summary>
/// Reference to a temporary created file on the file system
/// </summary>
public class TempFileReference : IDisposable
{
	private readonly string _tempFilePath;
	private readonly FileStream _fileStream;

	/// <summary>
	/// Create a new <see cref="TempFileReference"/> instance. Will open a writable <see cref="FileStream"/> object to the temporary file.
	/// </summary>
	public TempFileReference()
	{
		// GetTempFileName already creates an empty file; File.Create reopens it for read and
		// write, truncating it.
		_tempFilePath = Path.GetTempFileName();
		_fileStream = File.Create(_tempFilePath);
	}

	/// <summary>
	/// Path to the temporary file
	/// </summary>
	public string FilePath
	{
		get
		{
			return _tempFilePath;
		}
	}

	/// <summary>
	/// Get the underlying <see cref="Stream"/> that was created by <see cref="File.Create(string)"/> on the temporary file
	/// </summary>
	public Stream GetStream()
	{
		return _fileStream;
	}

	/// <summary>
	/// Copies the temporary file to a stream
	/// </summary>
	/// <param name="destination">The stream where to copy the file to</param>
	/// <returns>Returns <see cref="Task"/> for async support</returns>
	public async Task CopyToAsync(Stream destination)
	{
		// Writes leave the position at the end, so rewind first. After the copy the position is at
		// the end again.
		_fileStream.Seek(0, SeekOrigin.Begin);
		await _fileStream.CopyToAsync(destination);
	}

	/// <inheritdoc/>
	public void Dispose()
	{
		_fileStream.Dispose();
		// The stream is closed first so this handle does not block the delete. If deleting throws,
		// the error is swallowed and the file stays on disk.
		if (File.Exists(_tempFilePath))
		{
			try
			{
				File.Delete(_tempFilePath);
			}
			catch
			{
				// File might be open in other stream readers.
			}
		}
	}
}
