/*
 * Produces image renditions with libvips. A static routine writes each requested version of a
 * source file to a temp path, and the instance methods resize, crop, re-encode or measure images
 * held in streams. In the static routine, versions without a framerate are encoded by libvips from
 * one opened source, grouped by target size so that color conversion and resizing run once per
 * group. Versions with a framerate go to the FFmpeg wrapper when the source also has one. Byte
 * sizes are read from the written files and then used to drop outputs not worth keeping.
 */
using Calvora.EvtaVel.Files;
using Microsoft.Extensions.Logging;
using NetVips;
using File = Calvora.EvtaVel.Files.File;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion;

public class LibVipsImageConverter : IImageConverter
{
    /// <summary>
    /// Sets HasAlpha and Bytes on the given version objects and returns the subset that was written
    /// and kept. getTempFilePath must give a distinct path per version, because the same path is
    /// written and then read back for its size, and the FFmpeg stage keys a dictionary by it
    /// (ToDictionary throws on a duplicate key).
    /// </summary>
    public static async Task<List<FileGroupVersion>> ConvertVersions(string sourceFilePath,
        FileGroupVersion sourceVersion, List<FileGroupVersion> versions,
        Func<FileGroupVersion, string> getTempFilePath, ILogger? logger = null, CancellationToken cancellationToken = default)
    {
        //Check if any versions need libvips conversion
        var outputs = new List<FileGroupVersion>();
        try
        {
            if (versions.Any(v => v.Framerate.HasValue == false))
            {
                //Open and convert with libvips
                using (var img = Image.NewFromFile(sourceFilePath))
                {
                    var hasAlpha = img.HasAlpha();
                    // The source version also gets its alpha flag from the opened file.
                    sourceVersion.HasAlpha = hasAlpha;
                    foreach (var sameSizeGroup in versions.Where(v => v.Framerate.HasValue == false)
                                 .GroupBy(v => (v.Width, v.Height)))
                    {
                        Image? colorConvertedImage = null;
                        // Converts to sRGB when the image is in another color space or carries an
                        // ICC profile field (a type of 0 means the field is absent). With
                        // embedded: true, the file's own profile is used as the input profile.
                        if (img.Interpretation != Enums.Interpretation.Srgb || img.GetTypeOf("icc-profile-data") != 0)
                        {
                            colorConvertedImage = img.IccTransform("srgb", embedded: true);
                        }

                        // The scale factor comes from widths alone, so the group's height is
                        // assumed to follow the source aspect ratio. For example, a 4000-wide
                        // source and a 1000-wide group resize by 0.25.
                        if (sameSizeGroup.Key.Width != sourceVersion.Width ||
                            sameSizeGroup.Key.Height != sourceVersion.Height)
                        {
                            var toResize = colorConvertedImage ?? img;
                            colorConvertedImage =
                                toResize.Resize((double)sameSizeGroup.Key.Width!.Value / sourceVersion.Width!.Value);
                            // Frees the intermediate color-converted image once the resized copy
                            // exists; the opened source stays with its using block.
                            if (!ReferenceEquals(toResize, img))
                            {
                                toResize.Dispose();
                            }
                        }

                        try
                        {
                            foreach (var entry in sameSizeGroup)
                            {
                                entry.HasAlpha = hasAlpha;
                                // Entries with any other MIME type are skipped and never appear in
                                // outputs.
                                if (entry.MimeType == "image/webp")
                                {
                                    // Lossless WebP is saved with quality 75 and lossy WebP with
                                    // 90; ForeignKeep.None strips metadata in every encoder here.
                                    var tempFilePath = getTempFilePath(entry);
                                    (colorConvertedImage ?? img).Webpsave(tempFilePath,
                                        entry.IsLossless ? 75 : 90, entry.IsLossless, keep: Enums.ForeignKeep.None);
                                    outputs.Add(entry);
                                    entry.Bytes = new FileInfo(tempFilePath).Length;
                                }
                                else if (entry.MimeType == "image/jxl")
                                {
                                    try
                                    {
                                        var tempFilePath = getTempFilePath(entry);
                                        (colorConvertedImage ?? img).Jxlsave(tempFilePath,
                                        lossless: entry.IsLossless, effort: 7, keep: Enums.ForeignKeep.None);
                                        outputs.Add(entry);
                                        entry.Bytes = new FileInfo(tempFilePath).Length;
                                    }
                                    catch (VipsException vipsEx)
                                    {
                                        // A libvips build without the JXL saver only logs a
                                        // warning and leaves this version out of outputs; any
                                        // other libvips failure propagates.
                                        if (vipsEx.Message.Contains("VipsOperation: class \"jxlsave\" not found"))
                                        {
                                            //JXL is not available in this LibVips version
                                            logger?.LogWarning(vipsEx, "Failed to save JXL");
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                }
                                else if (entry.MimeType == "image/png")
                                {
                                    var tempFilePath = getTempFilePath(entry);
                                    (colorConvertedImage ?? img).Pngsave(tempFilePath, keep: Enums.ForeignKeep.None);
                                    outputs.Add(entry);
                                    entry.Bytes = new FileInfo(tempFilePath).Length;
                                }
                                else if (entry.MimeType == "image/jpeg")
                                {
                                    var tempFilePath = getTempFilePath(entry);
                                    (colorConvertedImage ?? img).Jpegsave(tempFilePath, 90,
                                        keep: Enums.ForeignKeep.None);
                                    outputs.Add(entry);
                                    entry.Bytes = new FileInfo(tempFilePath).Length;
                                }
                            }
                        }
                        finally
                        {
                            // Frees the per-group converted or resized image. When neither step
                            // ran it is null, and the group was written straight from the source
                            // image.
                            colorConvertedImage?.Dispose();
                        }
                    }
                }
                
            }
        }
        catch (VipsException ex)
        {
            // A BMP source that libvips cannot open is not treated as an error. Whatever was
            // collected so far is returned, skipping the FFmpeg stage and the pruning below.
            if (ex.Message.Contains("is not a known file format") && sourceVersion.MimeType == "image/bmp")
            {
                return outputs;
            }

            throw;
        }
        
        
        // Versions with a framerate are produced only here, so they are never produced for a
        // source without a framerate.
        if (sourceVersion.Framerate != null && versions.Any(v => v.Framerate != null))
        {
            // Because of this filter, animated JXL versions end up in no output.
            var ffmpegVersions = versions.Where(v => v.Framerate != null && v.MimeType != "image/jxl") // ffmpeg does not support JXL as of now
                .ToDictionary(v => getTempFilePath(v), v => v);
            // A fresh version carries only the source fields FFmpeg needs to read the input.
            var inputVersion = new FileGroupVersion
            {
                Framerate = sourceVersion.Framerate,
                Width = sourceVersion.Width,
                Height = sourceVersion.Height,
                MimeType = sourceVersion.MimeType,
                PixelFormat = sourceVersion.PixelFormat,
            };
            await FFmpeg.FFmpegWrapper.ConvertImagesVersionsAsync(sourceFilePath, inputVersion,
                    ffmpegVersions, cancellationToken)
                .ConfigureAwait(false);
            foreach (var ffmpegVersion in ffmpegVersions)
            {
                // Sizes are read after the wrapper finishes, so every keyed path must exist by
                // then.
                ffmpegVersion.Value.Bytes = new FileInfo(ffmpegVersion.Key).Length;
            }

            outputs.AddRange(ffmpegVersions.Values);
        }

        //Remove versions that are not smaller than other versions
        foreach (var entry in outputs.ToList())
        {
            // The loop runs over a snapshot, so removals do not disturb it, and removing an entry
            // already dropped does nothing. A lossy version is dropped when its file is not
            // smaller than its _lossless twin; for example, 5000 lossy bytes against 4800 lossless
            // removes the lossy one.
            if (entry.Name.Contains("_lossy"))
            {
                var lossless = outputs.FirstOrDefault(v => v.Name == entry.Name.Replace("_lossy", "_lossless"));
                if (lossless != null)
                {
                    if (entry.Bytes >= lossless.Bytes)
                    {
                        outputs.Remove(entry);
                    }
                }
            }
            
            // For thumbnails the check also runs the other way. The twin is looked up in the
            // current outputs, so a twin already removed no longer counts.
            if (entry.Name.StartsWith("thumbnail") && entry.Name.Contains("_lossless"))
            {
                var lossy = outputs.FirstOrDefault(v => v.Name == entry.Name.Replace("_lossless", "_lossy"));
                if (lossy != null)
                {
                    if (entry.Bytes >= lossy.Bytes)
                    {
                        outputs.Remove(entry);
                    }
                }
            }
            
            //Remove output versions that are larger than the source file
            if (sourceVersion.MimeType == "image/gif")
            {
                // For GIF sources, any output larger than the source's recorded Bytes is dropped.
                if (entry.Bytes > sourceVersion.Bytes)
                {
                    outputs.Remove(entry);
                }
            }
        }

        return outputs;
    }

    /// <summary>
    /// Runs synchronously and returns an already completed task holding the written dimensions.
    /// Images are only ever shrunk: a limit of 0 means no limit, and an image within both limits is
    /// re-encoded at its own size.
    /// </summary>
    public Task<(int width, int height)> ConvertFileAsync(Stream stream, Stream outputStream, string format,
        int maxWidth = 0, int maxHeight = 0, int quality = 100)
    {
        using var image = Image.NewFromStream(stream);

        if (maxWidth > 0 || maxHeight > 0)
        {
            if ((maxWidth != 0 && image.Width > maxWidth) || (maxHeight != 0 && image.Height > maxHeight))
            {
                double factor = 1;

                // The width limit is used when it is the tighter limit or when there is no height limit.
                // For example, 4000x3000 with maxWidth 1000 gives a factor of 0.25, which produces
                // 1000x750.
                if (maxHeight == 0 || (maxWidth != 0 && (double)maxWidth / image.Width < (double)maxHeight / image.Height))
                {
                    factor = (double)maxWidth / image.Width;
                }
                else
                {
                    // Used when the height limit is tighter or there is no width limit. For
                    // example, 3000x4000 with maxWidth 2000 and maxHeight 1000 gives ratios 0.667
                    // and 0.25, so the factor is 0.25 and the result is 750x1000.
                    factor = (double)maxHeight / image.Height;
                }

                using var resized = image.Resize(factor);
                SaveToStream(resized, outputStream, format, quality);
                return Task.FromResult((resized.Width, resized.Height));
            }
        }

        SaveToStream(image, outputStream, format, quality);
        return Task.FromResult((image.Width, image.Height));
    }

    private void SaveToStream(Image image, Stream outputStream, string format, int quality = 100)
    {
        // The format match ignores case, and an unknown format writes nothing and raises no error.
        // PNG output does not use quality.
        switch (format.ToLower())
        {
            case "jpg" or "jpeg":
                image.JpegsaveStream(outputStream, q: quality);
                break;
            case "png":
                image.PngsaveStream(outputStream);
                break;
            case "webp":
                image.WebpsaveStream(outputStream, q: quality);
                break;
        }
    }

    public Task CropFileAsync(Stream stream, Stream outputStream, string format, int x, int y, int width, int height,
        int quality = 100)
    {
        using var image = Image.NewFromStream(stream);
        using var cropped = image.Crop(x, y, width, height);

        // The cropped rectangle starts at x,y and is re-encoded through the same format switch as
        // conversions.
        SaveToStream(cropped, outputStream, format, quality);
        return Task.CompletedTask;
    }

    public Task UpdateFileInfoAsync(File file, Stream stream)
    {
        // Only the pixel dimensions are copied onto the file; the stream is decoded but nothing is
        // written.
        using var image = Image.NewFromStream(stream);
        file.ResolutionWidth = image.Width;
        file.ResolutionHeight = image.Height;
        return Task.CompletedTask;
    }
}
