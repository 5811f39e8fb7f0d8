/*
 * Names an entity by type and identifier; ToString prints them space-separated, as "Order 42".
 */
namespace Calvora.Common
{
    public class TypeNameWithIdentifier
    {
        public string EntityType { get; set; }
        public object Identifier { get; set; }

        public override string ToString()
        {
            return $"{EntityType} {Identifier}";
        }
    }
}
