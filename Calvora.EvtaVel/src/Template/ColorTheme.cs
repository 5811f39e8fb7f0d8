/*
 * Models a named color theme owned by a data group, and the numbered color entries that make it
 * up. Each entry points back to its theme through ColorThemeId. Both types carry creation and
 * modification timestamps picked out by attributes, and both check their text fields with data
 * annotations. Navigation properties are left out of data-contract serialization, so serialized
 * forms refer to related objects only by id.
 */
using Calvora.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;


namespace Calvora.EvtaVel.Template
{
    public class ColorTheme : BaseEntity, IBaseEntityWithDates
    {
        public long DataGroupId { get; set; }
        [IgnoreDataMember]
        [RelatedEntity(RelationType.Parent, "DataGroupId")]
        public DataGroup DataGroup { get; set; }
        /// <summary>
        /// Required rejects a null, empty or whitespace-only name and reports the
        /// Validation_RequiredField resource message; StringLength caps the name at 200 characters.
        /// </summary>
        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(200)]
        public string Name { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }

        /// <summary>
        /// Entries are kept out of data-contract serialization and are linked as details keyed on
        /// this theme's Id, and fetched again with the theme's update.
        /// </summary>
        [IgnoreDataMember]
        [RelatedEntityList(RelationType.Full, "Id")]
        public List<ColorThemeEntry> Entries { get; set; } = new List<ColorThemeEntry>();

        /// <summary>
        /// The initializer gives each new instance a freshly generated Guid, unless a stored value
        /// is assigned afterwards.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();
    }

    [CopyRestrictions(CopyRestriction.Never, MappingRestriction.NoRestriction)]
    public class ColorThemeEntry : BaseEntity, IBaseEntityWithDates
    {
        /// <summary>
        /// This is the key named by the Requirement relation on the ColorTheme property below, so
        /// it holds the owning theme's Id.
        /// </summary>
        public long ColorThemeId { get; set; }

        [IgnoreDataMember]
        [RelatedEntity(RelationType.Requirement, "ColorThemeId")]
        public ColorTheme ColorTheme { get; set; }

        public int EntryNumber { get; set; }

        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(50)]
        public string EntryValue { get; set; }

        [Required(ErrorMessageResourceName = "Validation_RequiredField", ErrorMessageResourceType = typeof(Calvora.Common.Resources))]
        [StringLength(200)]
        public string Name { get; set; }

        [CreationDate]
        public DateTimeOffset CreationDate { get; set; }

        [ModificationDate]
        public DateTimeOffset LastUpdate { get; set; }
    }
}
