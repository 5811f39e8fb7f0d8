/*
 * Processes an input stream into a returned stream; the output stream is optional.
 */
namespace Calvora.EvtaVel.BusinessLayer.Scheduler.ExternalDataHandler
{
    internal interface IExternalDataProcessor
    {
        Task<Stream> ProcessAsync(Stream inputStream, Stream? outputStream = null);

    }
}
