using System;

namespace Calvora.Common.OperatingSystemsDatabase
{
    /// <summary>The support of a version of a device.</summary>
    public class OperatingSystemVersion
    {
        /// <summary>The name of the OS version.</summary>
        public string Version { get; set; }

        /// <summary>The release date of the OS version.</summary>
        public DateTime ReleaseDate { get; set; }

        /// <summary>Tell if this version is supported.</summary>
        public bool? Supported { get; set; }
    }
}
