using System.Collections.Generic;

namespace Calvora.Common.OperatingSystemsDatabase
{
    /// <summary>A database of operating systems and versions supported by the iPlayer.</summary>
    public class OperatingSystemVersionsDatabase
    {
        /// <summary>The list of supported channels.</summary>
        public List<OperatingSystemChannelSupport> Channels { get; set; } = [];

        /// <summary>The list of supported OS versions.</summary>
        public Dictionary<string, OperatingSystemVersion> Versions { get; set; } = [];
    }
}
