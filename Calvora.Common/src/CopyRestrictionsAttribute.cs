/*
 * Defines the attributes and enums that decide how entity classes and properties are treated when
 * entities are copied and mapped. A class or property carries both a copy restriction and a
 * mapping restriction, and a property may also carry a copy action.
 */
using System;

namespace Calvora.Common
{
    /// <summary>
    /// Tells how a class or property is treated when entities are copied and mapped.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class CopyRestrictionsAttribute : Attribute
    {
        public CopyRestriction CopyRestriction { get; set; }
        public MappingRestriction MappingRestriction { get; set; }

        /// <summary>
        /// The mapping restriction defaults to NoRestriction, so a property marked only
        /// [CopyRestrictions(CopyRestriction.Never)] can still be mapped.
        /// </summary>
        public CopyRestrictionsAttribute(CopyRestriction restrictions, MappingRestriction mappingRestriction = MappingRestriction.NoRestriction)
        {
            CopyRestriction = restrictions;
            MappingRestriction = mappingRestriction;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CopyActionAttribute : Attribute
    {
        public CopyAction CopyAction { get; }

        public CopyActionAttribute(CopyAction copyAction)
        {
            CopyAction = copyAction;
        }
    }

    /// <summary>
    /// NoRestriction is 0, and BaseEntity.GetCopyRestriction returns it when the Id property has no
    /// attribute.
    /// </summary>
    public enum CopyRestriction
    {
        NoRestriction = 0,
        Never = 1,
        ExplicitOnly = 2,
        Conditional = 3,
        Always = 4,
        ExportOnly = 5
    }

    public enum CopyAction
    {
        Nothing,
        SetToDefault,
        NewGuid
    }

    public enum MappingRestriction
    {
        NoRestriction,
        Never,
        Always
    }
}
