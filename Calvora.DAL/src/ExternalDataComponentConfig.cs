/*
 * Describes the external data source behind one template component on one player display template.
 * It holds the URL, request headers, parsing options, refresh and timeout values and optional
 * processing and matching hooks, plus an optional linked file. Unlike the playlist clip, it
 * carries creation and last-update timestamps marked by attributes and has no custom save logic of
 * its own.
 */
using System;
using Calvora.Common;

namespace Calvora.DAL.Entities
{
    public class ExternalDataComponentConfig : NorleTroEntity, INorleTroEntityWithDates, IBaseEntityWithDates
    {
        public ExternalDataComponentConfig() : base()
        {
        }

        public long ComponentId { get; set; }
        public long DisplayTemplateId { get; set; }
        public string Url { get; set; } = null!;
        public string? RequestHeaders { get; set; }
        public byte Type { get; set; }
        public byte HasHeaders { get; set; }
        public byte? DetailSeparator { get; set; }
        public int RefreshRate { get; set; }
        public byte RequestTimeout { get; set; }
        public int? Speed { get; set; }
        /// <summary>
        /// Stored as non-Unicode text of at most 50 characters.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLength(50)]
        [Microsoft.EntityFrameworkCore.Unicode(false)]
        public string? Username { get; set; }
        /// <summary>
        /// The attribute marks this as the creation timestamp, and ModificationDate below marks the
        /// last-update one.
        /// </summary>
        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }
        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
        public int? CustomI1 { get; set; }
        public string? RelatedUriMatcher { get; set; }
        public string? RelatedUriMatcherParameter { get; set; }

        public string? DataProcessor { get; set; }
        public string? DataProcessorParameter { get; set; }

        /// <summary>
        /// Limits the delimiter to a single character.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(1)]
        public string? Delimiter { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(ComponentId))]
        public TemplateComponent Component { get; set; } = null!;

        [RelatedEntity(RelationType.Parent, nameof(DisplayTemplateId))]
        public PlayerDisplayTemplate DisplayTemplate { get; set; } = null!;

        /// <summary>
        /// Optional: with no linked file, the LinkedFile navigation stays null.
        /// </summary>
        public long? LinkedFileId { get; set; }

        [RelatedEntity(RelationType.Parent, nameof(LinkedFileId))]
        public File? LinkedFile { get; set; }
    }
}
