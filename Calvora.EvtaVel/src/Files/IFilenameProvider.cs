using System.Threading.Tasks;

namespace Calvora.EvtaVel.Files
{
    /// <summary>
    /// Resolves file ids to the file names the player uses.
    /// </summary>
    public interface IFilenameProvider
    {
        Task<string> GetFilenameByIdAsync(long id);

        string GetIplayerPath();
    }
}
