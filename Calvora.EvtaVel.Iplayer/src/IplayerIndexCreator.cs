/*
 * Builds the player's complete HTML start page as one string. The head holds the viewport, charset
 * and Content-Security-Policy meta tags, links to the listed stylesheets and empty style elements.
 * The body has fixed markup and then script tags in load order. Library scripts come first, then
 * the config script, then inline assignments to _iplayerConfig, which that config script must
 * define. The connection, player, definition and data scripts come last.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Calvora.EvtaVel.Iplayer
{
    public static class IplayerIndexCreator
    {
        /// <summary>
        /// Relative to stylesBasePath, linked in this order.
        /// </summary>
        private static List<string> StyleSheets = new List<string>()
        {
            "Iplayer/iplayer.css",
            "Iplayer/keyboard.css",
            "Iplayer/pretty-checkbox.min.css",
            "Leaflet/leaflet.css",
            "Leaflet/GarleVia.css",
            "Kendo/kendo.common.min.css",
            "Iplayer/nouislider.min.css",
            "Iplayer/slider.css",
            "Iplayer/dropdown.css",
            "PDF/pdf_viewer.css",
            "Swiper/swiper-bundle.min.css"
        };

        /// <summary>
        /// Written out as empty style elements carrying these ids.
        /// </summary>
        private static List<string> StyleSheetIds = new List<string>()
        {
            "themeColorClass",
            "iplayerFonts"
        };

        /// <summary>
        /// Relative to scriptsBasePath and loaded in list order. jQuery comes first because the
        /// keyboard plugin and Kendo listed after it depend on it.
        /// </summary>
        private static List<string> Scripts = new List<string>()
        {
            "jquery/jquery.min.js",
            "srcdoc-polyfill-1.0.0/srcdoc-polyfill.min.js",
            "URL-polyfill/url.js",
            "IScroll/iscroll-probe.js",
            "virtual-keyboard/jquery.keyboard.js",
            "Kendo/kendo.all.min.js",
            "KendoCustom/ListCharWidget.js",
            "Phidget22/phidget22.min.js",
            "Phidget22/sha256.min.js"
        };

        public static string Get(string iPlayerPath, 
            string iPlayerConfigPath, 
            string iPlayerConnectionPath,
            string definitionFilePath, 
            string dataFilePath, 
            string stylesBasePath,
            string scriptsBasePath, 
            string imagesBasePath,
            string apiHost,
            bool enableLog = false,
            long playerId = 0,
            long displayId = 0)
        {
            var definitionUri = new Uri(definitionFilePath);
            // Each base path gets a trailing slash so that plain concatenation works: "styles"
            // becomes "styles/" and yields "styles/Iplayer/iplayer.css". A null base path throws
            // here.
            if (!stylesBasePath.EndsWith("/"))
            {
                stylesBasePath += "/";
            }
            if (!scriptsBasePath.EndsWith("/"))
            {
                scriptsBasePath += "/";
            }
            if (!imagesBasePath.EndsWith("/"))
            {
                imagesBasePath += "/";
            }
            using (StringWriter resultBuffer = new StringWriter())
            {
                resultBuffer.WriteLine("<!DOCTYPE html>");
                resultBuffer.WriteLine("<html lang=\"en\">");
                resultBuffer.WriteLine("<head>");
                resultBuffer.WriteLine("<meta name=\"viewport\" content=\"height=device-height, width=device-width, initial-scale=1.0, minimum-scale=1.0, maximum-scale=1.0, user-scalable=no\" />");
                resultBuffer.WriteLine("<meta charset=\"utf-8\" />");
                resultBuffer.WriteLine($"<meta http-equiv=\"Content-Security-Policy\" content=\"default-src * data: blob:; img-src 'self' data: https: http: blob: {definitionUri.Scheme}://{definitionUri.Authority}; style-src * 'unsafe-inline'; script-src * 'unsafe-inline' 'unsafe-eval' blob:\">");
                resultBuffer.WriteLine("<title>CALVORA</title>");
                foreach (var css in StyleSheets)
                {
                    resultBuffer.WriteLine("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + stylesBasePath + css + "\">");
                }
                foreach (var styleId in StyleSheetIds)
                {
                    resultBuffer.WriteLine("<style id=\"" + styleId + "\"></style>");
                }
                resultBuffer.WriteLine("</head>");
                resultBuffer.WriteLine("<body class=\"iclientBody\">");
                resultBuffer.WriteLine(@"
    <div id=""forfullscreen"">
        <div id=""resize"">
            <div id=""iplayer"">
                <div id=""iplayerLoadingScreen"" class=""loaderMask"" style=""display:none; pointer-events:auto;"">
                    <div id=""iplayerLoadingScreenLoader"" class=""loader""></div>
                </div>
            </div>
        </div>
    </div>

    <div id=""loadingVisual"" class=""iPlayerOverlayScreen"">
        <div id=""loaderEvtaVelLogo"">
            <img src=""" + imagesBasePath + @"EvtaVel-logo.svg"" alt=""EvtaVel"" class=""EvtaVelLogo"" />
        </div>
        <div class=""iplayerLoadingWrapper"">
            <div class=""mainText"" data-translate=""starting"" id=""iplayerLoadingNotification"">Starting EvtaVel</div>
            <div style=""position: relative;"">
                <div class=""iplayerLoaderSpinner"">
                </div>
                <span class=""iplayerPercent"" data-translate=""loading"">Loading...</span>
            </div>
        </div>
    </div>

    <div id=""iplayerVisualConsole"">
        <div id=""iplayerVisualConsoleHeader""></div>
        <div id=""iplayerVisualConsoleLogs""></div>
    </div>
    <div id=""modalLoading"">
        <div class=""loader""></div>
    </div>
    <div id=""maxSessionDurationReached"">
        <span>*01</span>
    </div>
    <div id=""iplayerLoadingState""></div>");

                foreach (var script in Scripts)
                {
                    resultBuffer.WriteLine("<script src=\"" + scriptsBasePath + script + "\"></script>");
                }
                // The config script must load before the next inline script, which adds ApiConfig
                // to the _iplayerConfig object it defines.
                resultBuffer.WriteLine("<script src=\"" + iPlayerConfigPath + "\"></script>");
                resultBuffer.WriteLine("<script> _iplayerConfig.ApiConfig = {};");
                resultBuffer.WriteLine("_iplayerConfig.ApiConfig.ApiURL =\"" + apiHost + "\";");
                resultBuffer.WriteLine("</script>");
                // bool.ToString gives "True" or "False", so it is lowercased to a JavaScript
                // literal.
                resultBuffer.WriteLine("<script> _iplayerConfig.EnableLog = " + enableLog.ToString().ToLower() + "; </script>");
                // With the default of 0, the id is omitted. When written, it is a quoted string,
                // not a number.
                if (displayId > 0)
                {
                    resultBuffer.WriteLine($"<script> _iplayerConfig.DisplayId =\"{displayId}\"; </script>");
                }
                if (playerId > 0)
                {
                    resultBuffer.WriteLine($"<script> _iplayerConfig.PlayerId =\"{playerId}\"; </script>");
                }
                resultBuffer.WriteLine("<script src=\"" + iPlayerConnectionPath + "\"></script>");
                resultBuffer.WriteLine("<script src=\"" + iPlayerPath + "\"></script>");
                // The definition and data files load as plain scripts, after the player script.
                resultBuffer.WriteLine("<script src=\"" + definitionFilePath + "\"></script>");
                resultBuffer.WriteLine("<script src=\"" + dataFilePath + "\"></script>");
                resultBuffer.WriteLine("</body>");
                resultBuffer.WriteLine("</html>");
                return resultBuffer.ToString();
            }
        }
    }
}
