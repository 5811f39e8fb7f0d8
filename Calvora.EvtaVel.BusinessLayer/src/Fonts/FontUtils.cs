/*
 * Builds @font-face CSS for font families, and finds which of a given set of families a document
 * uses by returning their ids. GetFontsFromTemplateXml reads names from XML style and component
 * nodes. It also passes each value node's text to GetFontsFromHtmlStringAsync, which scans inline
 * style attributes. Both methods match names exactly against the given families and add each id
 * once, in order of first discovery.
 */
using AngleSharp.Html.Parser;
using Calvora.Common.Fonts;
using Calvora.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;

namespace Calvora.EvtaVel.BusinessLayer.Fonts
{
  public static class FontUtils
  {
    public static string GetCssForFontsList(IEnumerable<FontFamily> list, string baseUrl, string suffix = "")
    {
      StringBuilder cssStringBuilder = new StringBuilder();
      foreach (var fontFamily in list.Where(f => f.Members.Count > 0))
      {
        foreach (var member in fontFamily.Members)
        {
          cssStringBuilder.AppendLine("@font-face {");
          cssStringBuilder.AppendLine("font-family: '" + fontFamily.Name + "';");
          cssStringBuilder.AppendLine("font-style: " + member.FontStyle.Value.ToString() + ";");
          cssStringBuilder.AppendLine("font-weight: " + member.FontWeight.Value.ToString() + ";");
          cssStringBuilder.AppendLine("font-stretch: " + member.FontStretch.Value.ToString() + ";");
          string fileUrl = WebUtils.CombineUrl(baseUrl, member.FontFile.FileHash) + suffix;
          cssStringBuilder.AppendLine(string.Format("src: local('{0}'), url('{1}') format('{2}');", member.Name, fileUrl, member.FontFile.FileType));
          cssStringBuilder.AppendLine("}");
        }
      }
      return cssStringBuilder.ToString();
    }

    public static async Task<List<long>> GetFontsFromHtmlStringAsync(string html, List<FontFamily> fontsFamilies)
    {
      List<long> fonts = new List<long>();
      // A null html, a null family list or an empty family list returns an empty list.
      if (html != null && fontsFamilies != null && fontsFamilies.Count > 0)
      {
        // Any exception during parsing or matching is swallowed, and the ids found so far are
        // returned.
        try
        {
          // Lazily captures a declaration's value up to the next semicolon or the end of the
          // string: "font-family: 'Open Sans', Arial; color:red" captures "'Open Sans', Arial".
          string pattern = @"font-family\s*:\s*(.*?)(?:;|$)";
          Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);

          HtmlParser htmlParser = new HtmlParser();
          var document = await htmlParser.ParseDocumentAsync(html).ConfigureAwait(false);

          var elements = document.QuerySelectorAll("[style]").Select(e => e.Attributes.First(a => a.Name == "style"));
          foreach (var element in elements)
          {
            var matches = regex.Matches(element.Value);
            foreach (var match in matches)
            {
              // Strips quotes and splits on commas, which gives "Open Sans" and " Arial". Each
              // part is trimmed and compared case-sensitively with the family names.
              var fontName = ((Match)match).Groups[1].Value.Replace("'", "").Replace("\"", "").Split(',');
              for (int i = 0; i < fontName.Length; i++)
              {
                string elem = fontName[i];
                var fontFamily = fontsFamilies.Where(f => f.Name == elem.Trim()).FirstOrDefault();
                if (fontFamily != null && !fonts.Contains(fontFamily.Id))
                {
                  fonts.Add(fontFamily.Id);
                }
              }
            }
          }
        }
        catch (Exception)
        {
        }
      }
      return fonts;
    }
    public static async Task<List<long>> GetFontsFromTemplateXml(string definition, List<FontFamily> fontsFamilies)
    {
      List<long> fonts = new List<long>();
      // Uses the same guards as the HTML method, but malformed XML makes LoadXml throw to the
      // caller.
      if (definition != null && fontsFamilies != null && fontsFamilies.Count > 0)
      {
        List<string> fontFamilyNames = new List<string>();

        XmlDocument xml = new XmlDocument();
        xml.LoadXml(definition);
        XmlNode root = xml.DocumentElement;

        XmlNodeList nodes = root.SelectNodes("//style[contains(text(), 'fontFamily:')]");

        foreach (var node in nodes)
        {
          var el = (XmlElement)node;
          // Takes all text after the first "fontFamily:", untrimmed, as one name:
          // "fontFamily:Arial" yields "Arial".
          string fonStyle = el.InnerText.Substring(el.InnerText.IndexOf("fontFamily:") + ("fontFamily:".Length));
          if (!fontFamilyNames.Contains(fonStyle))
          {
            fontFamilyNames.Add(fonStyle);
          }
        }

        nodes = root.SelectNodes("//value");

        foreach (var node in nodes)
        {
          string html = ((XmlElement)node).InnerText;
          // Appends only ids not already collected, so ids found in the HTML keep the order in
          // which they were first seen.
          fonts = fonts.Concat((await GetFontsFromHtmlStringAsync(html, fontsFamilies).ConfigureAwait(false)).Where(f => !fonts.Contains(f))).ToList();
        }

        //fonts used in other components like dropdown, slider, listChar and pager
        nodes = root.SelectNodes("//dropdown/style/fontFamily|//dropdown/style/optionFontFamily|//slider/fontFamily|//listChar/style/fontFamily|//pager/fontFamily");

        foreach (var node in nodes)
        {
          var el = (XmlElement)node;
          string fonStyle = el.InnerText;
          if (!fontFamilyNames.Contains(fonStyle))
          {
            fontFamilyNames.Add(fonStyle);
          }
        }

        // Names from style and component nodes are resolved after the HTML ids, and names with no
        // matching family are skipped.
        foreach (string name in fontFamilyNames)
        {
          var fontFamily = fontsFamilies.Where(f => f.Name == name).FirstOrDefault();
          if (fontFamily != null && !fonts.Contains(fontFamily.Id))
          {
            fonts.Add(fontFamily.Id);
          }
        }
      }
      return fonts;
    }
  }
}
