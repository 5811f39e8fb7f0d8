/*
 * Holds one save failure: its message, the entity involved, and its position.
 */
namespace Calvora.Common
{
    public class SaveErrorMessage<EntityType> where EntityType : IBaseEntity
    {
        public string Message { get; set; }
        public EntityType Entity { get; set; }
        public int Index { get; set; }
    }
}
