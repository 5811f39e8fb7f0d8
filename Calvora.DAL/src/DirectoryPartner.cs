/*
 * Holds a directory partner: French and English logo, contact and image files, descriptions,
 * slogans, contact details and an optional city. It shares its Id with its DirectoryEntry and
 * lists the offers that point back to it through DirectoryPartnerId.
 */
using Calvora.Common;
using System.ComponentModel.DataAnnotations;

namespace Calvora.DAL.Entities;

#pragma warning disable S2365 // Properties should not make collection or array copies
#pragma warning disable MA0016 // Prefer using collection abstraction instead of implementation
#pragma warning disable S3218 // Inner class members should not shadow outer class "static" or type members

public class DirectoryPartner : NorleTroEntity
{
    public DirectoryPartner()
    {
        DirectoryOffers = new HashSet<DirectoryOffer>();
    }

    /// <summary>
    /// Each nullable file Id is paired below with a File navigation that names it, in
    /// French/English pairs.
    /// </summary>
    public long? LogoFrFileId { get; set; }
    public long? LogoEnFileId { get; set; }
    public long? ContactFrFileId { get; set; }
    public long? ContactEnFileId { get; set; }
    public long? ImageFrFileId { get; set; }
    public long? ImageEnFileId { get; set; }
    public string DescriptionEn { get; set; }
    public string DescriptionFr { get; set; }
    /// <summary>
    /// StringLength caps the length of each contact field: Address, ZipCode and PhoneDescription at
    /// 256, PhoneNumber at 30, WebSite at 200 and Email at 150. Unmarked strings carry no such cap.
    /// </summary>
    [StringLength(256)]
    public string Address { get; set; }
    public long? CityId { get; set; }
    [StringLength(256)]
    public string ZipCode { get; set; }
    [StringLength(30)]
    public string PhoneNumber { get; set; }
    [StringLength(256)]
    public string PhoneDescription { get; set; }
    [StringLength(200)]
    public string WebSite { get; set; }
    [StringLength(150)]
    public string Email { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(LogoFrFileId), false)]
    public File LogoFrFile { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(LogoEnFileId), false)]
    public File LogoEnFile { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ContactFrFileId), false)]
    public File ContactFrFile { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ContactEnFileId), false)]
    public File ContactEnFile { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ImageFrFileId), false)]
    public File ImageFrFile { get; set; }

    [RelatedEntity(RelationType.Requirement, nameof(ImageEnFileId), false)]
    public File ImageEnFile { get; set; }

    /// <summary>
    /// Keyed by this partner's own Id, so partner and entry share one primary key.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(Id), false)]
    public DirectoryEntry DirectoryEntry { get; set; }

    /// <summary>
    /// The city is a WeatherCity row, and it is optional because CityId is nullable.
    /// </summary>
    [RelatedEntity(RelationType.Requirement, nameof(CityId), false)]
    public WeatherCity City { get; set; }

    public ICollection<DirectoryOffer> DirectoryOffers { get; set; }

    /// <summary>
    /// The slogans are plain bilingual strings and have no length cap.
    /// </summary>
    public string SloganEn { get; set; }
    public string SloganFr { get; set; }
}
