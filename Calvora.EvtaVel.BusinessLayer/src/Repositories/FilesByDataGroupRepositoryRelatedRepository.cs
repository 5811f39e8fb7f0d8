/*
 * Lists the files that belong to a data group: given a group id, it returns every file record
 * whose DataGroupId matches. This is the reverse of the DataGroup parent link that FileRepository
 * reports for a file.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Microsoft.AspNetCore.Authorization;
using AutoMapper;

using Microsoft.EntityFrameworkCore;
using Calvora.EvtaVel.Files;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{

    public class FilesByDataGroupRepositoryRelatedRepository : BaseJalbeNorRelatedRepository<Calvora.Common.DataGroup, List<EvtaVel.Files.File>, EvtaVel.Files.File, DAL.Entities.File>
    {
        public FilesByDataGroupRepositoryRelatedRepository(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null)
          : base(context, authorizationService, mapper, updateNotifierService, logger)
        {

        }

        /// <summary>
        /// The identifier must be a boxed long. ToListAsync runs the query at once, and a group
        /// with no files yields an empty list.
        /// </summary>
        protected async override Task<IEnumerable<DAL.Entities.File>> _GetDatabaseEntitiesAsync(object identifier)
        {
            return await _context.Files.Where(f => f.DataGroupId == (long)identifier).ToListAsync().ConfigureAwait(false);
         
        }

    }
}
