/*
 * Defines a clip type, marked as no longer supported, that points at a required URL and one stored
 * file. ValidateType matches only the Office365 clip type. GetEntitiesInUse adds the file to
 * whatever the base class reports, so the file shows as in use by this clip.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using Calvora.EvtaVel.Files;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [ClipType(PlaylistClipType.Office365)]
    [Obsolete("No longer supported")]
    public class Office365Clip : Clip
    {
        public static bool ValidateType(PlaylistClipType clipType, string clipSubType = null)
        {
            return clipType == PlaylistClipType.Office365;
        }
        [IgnoreDataMember]
        public FileType FileType { get; set; } = FileType.OTHER;

        /// <summary>
        /// Required and at most 2048 characters, with the error text taken from the shared resource
        /// entry.
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Calvora.Common.Resources), ErrorMessageResourceName = "Validation_RequiredField")]
        [StringLength(2048)]
        public string Url { get; set; }
        [FileId]
        public long FileId { get; set; }
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "FileId")]
        public File File { get; set; }
        public string FileExtension { get; set; }
        public string FileName { get; set; }

        public Office365Clip() : base(PlaylistClipType.Office365) { }

        public override IDictionary<string, ICollection<object>> GetEntitiesInUse()
        {
            IDictionary<string, ICollection<object>> entityUsage = base.GetEntitiesInUse();
            
            // FileId is not nullable and is added without a check, so a clip with no file still
            // reports id 0.
            AddEntityUsage(entityUsage, typeof(File).FullName, FileId);

            return entityUsage;
        }
    }
}
