/*
 * Plain settings classes, each grouping the values for one area of the app: sign-in providers,
 * messaging, media, weather, identity, localization, new-subscriber defaults and player download
 * locations. The only logic is in EvtaVelSettings, which builds an iPlayer file address. It does
 * this from a list of per-host format strings, which callers reach through either overload of
 * GetIplayerFileUriForHost.
 */
using Calvora.EvtaVel.BusinessLayer.Common;
using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.BusinessLayer.Configuration
{
    public class LinkedInSettings
    {
        public string ClientId { get; set; }
        public string SecretKey { get; set; }
    }


    public class LandingPageSettings
    {
        public string DefaultLandingController { get; set; }
        public string DefaultLandingAction { get; set; }
    }

    public class EvtaVelSettings
    {
        /// <summary>
        /// Static, so one value is shared by the whole process rather than held per settings
        /// instance.
        /// </summary>
        public static string IPlayerVersion { get; set; }
        public long AllowedOfflineTime { get; set; }
        public string UrlFormat { get; set; }
        public string PreviewUrlFormat { get; set; }
        public string YoutubeEmbedUrlFormat { get; set; }
        public int AllowedDaysWithoutUpdate { get; set; }
        public string WindowsPlayerUrl { get; set; }
        public string WebOSPlayerUrl { get; set; }
        public string SamsungTizenPlayerUrl { get; set; }
        public string AndroidPlayerURL { get; set; }
        public string BrightSignPlayerURL { get; set; }
        public string WindowsScreensaverPlayerURL { get; set; }
        public string MacScreensaverPlayerURL { get; set; }
        public string TeamsPlayerURL { get; set; }
        public string LinuxAppImageX64PlayerURL { get; set; }
        public string LinuxAppImageArmv7PlayerURL { get; set; }
        public string LinuxAppImageArm64PlayerURL { get; set; }
        public string LinuxX64PlayerURL { get; set; }
        public string LinuxArm64PlayerURL { get; set; }
        public string NodePlayerURL { get; set; }
        public string InstallBaseUrl { get; set; }

        /// <summary>
        /// If your iPlayer files are not stored in the same place for all availability groups, define a base url for each group (must end with forward slash)
        /// </summary>
        public List<IplayerUrlFormat> IplayerUrlFormat { get; set; } = new List<IplayerUrlFormat>();
        /// <summary>
        /// Reduces the request address to scheme, "://" and authority (host, plus the port when it
        /// is not the scheme's default), with no trailing slash. That form is then matched against
        /// the configured Host values.
        /// </summary>
        public string GetIplayerFileUriForHost(System.Uri uri, string iPlayerVersion, string filename)
        {
            string url = uri.Scheme + "://" + uri.Authority;
            return GetIplayerFileUriForHost(url, iPlayerVersion, filename);
        }

        /// <summary>
        /// Returns string.Format(format, iPlayerVersion, filename). In each format, {0} is the
        /// version and {1} is the file name.
        /// </summary>
        public string GetIplayerFileUriForHost(string host, string iPlayerVersion, string filename)
        {
            string format;
            // With exactly one entry, its Format is used unchanged and the host is ignored. The
            // file name only appears if that Format contains {1}.
            if (IplayerUrlFormat.Count == 1)
            {
                format = IplayerUrlFormat.First().Format;
            }
            else
            {
                // With several entries, the first Host that equals the host after trailing slashes
                // are trimmed wins; the comparison is ordinal and case-sensitive. If none match,
                // the first entry is used. The file name is then appended to the chosen format
                // text. For example, "base/{0}/" with version "2.1" and file "a.js" gives
                // "base/2.1/a.js". With an empty list, First() throws InvalidOperationException.
                format = (IplayerUrlFormat.FirstOrDefault(e => (e.Host.TrimEnd('/') == host))?.Format ?? IplayerUrlFormat.First().Format) + filename;

            }


            // In the multi-entry case the appended file name is part of the format string itself,
            // so any braces in it are read as format items.
            return string.Format(format, iPlayerVersion, filename);

        }
    }

    /// <summary>
    /// One entry of EvtaVelSettings.IplayerUrlFormat. Host is compared against a
    /// scheme-plus-authority string, and trailing slashes on Host are ignored.
    /// </summary>
    public class IplayerUrlFormat
    {
        public string Host { get; set; }
        public string Format { get; set; }
    }

    public class GoogleSettings
    {
        public string SignInClientId { get; set; }
        public string TagManagerId { get; set; }
        public string MapsApiKey { get; set; }
        public string MyMapsId { get; set; }
        public string SignInClientSecret { get; set; }
    }

    public class FacebookSettings
    {
        public string ClientId { get; set; }
        public string SecretKey { get; set; }
        public string GetFacebookPageUrl { get; set; }
    }

    public class TwilioSettings
    {
        public string AccountSid { get; set; }
        public string AuthToken { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class LocalizationSettings
    {
        /// <summary>
        /// Initialized to an empty ConfigurationFilter, so readers need no null check unless
        /// something assigns null.
        /// </summary>
        public ConfigurationFilter Filters { get; set; } = new ConfigurationFilter();

        /// <summary>
        /// A hard-coded list of Culture ids to allow in the app.  These will only be allowed if they have at least one current translation available.
        /// </summary>
        public List<string> AllowedUICultures { get; set; } = new List<string>();
    }


    public class NewSubscriberSettings
    {
        /// <summary>
        /// Defaults to 30 when configuration does not set it.
        /// </summary>
        public int TrialDays { get; set; } = 30;
        /// <summary>
        /// Has no initializer, so it stays null unless configuration supplies it.
        /// </summary>
        public List<SubscribersDefault> SubscribersDefaults { get; set; }
        public int DefaultRoleId { get; set; }
        public int GroupLocation { get; set; }

        public string TrialOffer { get; set; }
        /// <summary>
        /// Starts as an empty ConfigurationFilter, so it is non-null even when configuration omits
        /// it.
        /// </summary>
        public ConfigurationFilter Filters { get; set; } = new ConfigurationFilter();
    }

    public class SubscribersDefault
    {
        public int LanguageID { get; set; }
        public int GroupID { get; set; }
    }

    public class YoutubeSettings
    {
        public string ApiKey { get; set; }
    }

    public class WeatherSettings
    {
        public string WeatherApiUrl { get; set; }
    
        /// <summary>
        /// Optional - if set up will use this internal url for endpoints
        /// </summary>
        public string WeatherApiInternalUrl { get; set; }

        /// <summary>
        /// Optional - required if WeatherApiInternalUrl is set when overriding the host header
        /// </summary>
        public string WeatherApiInternalHost { get; set; }
    }

    public class IdentitySettings
    {
        public string Authority { get; set; }
        public string AccessTokenUrl { get; set; }
        public string ApplicationSecret { get; set; }
    }

    public class AppleSettings
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class MicrosoftLoginSettings
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }

    public class VimeoSettings
    {
        public string AccessToken { get; set; }
    }
}
