/*
 * Enumerates data group kinds. Because playlists is set to 3, no member has the value 2.
 */
namespace Calvora.Common
{
    public enum DataGroupType
    {
        files, sites, playlists = 3, scenarios, templates, colorThemes, OTHER, dataproviders,
        transportdisplaygroupcollections, transportmessagecollections
    }
}
