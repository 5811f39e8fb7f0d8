/*
 * Holds a font's full family name and style, and derives a base name by removing the style text,
 * e.g. "Arial Bold" with style "Bold" gives "Arial".
 */
namespace Calvora.EvtaVel.BusinessLayer.Fonts
{
    public class FontFileInfo(string name, string style)
    {
        public string Name
        {
            get
            {
                if (FullName == null)
                    return null;
                if (string.IsNullOrEmpty(Style))
                    return FullName;
                return FullName.Replace(Style, "").Trim();
            }
        }
        public string FullName { get; set; } = name;
        public string Style { get; set; } = style;
    }
}
