/*
 * Reads a font's family and style names from a seekable TrueType/OpenType stream. For a collection
 * it jumps to the first font, then scans the table directory for the name table, walks its records
 * for name IDs 1 and 2, decodes them, normalizes the style and returns both in a FontFileInfo.
 * Offsets are sought from the stream's beginning, so the stream must start at the font data. A
 * missing name table or an empty collection gives null fields.
 */
namespace Calvora.EvtaVel.BusinessLayer.Fonts
{
    public class FontFileInfoProvider : IFontFileInfoProvider
    {
        private const ushort NameIdFontFamily = 1;
        private const ushort NameIdFontSubfamily = 2;

        public FontFileInfo GetFontFileInfo(System.IO.Stream stream)
        {
            string name = null;
            string style = null;

            // leaveOpen keeps the caller's stream usable after the reader is disposed; reads past
            // the end throw EndOfStreamException.
            using var reader = new System.IO.BinaryReader(stream, System.Text.Encoding.UTF8, leaveOpen: true);

            //Handle TTC  Header
            if (ReadUInt32BE(reader) == 0x74746366)// tag 'ttcf'
            {
                reader.ReadBytes(4); // version
                var numFonts = ReadUInt32BE(reader);
                if (numFonts == 0)
                    return new FontFileInfo(null, null);
                var firstFontOffset = ReadUInt32BE(reader);
                stream.Seek(firstFontOffset, System.IO.SeekOrigin.Begin);
                // A plain font has already consumed its 4-byte version in the tag check above, so
                // this skip leaves both paths positioned at numTables.
                ReadUInt32BE(reader);//skip version in font file header
            }

            var numTables = ReadUInt16BE(reader);
            // Skips searchRange, entrySelector and rangeShift.
            reader.ReadBytes(6);//skip font file header
            uint nameOffset = 0;

            for (int i = 0; i < numTables; i++)
            {
                // Each table record is 16 bytes; only the offset of the first 'name' entry is
                // kept.
                uint tag = ReadUInt32BE(reader);//Tag
                ReadUInt32BE(reader);//checksum
                uint offset = ReadUInt32BE(reader);
                ReadUInt32BE(reader);//Length (not Used)

                if (tag == 0x6E616D65)//tag 'name'
                {
                    nameOffset = offset;
                    break;
                }
            }

            if (nameOffset == 0)
                return new FontFileInfo(null, null);

            stream.Seek(nameOffset, System.IO.SeekOrigin.Begin);
            ReadUInt16BE(reader);//format
            var count = ReadUInt16BE(reader);
            var storageOffset = ReadUInt16BE(reader);
            // The storage offset is relative to the name table start, e.g. a table at 400 with
            // storageOffset 30 puts strings at 430, and each record offset adds to that.
            long stringStorageStart = nameOffset + storageOffset;

            for (int i = 0; i < count; i++)
            {
                ushort platformId = ReadUInt16BE(reader);
                ushort encodingId = ReadUInt16BE(reader);
                ushort languageId = ReadUInt16BE(reader);
                ushort nameId = ReadUInt16BE(reader);
                ushort length = ReadUInt16BE(reader);
                ushort recordOffset = ReadUInt16BE(reader);

                if (nameId != NameIdFontFamily && nameId != NameIdFontSubfamily)
                    continue;

                bool isWindowsUnicode = platformId == 3 && encodingId == 1;
                bool isMac = platformId == 1 && encodingId == 0;

                if (!isWindowsUnicode && !isMac)
                    continue;

                // Restores the position so the next loop pass reads the following 12-byte record.
                long saved = stream.Position;
                stream.Seek(stringStorageStart + recordOffset, System.IO.SeekOrigin.Begin);
                byte[] raw = reader.ReadBytes(length);
                stream.Seek(saved, System.IO.SeekOrigin.Begin);

                // Windows strings are UTF-16 big-endian; Mac strings are decoded one byte per
                // character.
                string value = isWindowsUnicode
                    ? System.Text.Encoding.BigEndianUnicode.GetString(raw)
                    : System.Text.Encoding.Latin1.GetString(raw);

                // A Windows en-US record always overwrites; any other only fills an empty slot, so
                // a Mac "Arial" read first is replaced by a later Windows en-US one.
                if (nameId == NameIdFontFamily)
                {
                    // Prefer Windows English US (0x0409) over other encodings
                    if (isWindowsUnicode && languageId == 0x0409)
                        name = value;
                    else if (name == null)
                        name = value;
                }
                else // NameIdFontSubfamily
                {
                    if (isWindowsUnicode && languageId == 0x0409)
                        style = value;
                    else if (style == null)
                        style = value;
                }
            }

            var normalizedStyle = NormalizeStyle(style);

            return new FontFileInfo(name, normalizedStyle);
        }

        // -------------------------
        // Style normalization
        // -------------------------
        private static string NormalizeStyle(string raw)
        {
            // Merges bold-italic spellings into "Bold Italic"; other values come back trimmed, and
            // null stays null.
            return raw?.Trim() switch
            {
                null => null,
                "Regular" => "Regular",
                "Bold" => "Bold",
                "Italic" => "Italic",
                "Bold Italic" or "BoldItalic" or "Bold Oblique" => "Bold Italic",
                _ => raw.Trim()
            };
        }

        // -------------------------
        // Big-endian reads
        // -------------------------
        private static uint ReadUInt32BE(System.IO.BinaryReader r)
        {
            // Assembles the most significant byte first, e.g. bytes 00 01 00 00 give 0x00010000.
            return ((uint)r.ReadByte() << 24) | ((uint)r.ReadByte() << 16) |
                   ((uint)r.ReadByte() << 8) | r.ReadByte();
        }

        private static ushort ReadUInt16BE(System.IO.BinaryReader r)
        {
            return (ushort)((r.ReadByte() << 8) | r.ReadByte());
        }
    }
}
