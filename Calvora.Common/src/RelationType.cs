using Newtonsoft.Json.Serialization;

namespace Calvora.Common
{
    /// <summary>
    /// Passed to RelatedEntity and RelatedEntityList here. For example, FontFamily.Members is Child
    /// and FontFamilyMember.FontFamily is Parent.
    /// </summary>
    public enum RelationType
    {
        // Parent class, on this side, the relationship is one to one
        Parent,
        // Child class, on this side, the relationship is many to one
        Child,
        // Parent container class, on this side, the relationship is many to one (probably a referential entity)
        ParentContainer,
        // Requirement class, on this side, the relationship is one to one (probably a referential entity)
        Requirement,
        // Component class, on this side, the relationship is one to many (probably a referential entity)
        Component,
        // Link class, on this side, the relationship is many to many (probably a linker entity)
        Link,
        // Single related entity, not crawled (like Child)
        Single,
        // Relation always reloaded in full when an update is forced
        Full,
        // Link to a single entity, which may be missing
        LinkSingle
    }
}
