/*
 * Declares contracts for image work: converting or cropping an image from one stream into another
 * in a named format, and updating a File's details from a stream.
 */
using Calvora.EvtaVel.Files;
using System.IO;
using System.Threading.Tasks;
using File = Calvora.EvtaVel.Files.File;

namespace Calvora.EvtaVel.BusinessLayer.MediaConversion
{
    public interface IImageConverter
    {
        Task<(int width, int height)> ConvertFileAsync(Stream stream, Stream outputStream, string format, int width = 0, int height = 0, int quality = 100);

        Task CropFileAsync(Stream stream, Stream outputStream, string format, int x, int y, int width, int height, int quality = 100);

        Task UpdateFileInfoAsync(File file, Stream stream);
    }

    /// <summary>
    /// Adds one member to the image contract, which queues conversion for a whole FileGroup instead
    /// of working on a stream pair.
    /// </summary>
    public interface IImageConverterWithQueue : IImageConverter
    {
        Task QueueConversionOfFileGroupAsync(FileGroup fileGroup);
    }
}
