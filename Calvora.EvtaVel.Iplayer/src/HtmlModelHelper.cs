/*
 * Rewrites the fixed Kendo stylesheet and script tags in a model's HTML so their folder part
 * points to the given paths. Each known tag is found case-insensitively and replaced in place. The
 * search then resumes after the inserted text, so a new path that itself contains the tag text is
 * not matched again. An empty HTML string, or an empty path, leaves that group of tags unchanged.
 */
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.Iplayer
{
    public static class HtmlModelHelper
    {
        public static string ChangeKendoFilePath(string modelHtml, string KendoCssFilePath, string kendoScriptFilePath)
        {
            if (!string.IsNullOrEmpty(modelHtml) && !string.IsNullOrEmpty(KendoCssFilePath))
            {
                List<string> kendoLinkTags = new List<string>();
                kendoLinkTags.Add("<link rel=\"stylesheet\" href=\"styles/Kendo/kendo.common.min.css\" />");
                kendoLinkTags.Add("<link rel=\"stylesheet\" href=\"styles/Kendo/kendo.default.min.css\" />");
                kendoLinkTags.Add("<link rel=\"stylesheet\" href=\"styles/Kendo/kendo.default.mobile.min.css\" />");
                foreach (string link in kendoLinkTags)
                {
                    int index = modelHtml.IndexOf(link, StringComparison.InvariantCultureIgnoreCase);
                    while (index > -1)
                    {
                        modelHtml = modelHtml.Remove(index, link.Length);
                        // The path replaces the folder text directly, so it needs its own trailing
                        // slash: with "lib/css/", "styles/Kendo/kendo.common.min.css" becomes
                        // "lib/css/kendo.common.min.css". The matched text is replaced by the
                        // literal tag, so a match written in different case comes out in the
                        // literal's case.
                        modelHtml = modelHtml.Insert(index, link.Replace(@"styles/Kendo/", KendoCssFilePath));
                        // Searching from the end of the inserted tag, not from index, skips the
                        // text just written.
                        index = modelHtml.IndexOf(link, index + link.Replace(@"styles/Kendo/", KendoCssFilePath).Length, StringComparison.InvariantCultureIgnoreCase);
                    }

                }
            }

            if (!string.IsNullOrEmpty(modelHtml) && !string.IsNullOrEmpty(kendoScriptFilePath))
            {
                List<string> kendoScriptTags = new List<string>();
                kendoScriptTags.Add("<script src=\"js/Kendo/jquery.min.js\"></script>");
                kendoScriptTags.Add("<script src=\"js/Kendo/kendo.all.min.js\"></script>");
                foreach (string link in kendoScriptTags)
                {
                    int index = modelHtml.IndexOf(link, StringComparison.InvariantCultureIgnoreCase);
                    while (index > -1)
                    {
                        modelHtml = modelHtml.Remove(index, link.Length);
                        modelHtml = modelHtml.Insert(index, link.Replace(@"js/Kendo/", kendoScriptFilePath));
                        index = modelHtml.IndexOf(link, index + link.Replace(@"js/Kendo/", kendoScriptFilePath).Length, StringComparison.InvariantCultureIgnoreCase);
                    }
                }
            }
            return modelHtml;
        }
    }
}
