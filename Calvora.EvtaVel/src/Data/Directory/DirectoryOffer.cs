/*
 * Directory entry of the Offer kind with French and English descriptions of up to 500 characters,
 * an optional partner and an optional image. The partner and image navigations are hidden from
 * data-contract serialization. ImageFilePath exposes the image's RealFileName instead and is null
 * when no image file is loaded.
 */
using Calvora.Common;
using Calvora.EvtaVel.Attributes;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryOffer : DirectoryEntry
    {
        #region Methods

        /// <summary>
        /// True only for DirectoryElementType.Offer.
        /// </summary>
        public static bool ValidateType(DirectoryElementType type)
        {
            return type == DirectoryElementType.Offer;
        }

        #endregion

        #region Constructors

        public DirectoryOffer() : base(DirectoryElementType.Offer)
        {
        }

        #endregion
        #region Properties

        [StringLength(500)]
        public string? DescriptionFr { get; set; }

        [StringLength(500)]
        public string? DescriptionEn { get; set; }

        /// <summary>
        /// Only this id is serialized for the partner, since the Partner navigation is ignored.
        /// </summary>
        public long? PartnerId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(PartnerId), required: false, lazyload: false)]
        public DirectoryPartner? Partner { get; set; }

        [FileId]
        public long? ImageFileId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(ImageFileId), required: false, lazyload: false)]
        public EvtaVel.Files.File? ImageFile { get; set; }

        [DataMember]
        public string? ImageFilePath => ImageFile?.RealFileName;
        #endregion
    }
}
