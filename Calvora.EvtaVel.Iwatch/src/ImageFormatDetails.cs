/*
 * Groups an image format with quality and resize-percentage settings.
 */
namespace Calvora.EvtaVel.Iwatch
{
    public class ImageFormatDetails
    {
        public ImageFormat ImageFormat { get; set; }
        public int Quality { get; set; }
        public int ResizePercent { get; set; }
    }
}
