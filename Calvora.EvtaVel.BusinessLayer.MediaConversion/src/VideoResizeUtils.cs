/*
 * Computes a video output size. Dimensions larger than the box are scaled down by the tighter of
 * the two ratios and both sides are made even. Only if scaling or rounding changed something,
 * results just short of 1280x720, 1920x1080 or 3840x2160 are snapped to those sizes.
 */
using System.Drawing;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion;

public static class VideoResizeUtils
{
    public static System.Drawing.Size FitInSize(Size dimensions, int fixedWidth, int fixedHeight)
    {
        Size result = new();

        int width = dimensions.Width;
        int height = dimensions.Height;
        bool faulty = false;
        if (width > fixedWidth || height > fixedHeight)
        {
            faulty = true;
            double widthScale = (double)fixedWidth / width;
            double heightScale = (double)fixedHeight / height;
            double scale = Math.Min(widthScale, heightScale);

            // The casts truncate, so scaled sides round down and can land a pixel or two short of
            // the box.
            result.Width = (int)(width * scale);
            result.Height = (int)(height * scale);
        }
        else
        {
            result.Width = dimensions.Width;
            result.Height = dimensions.Height;
        }

        //Force even
        if (result.Width % 2 != 0)
        {
            faulty = true;
            result.Width--;
        }

        if (result.Height % 2 != 0)
        {
            faulty = true;
            result.Height--;
        }

        // Example: 1919x1080 in a 1920x1080 box is not scaled, but the odd width becomes 1918, so
        // the flag is set and the 1080 rule widens it back to 1920. These snaps can raise a side
        // by up to two pixels.
        if (faulty)
        {
            //Fix to actual scaling
            if (result.Width == 1280 && result.Height >= 718)
            {
                result.Height = 720;
            }

            if (result.Height == 720 && result.Width >= 1278)
            {
                result.Width = 1280;
            }

            if (result.Width == 1920 && result.Height >= 1078)
            {
                result.Height = 1080;
            }

            if (result.Height == 1080 && result.Width >= 1918)
            {
                result.Width = 1920;
            }

            if (result.Width == 3840 && result.Height >= 2158)
            {
                result.Height = 2160;
            }

            if (result.Height == 2160 && result.Width >= 3838)
            {
                result.Width = 3840;
            }
        }

        return result;
    }
}
