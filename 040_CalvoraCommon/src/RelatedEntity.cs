using System;

namespace Calvora.Common
{
    /// <summary>
    /// Only one of these may be placed on a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RelatedEntity : BaseRelatedEntity
    {
        public string IdentifierPropertyName { get; }
        public bool IndirectIdentifier { get; }
        public bool SessionBased { get; }
        public bool DoNotCrawl { get; }

        /// <summary>
        /// Leaves IdentifierPropertyName null and every flag false. A call with only the relation
        /// type binds here rather than to the bool overload.
        /// </summary>
        public RelatedEntity(RelationType relationType) : base(relationType)
        {
        }

        public RelatedEntity(RelationType relationType, string identifierPropertyName, bool indirectIdentifier = false, bool doNotCrawl = false) : base(relationType)
        {
            IdentifierPropertyName = identifierPropertyName;
            IndirectIdentifier = indirectIdentifier;
            DoNotCrawl = doNotCrawl;
        }

        public RelatedEntity(RelationType relationType, bool sessionBased = false) : base(relationType)
        {
            // A session-based relation is always treated as an indirect identifier as well.
            IndirectIdentifier = sessionBased;
            SessionBased = sessionBased;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RelatedEntityList : BaseRelatedEntity
    {
        public string IdentifierPropertyName { get; }
        public bool DoNotCrawl { get; }
        public RelatedEntityList(RelationType relationType, string identifierPropertyName, bool doNotCrawl = false) : base(relationType)
        {
            IdentifierPropertyName = identifierPropertyName;
            DoNotCrawl = doNotCrawl;
        }
    }
}
