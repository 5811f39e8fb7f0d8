/*
 * Chooses where a cached item is kept: memory, disk, or both.
 */
namespace Calvora.EvtaVel.BusinessLayer.Caching
{
    public enum CachingDestination
    {
        Memory = 0,
        Disk = 1,
        MemoryAndDisk = 2,
    }
}
