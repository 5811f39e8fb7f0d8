/*
 * External provider that reads a local file, named by the base provider's Uri. It has no
 * conditional fetch, and it reports the file's last write time as its modification date.
 */
using Calvora.EvtaVel.Data;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    public class FileProvider : BaseExternalProvider
    {
        public FileProvider() : base()
        {
        }

        public override bool SupportsIfModifiedSince => false;

        /// <summary>
        /// The version part of the result is always null.
        /// </summary>
        public override Task<(DateTimeOffset? ModificationDate, string version)> GetLastUpdateAsync()
        {
            return Task.FromResult<(DateTimeOffset? lastUpdate, string version)>((new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(Uri.LocalPath)), null));
        }

        /// <summary>
        /// Both parameters are ignored and the whole file is opened. Open failures are wrapped in
        /// DataNotAvailableException, and the caller must dispose the returned stream.
        /// </summary>
        public override Task<Stream> GetStreamAsync(DateTimeOffset? lastUpdate = null, string version = null)
        {
            try
            {
                return Task.FromResult<Stream>(System.IO.File.OpenRead(Uri.LocalPath));
            }
            catch (Exception e)
            {
                throw new DataNotAvailableException("An exception occured trying to open " + Uri.LocalPath, e);
            }
        }
    }
}
