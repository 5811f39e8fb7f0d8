/*
 * Links a directory entry to a font family. Both navigation properties are excluded from
 * data-contract serialization, leaving only the two ids.
 */
using Calvora.Common;
using Calvora.Common.Fonts;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Directory
{
    public class DirectoryEntryFontFamily : LinkBaseEntity
    {
        public long DirectoryEntryId { get; set; }
        public long FontFamilyId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(DirectoryEntryId), lazyload: false)]
        public DirectoryEntry? DirectoryEntry { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, nameof(FontFamilyId), lazyload: false)]
        public FontFamily? FontFamily { get; set; }

        /// <summary>
        /// Composite key built from both ids, e.g. entry 12 with font 4 gives "12_4".
        /// </summary>
        public override object GetIdentifier()
        {
            return $"{DirectoryEntryId}_{FontFamilyId}";
        }
    }
}
