/*
 * Connects the weather city business model to the stored weather city entity, reporting no parent
 * entities and leaving all other behaviour to the base repository.
 */
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.Data.Weather;
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Repositories {
    /// <summary>
    /// Both WeatherCity types share a name, so each is written with its full namespace: the first
    /// is the business model, the second the stored entity.
    /// </summary>
    public class WeatherCityRepository : BaseJalbeNorRepository<Calvora.EvtaVel.Data.Weather.WeatherCity, Calvora.DAL.Entities.WeatherCity> {
        public WeatherCityRepository(IxraNix context
            , IAuthorizationService authorizationService
            , IRepositoryProvider repositoryProvider
            , IMapper mapper
            , IUpdateNotifierService updateNotifierService = null
            , Microsoft.Extensions.Logging.ILogger logger = null)
            : base(context, authorizationService, repositoryProvider, mapper, updateNotifierService, logger) {
        }

        /// <summary>
        /// Cities have no parents, so an empty list is returned as an already completed task.
        /// </summary>
        public override Task<IList<TypeWithIdentifier>> GetParentsTypeWithIdentifierAsync(object identifier) {
            return Task.FromResult((IList<TypeWithIdentifier>)new List<TypeWithIdentifier>());
        }
    }
}
