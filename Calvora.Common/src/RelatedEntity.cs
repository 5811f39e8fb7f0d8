/*
 * Attributes that mark a property as pointing to another entity or to a list of them. Each records
 * the relation kind plus options on how the related entity is identified and loaded. All values
 * are set in a constructor and are read-only afterwards.
 */
using System;

namespace Calvora.Common
{
    /// <summary>
    /// Common base of RelatedEntity and RelatedEntityList: the kind of relation the marked
    /// property stands for.
    /// </summary>
    public abstract class BaseRelatedEntity : Attribute
    {
        public RelationType RelationType { get; }

        protected BaseRelatedEntity(RelationType relationType)
        {
            RelationType = relationType;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RelatedEntity : BaseRelatedEntity
    {
        public string IdentifierPropertyName { get; }
        public bool IndirectIdentifier { get; }
        public bool SessionBased { get; }
        public bool DoNotCrawl { get; }

        /// <summary>
        /// Leaves the identifier name null and every flag false; a call with one argument binds
        /// here rather than to the sessionBased overload.
        /// </summary>
        public RelatedEntity(RelationType relationType) : base(relationType)
        {
        }

        public bool Required { get; }
        public bool Lazyload { get; }

        /// <summary>
        /// Sets every option except SessionBased, which stays false.
        /// </summary>
        public RelatedEntity(RelationType relationType, string identifierPropertyName, bool indirectIdentifier = false, bool doNotCrawl = false, bool required = false, bool lazyload = false) : base(relationType)
        {
            IdentifierPropertyName = identifierPropertyName;
            IndirectIdentifier = indirectIdentifier;
            DoNotCrawl = doNotCrawl;
            Required = required;
            Lazyload = lazyload;
        }

        public RelatedEntity(RelationType relationType, bool sessionBased = false) : base(relationType)
        {
            IndirectIdentifier = sessionBased;
            SessionBased = sessionBased;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RelatedEntityList : BaseRelatedEntity
    {
        public string IdentifierPropertyName { get; }
        public bool DoNotCrawl { get; }
        public bool Lazyload { get; }
        /// <summary>
        /// The identifier property name defaults to "Id" when omitted.
        /// </summary>
        public RelatedEntityList(RelationType relationType, string identifierPropertyName = "Id", bool doNotCrawl = false, bool lazyload = false) : base(relationType)
        {
            IdentifierPropertyName = identifierPropertyName;
            DoNotCrawl = doNotCrawl;
            Lazyload = lazyload;
        }
    }
}
