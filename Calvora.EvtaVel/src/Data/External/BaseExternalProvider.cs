/*
 * Abstract source of external data at a URI. Subclasses open the content as a stream, optionally
 * conditioned on a last update time or version, and report the current modification date and
 * version. SupportsIfModifiedSince tells callers whether conditional fetching applies. Every
 * GetUniqueFileName overload routes through one builder that turns a URI, request headers and data
 * type into a file name.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Data.External
{
    public abstract class BaseExternalProvider
    {
        public abstract bool SupportsIfModifiedSince { get; }

        public Uri Uri { get; set; }

        public string RequestHeaders { get; set; }

        public ExternalDataTypes ExternalDataType { get; set; }

        public string ContentType { get; set; }

        public DateTimeOffset? ModificationDate { get; set; }

        public string Version { get; set; }

        public BaseExternalProvider() { }

        public BaseExternalProvider(Uri uri)
        {
            Uri = uri;
        }

        public abstract Task<Stream> GetStreamAsync(DateTimeOffset? lastUpdate = null, string version = null);

        public abstract Task<(DateTimeOffset? ModificationDate, string version)> GetLastUpdateAsync();

        public virtual string GetUniqueFileName()
        {
            // Uses this instance's Uri, RequestHeaders and ExternalDataType, so changing any of
            // them changes the name.
            return _GetUniqueFileName(Uri, RequestHeaders, ExternalDataType);
        }

        public static string GetUniqueFileName(Uri uri)
        {
            // Without a data type, the extension is the URL path's own, or .bin.
            return _GetUniqueFileName(uri, null, null);
        }

        public static string GetUniqueFileName(Uri uri, ExternalDataTypes externalDataType)
        {
            return _GetUniqueFileName(uri, null, externalDataType);
        }

        public static string GetUniqueFileName(Uri uri, string requestHeaders, ExternalDataTypes externalDataType)
        {
            return _GetUniqueFileName(uri, requestHeaders, externalDataType);
        }

        /// <summary>
        /// Builds the cache file name from the scheme, the host, a 64-character uppercase hex
        /// SHA-256 of the path and query, the request headers with characters invalid in file names
        /// replaced by underscores, and an extension. A fragment does
        /// not affect it.
        /// </summary>
        private static string _GetUniqueFileName(Uri uri, string requestHeaders = null, ExternalDataTypes? externalDataType = null)
        {
            var PathHashSb = new StringBuilder();
            byte[] uriPathHash;
            using (var sha256 = SHA256.Create())
            {
                // Only PathAndQuery is hashed; scheme and host appear as plain text, so the same
                // path on two hosts gives distinct names.
                uriPathHash = sha256.ComputeHash(Encoding.UTF8.GetBytes(uri.PathAndQuery));
            }
            foreach (var b in uriPathHash)
            {
                PathHashSb.Append(b.ToString("X2"));
            }

            var uriPathHashString = PathHashSb.ToString();

            var extension = Path.GetExtension(uri.LocalPath);
            // A data type replaces the extension only when the URL path already has one. For
            // example, a path ending in data.txt with Csv gives .csv, an extensionless path with
            // Json still gives .bin, and types outside the switch keep the path's own extension.
            if (string.IsNullOrEmpty(extension))
            {
                extension = ".bin";
            }
            else if (externalDataType != null)
            {
                switch (externalDataType)
                {
                    case ExternalDataTypes.Csv:
                        extension = ".csv";
                        break;
                    case ExternalDataTypes.Excel:
                        extension = ".xlsx";
                        break;
                    case ExternalDataTypes.Json:
                        extension = ".json";
                        break;
                    case ExternalDataTypes.RSS:
                    case ExternalDataTypes.Xml:
                        extension = ".xml";
                        break;
                }
            }

            var headersPart = requestHeaders ?? string.Empty;
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                // Each invalid character becomes an underscore so the headers can sit inside a
                // file name.
                headersPart = headersPart.Replace(c, '_');
            }

            // The extension keeps its dot after the final underscore, and empty headers leave two
            // underscores in a row, as in https_host_HASH__.bin.
            return $"{uri.Scheme}_{uri.Host}_{uriPathHashString}_{headersPart}_{extension}";
        }
    }
}
