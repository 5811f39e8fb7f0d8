/*
 * Describes how files with one extension are handled: their FileType and MIME type, whether
 * information is parsed from them, whether they must be converted, and which thumbnail kind
 * applies. The constructor defaults turn parsing and conversion off and set NoThumbnail.
 */
using Calvora.Common;

namespace Calvora.EvtaVel.Files;

public class FileExtension
{
    public string Extension { get; set; }
    public FileType FileType { get; set; }
    public bool ParseInformation { get; set; }
    public bool MustBeConverted { get; set; }
    public ThumbnailType ThumbnailType { get; set; }
    public string MimeType { get; set; }
    
    public FileExtension(string extension, FileType fileType, string mimeType, bool parseInformation = false, bool mustBeConverted = false, ThumbnailType thumbnailType = ThumbnailType.NoThumbnail)
    {
        Extension = extension; 
        FileType = fileType;
        MimeType = mimeType;
        ParseInformation = parseInformation;
        MustBeConverted = mustBeConverted;
        ThumbnailType = thumbnailType;
    }
}
