/*
 * Pairs the two font format names, truetype and opentype, with their lowercase file extensions,
 * each including the leading dot.
 */
namespace Calvora.Common.Fonts
{
    public static class FontFileType
    {
        public const string TrueType = "truetype";
        public const string OpenType = "opentype";

        public const string TrueTypeExtension = ".ttf";
        public const string OpenTypeExtension = ".otf";
    }
}
