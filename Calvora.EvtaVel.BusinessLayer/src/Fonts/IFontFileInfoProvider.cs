/*
 * Reads font file information from a stream of font data.
 */
using System.IO;

namespace Calvora.EvtaVel.BusinessLayer.Fonts
{
    public interface IFontFileInfoProvider
    {
        FontFileInfo GetFontFileInfo(Stream stream);
    }
}
