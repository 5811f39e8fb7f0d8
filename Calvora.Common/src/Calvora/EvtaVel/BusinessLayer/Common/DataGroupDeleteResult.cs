/*
 * Result codes for deleting a data group: OK, or the kind of dependent item that blocks the
 * deletion.
 */
namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public enum DataGroupDeleteResult
    {
        OK = 1,
        DATAGROUP_HAS_FILES_IN_USE = 2,
        DATAGROUP_HAS_CHILDREN = 3,
        DATAGROUP_HAS_TEMPLATES = 5,
        DATAGROUP_HAS_SCENARIOS = 6,
    }
}
