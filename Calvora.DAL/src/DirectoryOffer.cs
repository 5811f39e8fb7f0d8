/*
 * Describes a bilingual offer with an optional image file and an optional partner. Like other
 * directory entities it is keyed by the Id of its DirectoryEntry. DirectoryPartner holds the
 * matching DirectoryOffers collection.
 */
using Calvora.Common;

namespace Calvora.DAL.Entities;

#pragma warning disable S2365 // Properties should not make collection or array copies
#pragma warning disable MA0016 // Prefer using collection abstraction instead of implementation
#pragma warning disable S3218 // Inner class members should not shadow outer class "static" or type members

public class DirectoryOffer : NorleTroEntity
{
    public string DescriptionEn { get; set; }
    public string DescriptionFr { get; set; }
    public long? ImageFileId { get; set; }
    public long? DirectoryPartnerId { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ImageFileId), false)]
    public File ImageFile { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(Id), false)]
    public DirectoryEntry DirectoryEntry { get; set; }

    /// <summary>
    /// DirectoryPartnerId is nullable, so an offer can exist without a partner.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(DirectoryPartnerId), false)]
    public DirectoryPartner DirectoryPartner { get; set; }

}
