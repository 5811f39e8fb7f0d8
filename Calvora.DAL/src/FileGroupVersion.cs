/*
 * Records technical data for one media file variant tied to a file group through FileGroupId:
 * size, dimensions, frame rate, video and audio encoding figures, format strings, and flags such
 * as IsOriginal, IsLossless and HasAlpha. Nullable numbers may be left unset, and the FileGroup
 * navigation is left out of data contract serialization.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Microsoft.EntityFrameworkCore;

namespace Calvora.DAL.Entities;

public class FileGroupVersion : NorleTroEntity
{
	public long FileGroupId { get; set; }
	/// <summary>
	/// Name is mandatory and maps to a non-Unicode column capped at 30 characters.
	/// </summary>
	[Required]


	[Unicode(false)]
	[StringLength(30)]
	public string Name { get; set; }
	public bool IsOriginal { get; set; }
	public byte FileType { get; set; }
	public int? Width { get; set; }
	public int? Height { get; set; }
	public long? Bytes { get; set; }
	public decimal? Framerate { get; set; }
	public int? VideoBitrate { get; set; }
	public byte? AudioChannels { get; set; }
	public int? AudioSamplerate { get; set; }
	public int? AudioBitrate { get; set; }
	[Unicode(false)]
	[StringLength(15)]
	public string PixelFormat { get; set; }
	[Unicode(false)]
	[StringLength(30)]
	public string MimeType { get; set; }
	[Unicode(false)]
	[StringLength(60)]
	public string CodecsInfo { get; set; }
	public bool IsLossless { get; set; }
	public bool HasAlpha { get; set; }
	public decimal? PositionPercent { get; set; }
	public byte? VideoCrf { get; set; }
	public byte? VideoPreset { get; set; }

	// RELACIONES
	[IgnoreDataMember]
	public FileGroup FileGroup { get; set; }
}
