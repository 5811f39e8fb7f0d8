/*
 * Base type for every directory element, holding common names, dates, categories and font links;
 * Type names the element kind, which each subclass passes to the constructor. JSON serialization
 * picks the concrete subclass through the "discriminator" property. Data-contract serialization
 * learns the subclasses from GetAllDirectoryElementTypes through KnownType.
 */
using Calvora.Common;
using Calvora.Common.Fonts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Calvora.EvtaVel.Data.Directory
{
    [JsonConverter(typeof(NJsonSchema.NewtonsoftJson.Converters.JsonInheritanceConverter), "discriminator")]
    [KnownType(nameof(GetAllDirectoryElementTypes))]
    [CopyRestrictions(CopyRestriction.Never)]
    public class DirectoryEntry : BaseEntity, IBaseEntityWithDates, IEntityWithFonts, IEntitySoftDelete
    {
        #region Properties

        /// <summary>
        /// Null until GetAllDirectoryElementTypes first runs.
        /// </summary>
        private static List<Type>? _DirectoryElementsTypes;

        /// <summary>
        /// Scans loaded assemblies whose full name contains "Calvora", including DirectoryEntry
        /// itself. The result is cached on the first call, so assemblies loaded afterwards are
        /// never included.
        /// </summary>
        public static IEnumerable<Type> GetAllDirectoryElementTypes()
        {
            if (_DirectoryElementsTypes == null)
            {
                var types = new List<Type>();
                foreach (var t in AppDomain.CurrentDomain
                                           .GetAssemblies()
                                           .Where(a => a.FullName.IndexOf("Calvora") != -1)
                                           .SelectMany(a => a.DefinedTypes))
                {
                    if (typeof(DirectoryEntry).IsAssignableFrom(t)) types.Add(t);
                }
                _DirectoryElementsTypes = types;
            }
            return _DirectoryElementsTypes;
        }

        public DirectoryElementType Type { get; set; }

        [StringLength(255)]
        public string? NameEn { get; set; }

        [StringLength(255)]
        public string? NameFr { get; set; }

        public string? Notes { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue, while EndDate has no default and starts null.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.MinValue;

        public DateTime? EndDate { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        public string? UniqueIdentifier { get; set; }

        public long DirectoryId { get; set; }

        /// <summary>
        /// Kept out of data-contract serialization, so serializing an entry does not pull its
        /// parent directory back in.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, nameof(DirectoryId), required: false, lazyload: false)]
        public Directory? Directory { get; set; }

        /// <summary>
        /// DirectoryData's category filter compares the DirectoryCategoryId of these links with its
        /// filter list.
        /// </summary>
        [RelatedEntityList(RelationType.Link, nameof(BaseEntity.Id), lazyload: false)]
        public List<DirectoryEntryCategory> Categories { get; set; } = new List<DirectoryEntryCategory>();

        [RelatedEntityList(RelationType.Link, nameof(BaseEntity.Id), lazyload: false)]
        public List<DirectoryEntryFontFamily> DirectoryEntryFontFamilies { get; set; } = new List<DirectoryEntryFontFamily>();

        /// <summary>
        /// True as soon as one font-family link exists.
        /// </summary>
        public bool ContainFonts => DirectoryEntryFontFamilies.Count > 0;

        public string? ExternalId { get; set; }
        #endregion

        #region Constructors

        public DirectoryEntry(DirectoryElementType type)
        {
            Type = type;
        }

        /// <summary>
        /// Leaves Type at the enum's default value; subclasses use the other constructor to set
        /// their own kind.
        /// </summary>
        public DirectoryEntry()
        {

        }

        #endregion
    }
}
