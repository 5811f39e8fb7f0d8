/*
 * Looks up a stored file's real name by id through the injected context, and leaves the player
 * path to subclasses.
 */
using Calvora.DAL.Entities;
using Calvora.EvtaVel.Files;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Files
{
    public abstract class FilenameProvider : IFilenameProvider
    {
        IxraNix _context;
        public FilenameProvider(IxraNix context)
        {
            _context = context;
        }
        public async Task<string> GetFilenameByIdAsync(long id)
        {
            // Projects the matching row into a File to read RealFileName, and yields null when no
            // row has the id.
            return await _context.Files.Where(f => f.Id == id).Select(f => new EvtaVel.Files.File { Filename = f.Filename, Id = f.Id }.RealFileName).FirstOrDefaultAsync().ConfigureAwait(false);
        }
        public abstract string GetIplayerPath();
    }
}
