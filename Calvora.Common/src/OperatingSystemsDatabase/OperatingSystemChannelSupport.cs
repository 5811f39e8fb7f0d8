using System;

namespace Calvora.Common.OperatingSystemsDatabase
{
    /// <summary>The support of a OS channel.</summary>
    public class OperatingSystemChannelSupport
    {
        /// <summary>The name of the channel.</summary>
        public string Name { get; set; }

        /// <summary>The device friendly name of the channel (linux, windows, android, ios, switch, ps5, roku, vizio, tizen,...).</summary>
        public string Code { get; set; }

        /// <summary>The prefix for the user-agent of the device.</summary>
        public string Prefix { get; set; }

        /// <summary>The start date of the channel.</summary>
        public DateTime ReleaseDate { get; set; }

        /// <summary>The date when the normal support of the OS will end.</summary>
        public DateTime? MainstreamSupportEnd { get; set; }

        /// <summary>The date when the enterprise support of the OS will end.</summary>
        public DateTime? EnterpriseSupportEnd { get; set; }

        /// <summary>The date when the extended support of the OS will end.</summary>
        public DateTime? ExtendedSupportEnd { get; set; }

        /// <summary>Tell if the OS support is activated or not.</summary>
        public bool? Supported { get; set; }
    }
}
