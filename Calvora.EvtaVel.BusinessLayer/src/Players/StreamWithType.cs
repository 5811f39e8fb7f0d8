using System;

namespace Calvora.EvtaVel.BusinessLayer
{
    /// <summary>
    /// A stored file's open stream with what the caller needs to serve it; the caller disposes the stream.
    /// </summary>
    public class StreamWithType
    {
        public Stream Stream { get; set; }

        public string ContentType { get; set; }

        public string Filename { get; set; }

        public Calvora.EvtaVel.Files.FileExtension FileExtension { get; set; }

        public DateTimeOffset? LastModified { get; set; }
    }
}
