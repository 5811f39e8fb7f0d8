/*
 * Two priority levels; Low is 0 and High is 1 by declaration order.
 */
namespace Calvora.Common.Logging
{
    public enum LogPriority
    {
        Low,
        High,
    }
}
