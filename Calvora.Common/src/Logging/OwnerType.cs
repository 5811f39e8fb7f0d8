/*
 * Components that can own a log entry, numbered 0 to 6 by declaration order.
 */
namespace Calvora.Common.Logging
{
    public enum OwnerType
    {
        Studio,
        IClient,
        IWatch,
        Api,
        Iplayer,
        BandwidthCalculator,
        WebJob
    }

}
