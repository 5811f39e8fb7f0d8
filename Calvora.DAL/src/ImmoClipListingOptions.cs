/*
 * Holds the thumbnail listing settings of one ImmoClip, linked through ImmoClipId; every setting
 * is nullable and may stay unset.
 */
using System;

namespace Calvora.DAL.Entities
{
    public class ImmoClipListingOptions
    {
        public Int64 Id { get; set; }
        public Int64 ImmoClipId { get; set; }
        public Int32? ThumbnailPlaylength { get; set; }
        public Int32? NumberOfThumbnails { get; set; }
        public Byte? ClipPlaylengthDeterminedByThumbnails { get; set; }
        public ImmoClip ImmoClip { get; set; }
    }
}
