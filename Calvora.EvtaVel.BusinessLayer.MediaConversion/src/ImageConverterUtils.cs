/*
 * Plans the image versions to generate from a source image. PrepareVersions caps the source at a
 * 4096-pixel long side and can derive 1920 and 320 sizes from it. For each size, a local helper
 * emits a PNG or JPEG entry plus lossless and lossy WebP entries, depending on the source format.
 * FilterVersions then drops every lossless entry when thumbnails are not lossless, judging by the
 * new list or else by the group's existing versions.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Calvora.Common;
using Calvora.EvtaVel.Files;

#endregion

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion;

public static class ImageConverterUtils
{
    public static bool ALLOW_HIGH_RESOLUTION_JXL = false;

    public static List<FileGroupVersion> PrepareVersions(
        FileGroup fileGroup, FileGroupVersion sourceVersion,
        bool includeFullHd = true, bool includeThumbnails = true,
        bool allowLossless = true)
    {
        var outputs = new List<FileGroupVersion>();
        // A frame rate on the source marks it animated, which yields APNG and animated WebP
        // outputs for every size except thumbnails.
        var isAnimated = sourceVersion.Framerate != null;
        var isVertical = sourceVersion.Height > sourceVersion.Width;
        int fullSizeWidth;
        int fullSizeHeight;

        // The aspect ratio is kept with the long side capped at 4096 and the other side rounded
        // up; 6000x4000 gives 4096x2731, since 4000*4096/6000 = 2730.67.
        if (isVertical && sourceVersion.Height > 4096)
        {
            fullSizeHeight = 4096;
            var scale = 4096 / (double)sourceVersion.Height!.Value;
            fullSizeWidth = (int)Math.Ceiling(scale * sourceVersion.Width!.Value);
        } 
        else if (sourceVersion.Width > 4096)
        {
            fullSizeWidth = 4096;
            var scale = 4096 / (double)sourceVersion.Width!.Value;
            fullSizeHeight = (int)Math.Ceiling(scale * sourceVersion.Height!.Value);
        }
        else
        {
            fullSizeWidth = sourceVersion.Width!.Value;
            fullSizeHeight = sourceVersion.Height!.Value;
        }
        int? fullHdWidth = null;
        int? fullHdHeight = null;
        // Full HD and thumbnail sizes are set only when the full size exceeds them, scaled from
        // the source dimensions; 6000x4000 gives 1920x1280 and 320x214. Otherwise they stay null
        // and are skipped.
        if (includeFullHd)
        {
            const int maxDim = 1920;
            if (isVertical && fullSizeHeight > maxDim)
            {
                fullHdHeight = maxDim;
                var scale = maxDim / (double)sourceVersion.Height!.Value;
                fullHdWidth = (int)Math.Ceiling(scale * sourceVersion.Width!.Value);
            } 
            else if (!isVertical && fullSizeWidth > maxDim)
            {
                fullHdWidth = maxDim;
                var scale = maxDim / (double)sourceVersion.Width!.Value;
                fullHdHeight = (int)Math.Ceiling(scale * sourceVersion.Height!.Value);
            }
        }
        int? thumbnailWidth = null;
        int? thumbnailHeight = null;
        if (includeThumbnails)
        {
            const int maxDim = 320;
            if (isVertical && fullSizeHeight > maxDim)
            {
                thumbnailHeight = maxDim;
                var scale = maxDim / (double)sourceVersion.Height!.Value;
                thumbnailWidth = (int)Math.Ceiling(scale * sourceVersion.Width!.Value);
            } 
            else if(!isVertical && fullSizeWidth > maxDim)
            {
                thumbnailWidth = maxDim;
                var scale = maxDim / (double)sourceVersion.Width!.Value;
                thumbnailHeight = (int)Math.Ceiling(scale * sourceVersion.Height!.Value);
            }
        }
        var isPng = sourceVersion.MimeType == "image/png";
        var isJpg = sourceVersion.MimeType == "image/jpeg";
        var isTiff = sourceVersion.MimeType == "image/tiff";
        // Lossless outputs are considered only for PNG, TIFF or BMP sources or sources already
        // flagged lossless, and only when the caller allows them.
        var supportsLossless = allowLossless && (isPng | isTiff || sourceVersion.IsLossless || sourceVersion.MimeType == "image/bmp");
        // Versions taken at a position carry the rounded percentage in their names, so 0.1 gives
        // _10 and fullsize_10.png; otherwise there is no suffix.
        var suffix = sourceVersion.PositionPercent != null ? $"_{(int)Math.Round(sourceVersion.PositionPercent.Value * 100)}" : "";

        // The isAnimated parameter shadows the outer one so that thumbnails can be forced to be
        // still images.
        void AddVersionsForSize(string name, int width, int height, bool isLossless, bool isAnimated)
        {
            // Because && binds tighter than ||, a TIFF source gets a PNG at every size, thumbnails
            // included; other lossless sources get one only for non-thumbnail sizes that are not
            // an unresized PNG.
            if (isLossless && name.StartsWith("thumbnail") == false && (isPng == false || width != sourceVersion.Width || height != sourceVersion.Height) || isTiff)
            {
                outputs.Add(new FileGroupVersion
                {
                    FileType = FileType.Image,
                    Height = height,
                    MimeType = isAnimated ? "image/apng" : "image/png", // Convert TIFF to PNG
                    Name = name + suffix + ".png",
                    IsLossless = true,
                    Width = width,
                    Framerate = isAnimated ? sourceVersion.Framerate : null,
                    PixelFormat = sourceVersion.PixelFormat == "pal8" ? "pal8" : "rgb24",
                    PositionPercent = sourceVersion.PositionPercent
                });
            } 
            else if (isLossless == false && isAnimated == false && name.StartsWith("thumbnail") == false && (isJpg == false || width != sourceVersion.Width || height != sourceVersion.Height))
            {
                // Lossy still sources get a JPEG for non-thumbnail sizes, except at the unchanged
                // size of a JPEG source; animated lossy sources get no JPEG.
                outputs.Add(new FileGroupVersion
                {
                    FileType = FileType.Image,
                    Height = height,
                    Width = width,
                    MimeType = "image/jpeg",
                    Name = name + suffix + ".jpg",
                    PixelFormat = @"yuvj444p",
                    PositionPercent = sourceVersion.PositionPercent
                });
            }
            
            // Lossy WebP is added for every size, with a lossless WebP alongside it when lossless
            // is supported, so thumbnails normally get only WebP.
            if (isLossless)
            {
                outputs.Add(new FileGroupVersion
                {
                    FileType = FileType.Image,
                    Height = height,
                    Width = width,
                    MimeType = "image/webp",
                    Name = name + "_lossless" + suffix + ".webp",
                    IsLossless = true,
                    Framerate = isAnimated ? sourceVersion.Framerate : null,
                    PixelFormat = "argb",
                    PositionPercent = sourceVersion.PositionPercent
                });
            }
            outputs.Add(new FileGroupVersion
            {
                FileType = FileType.Image,
                Height = height,
                Width = width,
                MimeType = "image/webp",
                Name = name + "_lossy" + suffix + ".webp",
                Framerate = isAnimated ? sourceVersion.Framerate : null,
                PixelFormat = "yuv420p",
                PositionPercent = sourceVersion.PositionPercent
            });
        }

        AddVersionsForSize("fullsize", fullSizeWidth, fullSizeHeight, supportsLossless, isAnimated);
        // A size whose width equals the full size's is skipped so it is not planned twice, and
        // thumbnails are passed as not animated.
        if (fullHdWidth != null && fullHdWidth != fullSizeWidth)
        {
            AddVersionsForSize("fullhd", fullHdWidth.Value, fullHdHeight!.Value, supportsLossless, isAnimated);
        }
        if (thumbnailWidth != null && thumbnailWidth != fullSizeWidth)
        {
            AddVersionsForSize("thumbnail", thumbnailWidth.Value, thumbnailHeight!.Value, supportsLossless, false);
        }

        // The group's current versions let FilterVersions judge lossless outputs even when this
        // call planned no thumbnails.
        return FilterVersions(sourceVersion, outputs, fileGroup.Versions);
    }

    public static List<FileGroupVersion> FilterVersions(FileGroupVersion sourceVersion, List<FileGroupVersion> versions, List<FileGroupVersion>? existingVersions = null)
    {
        // A copy is filtered, so the caller's list is left unchanged.
        var result = versions.ToList();

        // The source's own lossless flag decides only when neither list has thumbnails; otherwise
        // a thumbnail whose name contains _lossless must exist.
        var thumbnailCanBeLossless = sourceVersion.IsLossless;
        if (versions.Any(v => v.Name.StartsWith("thumbnail")))
        {
            thumbnailCanBeLossless = versions.Any(v => v.Name.StartsWith("thumbnail") && v.Name.Contains("_lossless"));
        } 
        else if(existingVersions != null)
        {
            if (existingVersions.Any(v => v.Name.StartsWith("thumbnail")))
            {
                thumbnailCanBeLossless = existingVersions.Any(v => v.Name.StartsWith("thumbnail") && v.Name.Contains("_lossless"));
            }
        }
        
        // With lossy thumbnails, every IsLossless entry is dropped, PNGs included; a TIFF with
        // allowLossless false still gets PNGs flagged lossless, but has no lossless thumbnail, so
        // it loses them.
        if (!thumbnailCanBeLossless)
        {
            // The matches are copied to a list first, because removing from result while
            // enumerating it would throw.
            foreach (var item in result.Where(o => o.IsLossless).ToList())
            {
                result.Remove(item);
            }
        }

        return result;
    }
}
