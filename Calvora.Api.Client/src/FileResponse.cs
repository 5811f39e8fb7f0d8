using System;
using System.IO;

namespace Calvora.Api.Client
{
    /// <summary>A binary answer; disposing it releases the HTTP response.</summary>
    public class FileResponse : IDisposable
    {
        private readonly IDisposable _response;

        public FileResponse(int statusCode, Stream stream, IDisposable response)
        {
            StatusCode = statusCode;
            Stream = stream;
            _response = response;
        }

        public int StatusCode { get; }

        public Stream Stream { get; }

        public void Dispose()
        {
            Stream?.Dispose();
            _response?.Dispose();
        }
    }

    /// <summary>A file sent as one part of a multipart form.</summary>
    public class FileParameter
    {
        public FileParameter(Stream data)
        {
            Data = data;
        }

        public Stream Data { get; }
    }

    /// <summary>An answer with a status the call does not expect (403, 404, 410 deleted, 422, 206, 5xx, ...).</summary>
    public class CalvoraApiException : Exception
    {
        public CalvoraApiException(string message, int statusCode, string response)
            : base(message + (string.IsNullOrEmpty(response) ? "" : "\n" + response))
        {
            StatusCode = statusCode;
        }

        public int StatusCode { get; }
    }
}
