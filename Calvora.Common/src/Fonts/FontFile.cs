/*
 * Entity describing a stored font file: its name, hash, style, family, type and URL, plus an
 * extension derived from the type.
 */
using System.ComponentModel.DataAnnotations;

namespace Calvora.Common.Fonts
{
    [CopyRestrictions(CopyRestriction.ExportOnly, MappingRestriction.NoRestriction)]
    public class FontFile : BaseEntity
    {
        public string FileName { get; set; }
        public string FileHash { get; set; }
        public string FileStyle { get; set; }
        public string FileFontFamily { get; set; }
        public string FileType { get; set; }
        public string FileUrl { get; set; }

        /// <summary>
        /// Matches FileType exactly and case-sensitively. "truetype" gives ".ttf" and "opentype"
        /// gives ".otf". Null, empty or any other value, such as "TrueType", gives ".bin".
        /// </summary>
        public string FileExtension
        {
            get
            {
                if (!string.IsNullOrEmpty(FileType))
                {
                    string fileType = FileType;
                    string option = fileType;

                    if (option != null)
                    {
                        if (option == "truetype")
                        {
                            return ".ttf";
                        }
                        if (option == "opentype")
                        {
                            return ".otf";
                        }
                    }
                }
                return ".bin";
            }
        }
    }
}
