using System.IO;
using System.IO.Compression;

namespace Calvora.ServerFileStore;

/// <summary>
/// Contains the content encodings this package supports
/// </summary>
public static class ContentEncodings
{
	/// <summary>
	/// Brotli content encoding
	/// </summary>
	public const string BROTLI = "br";
	/// <summary>
	/// Deflate content encoding
	/// </summary>
	public const string DEFLATE = "deflate";
	/// <summary>
	/// Gzip content encoding
	/// </summary>
	public const string GZIP = "gzip";
	/// <summary>
	/// Zstd content encoding
	/// </summary>
	public const string ZSTD = "zstd";

	/// <summary>
	/// Decompress a <see cref="Stream"/> with a specific encoding
	/// </summary>
	/// <param name="stream">The stream to decompress</param>
	/// <param name="encoding">The content encoding to use</param>
	/// <returns>A decompressed stream. This stream must be disposed</returns>
	/// <exception cref="NotSupportedException">If <paramref name="encoding"/> is not one of the supported content encodings</exception>
	public static Stream DecompressStream(Stream stream, string encoding)
	{
		// A switch on a string matches exactly and is case-sensitive, so "GZIP" or "Br" reaches
		// the default branch and throws.
		switch (encoding)
		{
			case BROTLI:
				// The trailing true leaves the source stream open when the returned stream is
				// disposed, so the caller still owns and disposes the source.
				return new BrotliStream(stream, CompressionMode.Decompress, true);
			case DEFLATE:
				return new DeflateStream(stream, CompressionMode.Decompress, true);
			case GZIP:
				return new GZipStream(stream, CompressionMode.Decompress, true);
			default:
				throw new NotSupportedException("Encoding " + encoding + " is not supported");
		}
	}

	/// <summary>
	/// Write a <see cref="Stream"/> to another <see cref="Stream"/> whilst compressing or decompressing it
	/// </summary>
	/// <param name="stream">The source stream</param>
	/// <param name="writeStream">The destination stream</param>
	/// <param name="inputStreamContentEncoding">The <see cref="Stream"/> that is being provided is in this compression format. Set to null to get the content encoding of <paramref name="stream"/></param>
	/// <param name="outputContentEncoding">The content encoding that will be used for <paramref name="writeStream"/></param>
	public static async Task WriteToStreamAsync(Stream stream, Stream writeStream, string inputStreamContentEncoding = null, string outputContentEncoding = null)
	{
		Stream decompressionStream = stream;

		// Decompress only when the input is encoded and differs from the target. When both match,
		// e.g. gzip to gzip, the bytes are copied unchanged with no re-encoding.
		if (!string.IsNullOrEmpty(inputStreamContentEncoding)
			&& inputStreamContentEncoding != outputContentEncoding)
		{
			decompressionStream = DecompressStream(stream, inputStreamContentEncoding);
		}

		try
		{
			if (!string.IsNullOrEmpty(outputContentEncoding)
				&& inputStreamContentEncoding != outputContentEncoding)
			{
				switch (outputContentEncoding)
				{
					case BROTLI:
						// The using block must end before the method returns, because disposing
						// the compressor writes its final block. leaveOpen true keeps writeStream
						// usable for the caller afterwards.
						using (BrotliStream brotliStream = new BrotliStream(writeStream, CompressionLevel.Optimal, true))
						{
							await (decompressionStream ?? stream).CopyToAsync(brotliStream).ConfigureAwait(false);
						}
						break;

					case DEFLATE:
						using (DeflateStream deflateStream = new DeflateStream(writeStream, CompressionLevel.Optimal, true))
						{
							await (decompressionStream ?? stream).CopyToAsync(deflateStream).ConfigureAwait(false);
						}
						break;

					case GZIP:
						using (GZipStream gzipStream = new GZipStream(writeStream, CompressionLevel.Fastest, true))
						{
							await (decompressionStream ?? stream).CopyToAsync(gzipStream).ConfigureAwait(false);
						}
						break;

					case ZSTD:
						throw new NotSupportedException("Zstd is not supported yet");

					default:
						throw new NotSupportedException("Encoding " + outputContentEncoding + " is not supported");
				}
			}
			else
			{
				await (decompressionStream ?? stream).CopyToAsync(writeStream).ConfigureAwait(false);
			}
		}
		finally
		{
			// Only a wrapper created in this method is disposed here; the caller's streams stay
			// open.
			if (decompressionStream != stream)
			{
				decompressionStream.Dispose();
			}
		}
	}
}
