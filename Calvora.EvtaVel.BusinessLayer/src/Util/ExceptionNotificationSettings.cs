/*
 * Carries one settable integer, GracePeriod, with no range check.
 */
namespace Calvora.EvtaVel.BusinessLayer.Util
{
    public class ExceptionNotificationSettings
    {
        public int GracePeriod { get; set; }
    }
}
