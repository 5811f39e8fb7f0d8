namespace Calvora.Common.OperatingSystemsDatabase
{
    /// <summary>The minimum required version for a platform.</summary>
    public class MinimumVersions
    {
        /// <summary>The minimum version of the iClient.</summary>
        public string MinimumIclientVersion { get; set; }

        /// <summary>The minimum version of the iPlayer.</summary>
        public string MinimumIplayerVersion { get; set; }
    }
}
