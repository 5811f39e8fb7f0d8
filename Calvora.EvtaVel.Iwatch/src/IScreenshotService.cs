/*
 * Captures the screen, or a region of it, as an image stream.
 */
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch;

public interface IScreenshotService
{
    Task<Stream> Capture(ImageFormatDetails format, Rectangle? position = null);
}
