using System.Text.RegularExpressions;
using System.Xml;

namespace Calvora.EvtaVel.BusinessLayer.Util;

public static class SvgUtils {

    /// <summary>
    /// Matches a quoted url reference in a fill value, such as url('#grad'). Word characters may
    /// sit between url and the parenthesis.
    /// </summary>
    static readonly Regex fillRegex = new Regex(@"url\w*\(\s*['""]\s*");

    public static XmlDocument SanitizeSvg(Stream stream) {

        XmlDocument doc = new();
        // With no resolver, Load does not fetch external DTDs or entities that the upload
        // references.
        doc.XmlResolver = null;
        doc.Load(stream);

        SanitizeSvg(doc);

        return doc;

    }

    /// <summary>
    /// Elements are removed first so the attribute pass does not walk subtrees that are already
    /// gone. Each pass matches on LocalName, so prefixed names are caught too.
    /// </summary>
    public static void SanitizeSvg(XmlDocument doc) {

        //<script></script> elements have no use in backgrounds; they present a direct security risk
        RemoveElementsByTagName("script");
        //<foreignobject></foreignobject> elements can embed HTML
        RemoveElementsByTagName("foreignobject");
        // The LocalName comparison is case-sensitive, so both spellings are needed.
        RemoveElementsByTagName("foreignObject");
        //Recursive <svg></svg> elements are not usable
        RemoveElementsByTagName("svg");

        //event handler attributes (onload, onclick, ...) lead to script execution
        SanitizeElement(doc);

        //a elements with hrefs can lead to script execution
        XmlNodeList anchors = doc.GetElementsByTagName("*");
        if (anchors != null) {
            // ToList takes a snapshot of the live node list before anything changes. Matching href
            // by LocalName also strips xlink:href.
            foreach (XmlNode anchor in anchors.Cast<XmlNode>().Where(n => n.LocalName == "a").ToList()) {
                if (anchor.Attributes != null) {
                    foreach (XmlAttribute attribute in anchor.Attributes.Cast<XmlAttribute>().Where(a => a.LocalName == "href").ToList()) {
                        anchor.Attributes.Remove(attribute);
                    }
                }
            }
        }      

        //animations that target href attributes can set script links
        XmlNodeList animations = doc.GetElementsByTagName("*");
        if (animations != null) {
            foreach (XmlNode animation in animations.Cast<XmlNode>().Where(n => n.LocalName == "set" || n.LocalName == "animate").ToList()) {
                string? targetAttribute = animation.Attributes?["attributeName"]?.Value;
                // EndsWith covers both href and xlink:href targets, ignoring case and surrounding
                // whitespace.
                if (targetAttribute != null && targetAttribute.Trim().EndsWith("href", StringComparison.OrdinalIgnoreCase)) {
                    animation.ParentNode?.RemoveChild(animation);
                }
            }
        }

        void RemoveElementsByTagName(string name) {
            // Only descendants of the root are searched, so the root svg element itself survives
            // the svg removal.
            XmlNodeList? elements = doc.DocumentElement?.GetElementsByTagName("*");
            if (elements != null) {
                foreach (XmlNode element in elements.Cast<XmlNode>().Where(e => e.LocalName == name).ToList()) {
                    element.ParentNode?.RemoveChild(element);
                }
            }
        }

        void RemoveAttributeByName(XmlNode element, string attributeName) {
            if (element.Attributes != null && element.Attributes[attributeName] != null) {
                element.Attributes.Remove(element.Attributes[attributeName]);
            }
        }

        /// <summary>
        /// Recursively strips event handler attributes and url-based fill attributes
        /// from the supplied element and its children
        /// </summary>

        void SanitizeElement(XmlNode element) {
            if (element.Attributes != null) {
                foreach (XmlAttribute attribute in element.Attributes.Cast<XmlAttribute>().ToList()) {
                    // Any attribute whose local name starts with "on", in any case, is dropped.
                    if (attribute.LocalName.StartsWith("on", StringComparison.OrdinalIgnoreCase)) {
                        element.Attributes.Remove(attribute);
                    }
                }
            }

            if (element.Attributes != null && element.Attributes["fill"] != null && fillRegex.IsMatch(element.Attributes["fill"].Value)) {
                RemoveAttributeByName(element, "fill");
            }
        
            // The recursion only removes attributes, so the live ChildNodes list is not disturbed.
            // Text and other nodes without attributes pass through the null checks.
            foreach (XmlNode childNode in element.ChildNodes) {
                SanitizeElement(childNode);
            }
        }
    }

}
