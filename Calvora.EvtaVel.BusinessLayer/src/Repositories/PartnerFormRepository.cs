/*
 * Binds the common PartnerForm model to the PartnerForm database entity through the base
 * repository and treats partner forms as having no parent.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories
{
    public class PartnerFormRepository : BaseJalbeNorRepository<Calvora.Common.PartnerForm,DAL.Entities.PartnerForm>
    {
        public PartnerFormRepository(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper, IUpdateNotifierService updateNotifierService = null, ILogger logger = null) : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger)
        {
        }
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier)
        {
            // Returns an empty, already completed list for every identifier, so no parent entity
            // is ever reported for a partner form.
            return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>());
        }
    }
}
