/*
 * Holds one content row of a message item: a language code, a title of up to 255 characters, free
 * text and an optional file. It is tied to its item by TransportMessageItemId and matched to
 * stored rows by Id.
 */
using Calvora.Common;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

public class TransportMessageItemContent : NorleTroEntity
{
    [StringLength(16), Unicode(false)]
    public string LanguageCode { get; set; }

    public long TransportMessageItemId { get; set; }

    [StringLength(255)]
    public string Title { get; set; }

    public string Text { get; set; }

    /// <summary>
    /// Nullable, so a content row may carry no file; the File navigation below is keyed on this
    /// value.
    /// </summary>
    public long? FileId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(TransportMessageItemId), false, false)]
    public TransportMessageItem TransportMessageItem { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(FileId), false, false)]
    public File File { get; set; }
}
