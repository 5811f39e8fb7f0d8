/*
 * Numbered kinds of target that a notification can be sent to.
 */
namespace Calvora.RealEstate.EvtaVel.Notifications
{
    public enum NotificationDestinationType
    {
        Group = 1,
        Agent = 2,
        Listing = 3,
        FirstAgentIn = 4,
        LastAgentOut = 5,
    }
}
