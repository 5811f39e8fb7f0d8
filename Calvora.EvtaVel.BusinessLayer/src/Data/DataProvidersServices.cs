/*
 * Business-layer service that reads, saves and deletes data provider configurations and their
 * configuration values. Most methods first check the caller's rights through the inherited access
 * checks, then pass the work to a repository picked by type from the repository provider, or query
 * the database context directly. Deleting a provider first removes, through the playlist service,
 * every playlist element that uses it. GetAvailableDataProviders merges data groups readable in
 * the caller's access graph with readable groups found under readable account groups, and returns
 * the mapped providers in them.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Hierarchy;
using Calvora.DAL.Entities;
using Calvora.DAL.Utils;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Playlists;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataProviderConfiguration = Calvora.EvtaVel.Data.DataProviderConfiguration;
using DataGroup = Calvora.Common.DataGroup;

namespace Calvora.EvtaVel.BusinessLayer.Data
{
    public class DataProvidersServices : EvvavioBaseServices
    {
        /// <summary>
        /// Playlist service used only by DeleteDataProvider to remove the clips that reference a
        /// provider.
        /// </summary>
        private readonly PlaylistServices _playlistServices;

        public DataProvidersServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper,
            PlaylistServices playlistServices)
            : base(context, authorizationService, mapper, null, null, repositoryProvider)
        {
            this._playlistServices = playlistServices;
        }


        public async Task<IEnumerable<DataProviderConfiguration>> GetDataProviderConfigurationInDataGroupAsync(long dataGroupId, bool validateAccess = true)
        {
            // Passing false skips the read check on the group, leaving access control to the
            // caller.
            if (validateAccess)
                await CheckAccessToEntityAsync(new DataGroup { Id = dataGroupId }, Operations.Read).ConfigureAwait(false);

            // The repository is looked up by the pair of group type and list type and queried by
            // group id; the as cast yields null if it returns any other type.
            return await _repositoryProvider.GetRepositoryRelated(typeof(DataGroup), typeof(List<DataProviderConfiguration>)).GetAsync(dataGroupId).ConfigureAwait(false) as IEnumerable<DataProviderConfiguration>;
        }

        public async Task<DataProviderConfiguration> GetDataProviderConfigurationByIdAsync(long dataProviderId)
        {
            // Access is checked against a stub that holds only the id, before any read.
            await CheckAccessToEntityAsync(new DataProviderConfiguration { Id = dataProviderId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(DataProviderConfiguration)).GetAsync(dataProviderId).ConfigureAwait(false) as DataProviderConfiguration;
        }

        /// <summary>
        /// Needs create-or-update rights on the provider and delete rights on each item in
        /// resourcesToDelete, and the repository then receives both.
        /// </summary>
        public async Task<SaveResult> SaveDataProviderConfigurationAsync(DataProviderConfiguration dataProvider, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            //Comprobar permisos de acceso entidad
            await CheckAccessToEntityAsync(dataProvider, Operations.CreateOrUpdate).ConfigureAwait(false);

            //COMPROBAR PERMISOS DE ENTIDADES RELACIONADAS QUE REALMENTE SE VAN A PERSISTIR
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            //Guardar
            return await _repositoryProvider.GetRepository(typeof(DataProviderConfiguration)).PersistAsync(dataProvider, resourcesToDelete).ConfigureAwait(false);
        }


        /// <summary>
        /// Clips are deleted one by one before the provider, so no playlist element still points at
        /// it when the repository removes the provider; only the provider's delete right is checked
        /// in this method.
        /// </summary>
        public async Task<DeleteResult> DeleteDataProvider(long dataProviderId)
        {
            //Comprobar permisos de acceso entidad
            await CheckAccessToEntityAsync(new DataProviderConfiguration { Id = dataProviderId }, Operations.Delete).ConfigureAwait(false);

            //Obtener clips con el proveedor
            var clipsQueryIdsInPlaylists = await _context.PlaylistElements.Where(c => c.DataProviderId == dataProviderId).Select(c => c.Id).ToListAsync().ConfigureAwait(false);

            //borrar clips
            foreach (var id in clipsQueryIdsInPlaylists)
            {
                await this._playlistServices.DeleteClipAsync(id).ConfigureAwait(false);
            }

            return await _repositoryProvider.GetRepository(typeof(DataProviderConfiguration)).DeleteAsync(new DataProviderConfiguration { Id = dataProviderId }).ConfigureAwait(false);
        }

        public async Task<bool> IsDataProviderInUseAsync(long dataProviderId)
        {
            // True only when a provider with this id exists and has at least one playlist element;
            // an unknown id gives false.
            return await _context.DataProviders.AnyAsync(d => d.Id == dataProviderId && d.PlaylistElements.Any()).ConfigureAwait(false);
        }


        /// <summary>
        /// Same flow as SaveDataProviderConfigurationAsync but demands the Update right instead of
        /// CreateOrUpdate.
        /// </summary>
        public async Task<SaveResult> UpdateDataProviderConfigurationAsync(DataProviderConfiguration dataProvider, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            //Comprobar permisos de acceso entidad
            await CheckAccessToEntityAsync(dataProvider, Operations.Update).ConfigureAwait(false);

            //COMPROBAR PERMISOS DE ENTIDADES RELACIONADAS QUE REALMENTE SE VAN A PERSISTIR
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            //Guardar
            return await _repositoryProvider.GetRepository(typeof(DataProviderConfiguration)).PersistAsync(dataProvider, resourcesToDelete).ConfigureAwait(false);
        }
        public async Task<DataProviderConfigurationValue> GetDataProviderConfigurationValueByIdAsync(long dataProviderConfigurationValueId)
        {
            await CheckAccessToEntityAsync(new DataProviderConfigurationValue { Id = dataProviderConfigurationValueId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(DataProviderConfigurationValue)).GetAsync(dataProviderConfigurationValueId).ConfigureAwait(false) as DataProviderConfigurationValue;
        }
        /// <summary>
        /// Same checks and persistence as the provider save, applied to a single configuration
        /// value through its own repository.
        /// </summary>
        public async Task<SaveResult> SaveDataProviderConfigurationValueAsync(DataProviderConfigurationValue dataProvider, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            //Comprobar permisos de acceso entidad
            await CheckAccessToEntityAsync(dataProvider, Operations.CreateOrUpdate).ConfigureAwait(false);

            //COMPROBAR PERMISOS DE ENTIDADES RELACIONADAS QUE REALMENTE SE VAN A PERSISTIR
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            //Guardar
            return await _repositoryProvider.GetRepository(typeof(DataProviderConfigurationValue)).PersistAsync(dataProvider, resourcesToDelete).ConfigureAwait(false);
        }

        public async Task<IEnumerable<DataProviderConfiguration>> GetAvailableDataProviders()
        {
            // Ids of account groups the caller can read, taken from the flattened access graph.
            var accessList = Identity.GetAccessGraph().FlatHierarchy.Where(e => e.NodeType == typeof(AccountGroup) && e.CanRead).Select(g => Convert.ToInt64(g.ObjectId));

            // All data groups of the dataproviders type in the hierarchy under those account
            // groups.
            IEnumerable<long> dataGroupsInAccount = (await DALUtils.GetDataGroupHierarchyByAccountGroups(_context, accessList, DataGroupType.dataproviders.ToString()).ConfigureAwait(false)).Select(g => g.Id);


            // Starts from the data groups readable directly in the access graph.
            List<long> dataGroupsList = Identity.GetAccessGraph().FlatHierarchy.Where(e => e.NodeType == typeof(DataGroup) && e.CanRead).Select(g => Convert.ToInt64(g.ObjectId)).ToList();

            foreach (var dbDataGroupId in dataGroupsInAccount)
            {
                // The Contains test short-circuits, so effective permission is computed only for
                // groups not yet listed; e.g. with direct groups {3} and hierarchy {3, 5}, group 3
                // is skipped and 5 is added only if its effective permission allows reading.
                if (!dataGroupsList.Contains(dbDataGroupId) && (await HierarchyUtils.GetEffectivePermissionForDataGroupAsync(_context, Identity.GetAccessGraph(), dbDataGroupId).ConfigureAwait(false)).CanRead)
                {
                    dataGroupsList.Add(dbDataGroupId);
                }
            }

            // Loads every provider whose data group is in the merged list; each is then mapped to
            // the business type.
            var availableDataProviders = await _context.DataProviders.Where(r => dataGroupsList.Contains(r.DataGroupId.Value)).ToListAsync().ConfigureAwait(false);

            List<DataProviderConfiguration> dataProviderConfigurations = new List<DataProviderConfiguration>();
            foreach(var dataProv in availableDataProviders)
            {
                dataProviderConfigurations.Add(this._mapper.Map<DataProviderConfiguration>(dataProv));
            }

            return dataProviderConfigurations;
        }
    }
}
