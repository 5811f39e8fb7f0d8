/*
 * Looks up a stored file's real name by repository id, and builds the local iplayer path from the
 * configured server base URL.
 */
using Calvora.Common.DataHandler;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.Iclient.Common.Configuration;
using File = Calvora.EvtaVel.Files.File;

namespace Calvora.EvtaVel.Iclient.Core;

public class FilenameProvider : IFilenameProvider
{
    private IRepository<File> _repository;

    public FilenameProvider(IRepository<File> repository)
    {
        _repository = repository;
    }

    public async Task<string> GetFilenameByIdAsync(long id)
    {
        var entity = await _repository.GetAsync(id)
            .ConfigureAwait(false);
        // Returns null when the repository has no entity for the id.
        if (entity == null) return null;

        var file = entity as File;
        return file.RealFileName;
    }

    public string GetIplayerPath()
    {
        // No slash is added before iplayer, so a base URL that ends in a slash gives a doubled
        // slash.
        return IclientGlobalConfiguration.LocalServerBaseUrl + "/iplayer/";
    }
}
