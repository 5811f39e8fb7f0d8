using System.Collections.Generic;
using System.Linq;

namespace Calvora.EvtaVel.Iplayer.XmlToJsonConverterUtil
{
    /// <summary>
    /// Name tables of XmlToJsonDefinitionConverter. Component and draw type names map to their
    /// ordinals in the converter's ComponentName and DrawTypeName enums, in that order.
    /// </summary>
    public static class ConverterTable
    {
        /// <summary>
        /// Element names to rename while reading the XML. The template elements already carry the
        /// names the converter reads once their first letter is upper-cased, so none is renamed.
        /// </summary>
        public static Dictionary<string, string> CreateConversionTable() => new Dictionary<string, string>();

        public static Dictionary<string, string> CreateComponentNameTable() => Ordinals("Canvas", "Background", "Media", "Text", "Clock", "Web", "Complex", "Timer", "Pager", "OnLoad", "Map", "Sound", "Input", "KeyBoard", "Form", "Checkbox", "Label", "Slider", "Thumbnails", "Dropdown", "ListChar", "OnClose", "Ticker", "OnMotion", "OnKeyPress", "Conditions");

        public static Dictionary<string, string> CreateDrawTypeNameTable() => Ordinals("DrawRect", "DrawRoundRect", "DrawEllipse", "DrawPath");

        /// <summary>
        /// Top-level entries that are not drawn objects: the layout reads them for its pages,
        /// zones and data sources.
        /// </summary>
        public static Dictionary<string, string> CreateComponentSkipTable() => new[] { "Definition", "AppStyle", "Pages", "Playlist", "Components" }.ToDictionary(n => n, n => n);

        private static Dictionary<string, string> Ordinals(params string[] names) => names.Select((name, i) => (name, i)).ToDictionary(p => p.name, p => p.i.ToString());
    }
}
