using System;
using System.Runtime.Serialization;

namespace Calvora.Common.DataHandler
{
    /// <summary>
    ///     Represent an entity with it's identifier
    /// </summary>
    public class TypeWithIdentifier
    {
        /// <summary>
        ///     Type of the entity
        /// </summary>
        public Type EntityType { get; set; } = null!;

        /// <summary>
        ///     Identifier of the entity
        /// </summary>
        public object Identifier { get; set; } = null!;

        /// <summary>
        ///     Is this entity's type a direct parent of the entity
        /// </summary>
        public bool IsDirectParent { get; set; }

        /// <summary>
        ///     Type of the entity from witch we got the entity
        /// </summary>
        [IgnoreDataMember]
        public Type? ReferencedFrom { get; set; }

        /// <summary>
        ///     Identifier of the entity from witch we got the entity
        /// </summary>
        [IgnoreDataMember]
        public object? ReferencedFromIdentifier { get; set; }

        /// <summary>
        ///     Represent the object as a string
        /// </summary>
        /// <returns>Text representing the object</returns>
        public override string ToString()
        {
            // Uses the short type name without namespace and the identifier's own ToString, e.g.
            // an Order type with identifier 42 gives "Order 42". EntityType must be set first; it
            // starts as null despite its non-nullable declaration.
            return $"{EntityType.Name} {Identifier}";
        }
    }
}
