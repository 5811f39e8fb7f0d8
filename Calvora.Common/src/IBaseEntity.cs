/*
 * Contract that BaseEntity implements: identifier access, state and deleted flags, create and
 * update hooks, name suffixing, parent lookup and copy restriction.
 */
namespace Calvora.Common
{
    public interface IBaseEntity
    {
        EntityState EntityState { get; set; }
        object GetIdentifier();
        long? GetNumericIdentifier();
        void SetIdentifier(object identifier);
        void ResetIdentifier();
        void OnCreate();
        void OnUpdate();
        void ApplySuffix(string suffix);
        ParentDefinition GetParent();
        CopyRestriction GetCopyRestriction();
        bool Deleted { get; set; }
    }
}
