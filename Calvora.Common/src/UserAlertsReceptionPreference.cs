/*
 * Alert reception preferences numbered from 1, so the value 0 matches no member.
 */
namespace Calvora.Common
{
    public enum UserAlertsReceptionPreference
    {
        ALL_DAY = 1,
        WITHIN_RANGE = 2
    }
}
