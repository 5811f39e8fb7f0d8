/*
 * A web page clip that stores a required URL of up to 500 characters plus address-validation
 * settings. These settings are: whether to validate the main address, the interval and timeout for
 * that check, and whether extra URLs held in a single string are validated. It implements
 * IWebComponentSharedConfigurations.
 */
using Calvora.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Security.Cryptography;
using Calvora.EvtaVel.Components;
using System.ComponentModel.DataAnnotations;

namespace Calvora.EvtaVel.Playlist.Clips
{
    [ClipType(PlaylistClipType.WebPage)]
    public class WebPageClip : Clip, IWebComponentSharedConfigurations
    {
        public static bool ValidateType(PlaylistClipType clipType, string? clipSubType = null) => clipType == PlaylistClipType.WebPage;
        public WebPageClip() : base(PlaylistClipType.WebPage)
        {
        }

        /// <summary>
        /// Url
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Common.Resources), ErrorMessageResourceName = nameof(Common.Resources.Validation_RequiredField))]
        [StringLength(500)]
        public string Url
        {
            get;
            set;
        }

        public bool MainAdressValidation
        {
            get;
            set;
        }
        /// <summary>
        /// Interval and timeout are plain integers; no unit or range is enforced on them here.
        /// </summary>
        public int ValidationInterval
        {
            get;
            set;
        }
        public int ValidationTimeout
        {
            get;
            set;
        }

        public bool ValidateExtraURLs
        {
            get;
            set;
        }

        public string ExtraUrls
        {
            get;
            set;
        }
    }
}
