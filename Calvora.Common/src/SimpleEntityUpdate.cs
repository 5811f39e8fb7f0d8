/*
 * Lightweight change notice for an entity, its parent and related entities, storing the last
 * update as a tick count.
 */
using System.Runtime.Serialization;

namespace Calvora.Common
{
    public class SimpleEntityUpdate
    {
        public string Name { get; set; }
        public object Identifier { get; set; }
        public string ParentName { get; set; }
        public object ParentIdentifier { get; set; }
        public long LastUpdateTicksSince2020 { get; set; }
        
        [IgnoreDataMember]
        public DateTimeOffset LastUpdate
        {
            // Adds a fixed tick offset to the stored count and returns the result at offset zero.
            get { return new DateTimeOffset(LastUpdateTicksSince2020 + 637134336000000000L, TimeSpan.Zero); }
        }

        public List<TypeNameWithIdentifier> Related { get; set; } = new();
    }
}
