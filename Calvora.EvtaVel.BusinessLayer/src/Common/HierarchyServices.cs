using AutoMapper;

using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Hierarchy;
using Calvora.DAL.Entities;
using Calvora.EvtaVel;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Util;
using Calvora.EvtaVel.BusinessLayer.Licences;
using Calvora.EvtaVel.Products;
using Calvora.EvtaVel.Template;
using Calvora.EvtaVel.Utils.Hierarchy;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Calvora.EvtaVel.BusinessLayer.Templates;
using DataGroup = Calvora.Common.DataGroup;
using DalDataGroup = Calvora.DAL.Entities.DataGroup;
using EntityState = Calvora.Common.EntityState;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    public class HierarchyServices : EvvavioBaseServices
    {
        private readonly IServiceProvider serviceProvider;

        public HierarchyServices(IxraNix context, Microsoft.AspNetCore.Authorization.IAuthorizationService authorizationService, IMapper mapper, IRepositoryProvider repositoryProvider, IServiceProvider serviceProvider, Calvora.ServerFileStore.IFileStoreManager fileStoreManager = null, LicencesServices licencesServices = null)
            : base(context, authorizationService, mapper, null, fileStoreManager, repositoryProvider, null, null, licencesServices)
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Retrieves groups based on accountGroupId where the hierarchyDataEntityType is same as the dataGroupType.
        /// </summary>
        public async Task<List<DataGroup>> GetDataGroupsByAccountGroup(long accountGroupId, DataGroupType? groupType, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToAccountGroup(accountGroupId, Operations.Read).ConfigureAwait(false);
            }
            return await _GetDataGroupsByAccountGroup(accountGroupId, groupType).ConfigureAwait(false);
        }

        internal async Task<List<DataGroup>> _GetDataGroupsByAccountGroup(long accountGroupId, DataGroupType? groupType)
        {
            var usingNoTracking = _context.Datagroups.Where((dg) => dg.GroupAccountId == accountGroupId);
            if (groupType.HasValue)
            {
                usingNoTracking = usingNoTracking.Where((dg) => dg.GroupType == groupType.ToString());
            }

            var groups = new List<DataGroup>();
            var ids = await usingNoTracking.Select(g => g.Id).ToListAsync().ConfigureAwait(false);
            foreach (var id in ids)
            {
                var group = await _GetDataGroupById(id).ConfigureAwait(false);
                if (group != null)
                {
                    groups.Add(group);
                }
            }
            return groups;
        }

        /// <summary>
        /// Retrieve the main account group for the current identity
        /// </summary>
        /// <returns>Returns the main account group for the authenticated user</returns>
        public async Task<AccountGroup> GetMainAccountGroupAsync()
        {
            await CheckAccessToEntityAsync(new AccountGroup { Id = Identity.AccountGroupId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(AccountGroup)).GetAsync(Identity.AccountGroupId).ConfigureAwait(false) as AccountGroup;
        }

        /// <summary>
        /// Retrieve additional account groups for the current identity.
        /// Only the user identity has additional account groups.
        /// </summary>
        /// <returns>Returns the additional account group for the authenticated user</returns>
        public async Task<List<AccountGroup>> GetAdditionalGroupsAsync()
        {
            if (Identity is UserIdentity)
            {
                var graph = Identity.GetAccessGraph();
                return (await _context.LinkIUserGroupAccounts.AsNoTracking().Include(l => l.GroupAccount)
                    .Where(l => l.IuserId == (Identity as UserIdentity).Id)
                    .ToListAsync().ConfigureAwait(false)).Where(g => ((AccessObjectNode)graph.SearchById(g.GroupAccountId, typeof(AccountGroup)))?.CanWrite ?? false).Select(g => _mapper.Map<AccountGroup>(g.GroupAccount)).ToList();
            }
            else
            {
                // return empty list;
                return new List<AccountGroup>();
            }
        }

        /// <summary>
        /// Save an account group. 
        /// </summary>
        /// <param name="accountGroup">account group to save</param>
        /// <param name="resourcesToDelete">Referenced entities that need to be deleted.</param>
        /// <returns>Returns the save result.</returns>
        public async Task<SaveResult> SaveAccountGroupAsync(AccountGroup accountGroup, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(accountGroup, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(AccountGroup)).PersistAsync(accountGroup, resourcesToDelete, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes an account group.
        /// </summary>
        /// <param name="accountGroupId">Account group id to delete.</param>
        /// <returns>Returns the deleted result.</returns>
        public async Task<DeleteResult> DeleteAccountGroupAsync(long accountGroupId)
        {
            var group = new AccountGroup { Id = accountGroupId };
            await CheckAccessToEntityAsync(group, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(AccountGroup)).DeleteAsync(group).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieve an account group.
        /// </summary>
        /// <param name="accountGroupId">Account group id to retrieve data.</param>
        /// <returns>Returns the specified account groups.</returns>
        public async Task<AccountGroup> GetAccountGroupAsync(long accountGroupId, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);
            }
            return await _repositoryProvider.GetRepository(typeof(AccountGroup)).GetAsync(accountGroupId).ConfigureAwait(false) as AccountGroup;
        }

        /// <summary>
        /// Retrieve an account group.
        /// </summary>
        /// <param name="accountGroupId">Account group id to retrieve data.</param>
        /// <returns>Returns the specified account groups.</returns>
        public async Task<AccountGroup> GetAccountGroupIncludingDeletedAsync(long accountGroupId)
        {
            
            var dbAccountGroup = await _context.GroupAccounts.FirstOrDefaultAsync(g => g.Id == accountGroupId).ConfigureAwait(false);
            return _mapper.Map<AccountGroup>(dbAccountGroup);
        }

        /// <summary>
        /// Retrieve all the account groups in the account group id hierarchy.
        /// </summary>
        /// <param name="accountGroupId">Account group id to retrieve data.</param>
        /// <returns>Returns a list with the account groups in the account group id hierarchy.</returns>
        public async Task<IEnumerable<AccountGroup>> GetAccountGroupsInAccountGroupAsync(long accountGroupId)
        {
            await CheckAccessToEntityAsync(new AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(List<AccountGroup>)).GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<AccountGroup>;
        }

        /// <summary>
        /// Retrieve all the root data groups in the account group id hierarchy.
        /// </summary>
        /// <param name="accountGroupId">Account group id to retrieve data.</param>
        /// <returns>Returns a list with the data groups in the account group id hierarchy.</returns>
        public async Task<IEnumerable<DataGroup>> GetDataGroupsInAccountGroupAsync(long accountGroupId)
        {
            await CheckAccessToEntityAsync(new AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(List<DataGroup>)).GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<DataGroup>;
        }

        /// <summary>
        /// Retrieve the hierarchy for an account group.
        /// </summary>
        /// <param name="accountGroupId">Account group id to retrieve the flat hierarchy.</param>
        /// <returns>Returns the hierarchy for the account group.</returns>
        public async Task<IEnumerable<AccountGroup>> GetFlatHierarchyForGroupAsync(long accountGroupId)
        {
            var result = new List<AccountGroup>();
            long? groupId = accountGroupId;
            GroupAccount dbGroup;
            while (groupId != null)
            {
                dbGroup = await _context.GroupAccounts.Where(g => g.Id == groupId && g.Deleted == false).FirstOrDefaultAsync().ConfigureAwait(false);
                if (dbGroup == null)
                {
                    break;
                }
                result.Insert(0, _mapper.Map<AccountGroup>(dbGroup));
                groupId = dbGroup.ParentGroup;
            }
            return result;
        }

        /// <summary>
        /// Get a folder identifier by its name
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <param name="accountGroupId">Account group identifier</param>
        public async Task<long> GetFolderByName(string name, long accountGroupId)
        {
            await CheckAccessToEntityAsync(new AccountGroup { Id = accountGroupId }, Operations.Read).ConfigureAwait(false);
            var folder = await _context.Datagroups.Where(p => p.Name == name && p.GroupAccountId == accountGroupId).FirstOrDefaultAsync().ConfigureAwait(false);
            return folder != null ? folder.Id : 0;
        }

        public async Task<long> GetSubFolderByName(string name, long parentGroupId)
        {
            await CheckAccessToEntityAsync(new DataGroup { Id = parentGroupId }, Operations.Read).ConfigureAwait(false);
            var folder = await _context.Datagroups.Where(p => p.Name == name && p.ParentGroup == parentGroupId).FirstOrDefaultAsync().ConfigureAwait(false);
            return folder != null ? folder.Id : 0;
        }

        public async Task<long> CreateSubFolder(long folderId, string subFolderName, DataGroupType folderType = DataGroupType.files)
        {
            await CheckAccessToEntityAsync(new DataGroup { Id = folderId }, Operations.Create).ConfigureAwait(false);

            var dg = new DalDataGroup
            {
                ParentGroup = (int)folderId,
                GroupType = folderType.ToString(),
                LastUpdate = DateTimeOffset.Now,
                CreationDate = DateTimeOffset.Now,
                Name = subFolderName
            };
            _context.Datagroups.Add(dg);
            await _context.SaveChangesAsync().ConfigureAwait(false);

            return dg.Id;
        }

        /// <summary>
        /// Create a folder, if already exists it just returns the folder id.
        /// </summary>
        /// <returns>folder Id</returns>
        public async Task<long> CreateFolderForGroupAccount(int accountGroupId, string folderName, DataGroupType folderType = DataGroupType.files)
        {
            // No need for validation because this method creates folder in GroupAccount, ie, only possible to create folder if you are admin in groupAccount.

            if (!_context.Datagroups.Any(d => d.GroupAccountId == accountGroupId && d.Name == folderName && d.GroupType == folderType.ToString()))
            {
                var dg = new DalDataGroup
                {
                    ParentGroup = null,
                    GroupType = folderType.ToString(),
                    LastUpdate = DateTimeOffset.Now,
                    CreationDate = DateTimeOffset.Now,
                    Name = folderName,
                    GroupAccountId = accountGroupId
                };
                _context.Datagroups.Add(dg);
                await _context.SaveChangesAsync().ConfigureAwait(false);

                return dg.Id;
            }
            return 0;
        }

        /// <summary>
        /// Get all exported entities, but do not convert them to DAL.
        /// </summary>
        /// <param name="sourceGroupId">source group id</param>
        /// <param name="cancellationToken">cancellation token</param>
        public async Task<IList<IBaseEntity>> GetExportedEntitiesForAccountGroupAsync(long sourceGroupId, CancellationToken cancellationToken)
        {
            var copyOptions = new CopyOptions { IsExport = true };
            var fullSource = await GetAccountGroupAsync(sourceGroupId).ConfigureAwait(false);
            var copy = CommonUtils.ConvertParentToChild<AccountGroup, AccountGroupWithChildren>(_mapper, fullSource);
            copyOptions.SourceEntity = copy;

            copyOptions.MainAccountGroup = copy;
            await RetrieveAllEntitiesForCopyAsync(copyOptions, cancellationToken).ConfigureAwait(false);

            copyOptions.Shares.AddRange(copy.SpecialPermissions);

            copyOptions.AccountGroups = copyOptions.AllEntities.Where(e => typeof(AccountGroup).IsAssignableFrom(e.Entity.GetType())).ToDictionary(e => e.Key, e => e);
            copyOptions.DataGroups = copyOptions.AllEntities.Where(e => typeof(DataGroup).IsAssignableFrom(e.Entity.GetType())).ToList().ToDictionary(e => e.Key, e => e);


            copyOptions.BeingCopied.AddRange(copyOptions.AccountGroups.Values.Select(e => e.Entity));
            copyOptions.BeingCopied.AddRange(copyOptions.DataGroups.Values.Select(e => e.Entity));

            foreach (var group in copyOptions.AccountGroups)
            {

                var permissions = ((group.Value.Entity as AccountGroupWithChildren).SpecialPermissions).Where(s => s.ObjectType == ObjectPermissionsObjectType.FOLDER && copyOptions.DataGroups.ContainsKey(s.ObjectId)).ToList();
                foreach (var share in permissions)
                {
                    if (!copyOptions.SharesToPatch.TryGetValue((long)group.Key, out var _share))
                    {
                        _share = new List<AccountGroupObjectSpecialPermission>();
                        copyOptions.SharesToPatch.Add((long)group.Key, _share);
                    }
                    share.AccountGroupId = (long)group.Key;
                    _share.Add(share);
                    (group.Value.Entity as AccountGroupWithChildren).SpecialPermissions.Remove(share);
                    copyOptions.Shares.RemoveAll(s => s.Id == share.Id);
                }
            }
            return copyOptions.BeingCopied;
        }

        public async Task<CopyOptions> GetExportedEntitiesForTemplateAsync(long templateId, CancellationToken cancellationToken)
        {
            var copyOptions = new CopyOptions { IsExport = true };
            var template = await (serviceProvider.GetService(typeof(TemplatesServices)) as TemplatesServices).GetTemplateAsync(templateId, true).ConfigureAwait(false);

            copyOptions.SourceEntity = template;

            await RetrieveAllEntitiesForCopyAsync(copyOptions, cancellationToken).ConfigureAwait(false);

            copyOptions.BeingCopied.Add(template);

            return copyOptions;
        }

        public async Task<GroupCopyResult> CopyAccountGroupAsync(long sourceGroupId, long targetGroupId, string groupName, DateTimeOffset? expirationDate = null, EntitiesMapping mapping = null, bool includeSites = true, CancellationToken cancellationToken = default)
        {
            var copyOptions = new CopyOptions();
            try
            {
                copyOptions.Stopwatch.Start();
                var fullSource = await GetAccountGroupAsync(sourceGroupId).ConfigureAwait(false);
                var copy = CommonUtils.ConvertParentToChild<AccountGroup, AccountGroupWithChildren>(_mapper, fullSource);
                copyOptions.SourceEntity = copy;

                copyOptions.MainAccountGroup = copy;

                copyOptions.Mapping = mapping;

                if(includeSites == false)
                {
                    copyOptions.BlockedTypes = new List<Type>() { typeof(Calvora.EvtaVel.Products.Site) };
                }

                await RetrieveAllEntitiesForCopyAsync(copyOptions, cancellationToken).ConfigureAwait(false);
                var accountGroupsPath = (await HierarchyUtils.GetPathToAccountGroupAsync(_context, _mapper, targetGroupId).ConfigureAwait(false)).Select(g => g.Id).ToList();
                copyOptions.Shares = _mapper.Map<List<AccountGroupObjectSpecialPermission>>(await _context.GroupObjectSpecialPermissions.Where(s => accountGroupsPath.Contains(s.GroupAccountId) && s.AllDescendants == 1).ToListAsync().ConfigureAwait(false));
                copyOptions.Shares.AddRange(copy.SpecialPermissions);
                

                copyOptions.AccountGroups = copyOptions.AllEntities.Where(e => typeof(AccountGroup).IsAssignableFrom(e.Entity.GetType())).ToDictionary(e => e.Key, e => e);
                copyOptions.DataGroups = copyOptions.AllEntities.Where(e => typeof(DataGroup).IsAssignableFrom(e.Entity.GetType())).ToList().ToDictionary(e => e.Key, e => e);


                copyOptions.BeingCopied.AddRange(copyOptions.AccountGroups.Values.Select(e => e.Entity));
                copyOptions.BeingCopied.AddRange(copyOptions.DataGroups.Values.Select(e => e.Entity));

                foreach (var group in copyOptions.AccountGroups)
                {
                    var permissions = ((group.Value.Entity as AccountGroupWithChildren).SpecialPermissions).Where(s => s.ObjectType == ObjectPermissionsObjectType.FOLDER && copyOptions.DataGroups.ContainsKey(s.ObjectId)).ToList();
                    foreach (var share in permissions)
                    {
                        if (!copyOptions.SharesToPatch.TryGetValue((long)group.Key, out var _share))
                        {
                            _share = new List<AccountGroupObjectSpecialPermission>();
                            copyOptions.SharesToPatch.Add((long)group.Key, _share);
                        }
                        share.AccountGroupId = (long)group.Key;
                        _share.Add(share);

                        (group.Value.Entity as AccountGroupWithChildren).SpecialPermissions.Remove(share);
                        copyOptions.Shares.RemoveAll(s => s.Id == share.Id);
                    }
                }



                await PrepareEntityForCopyAsync(copyOptions).ConfigureAwait(false);

                copy.Id = 0;
                copy.EntityState = EntityState.Added;
                copy.ParentGroup = targetGroupId;
                copy.Name = groupName;
                if (expirationDate.HasValue)
                {
                    copy.ExpirationDate = expirationDate.Value;
                }

                // how long it took to collect all the data
                copyOptions.Benchmark.Add("ProcessingTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
                copyOptions.Stopwatch.Restart();



                var saveResult = await SaveAccountGroupAsync(copy).ConfigureAwait(false);
                if (saveResult.Result == SaveResultTypes.Failed)
                {
                    throw saveResult.Exception;
                }
                // how long it took to save
                copyOptions.Benchmark.Add("SaveTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
                copyOptions.Stopwatch.Restart();

                if (mapping != null)
                {
                    copyOptions.UpdateMapping();
                }


                await PatchesAfterCopyAsync(copyOptions, serviceProvider).ConfigureAwait(false);

           
                return new GroupCopyResult
                {
                    NewGroupId = copy.Id,
                    Copied = copyOptions.BeingCopied.Select(e => e.ToString()).ToList(),
                    Referenced = copyOptions.BeingReferenced.Select(e => e.ToString()).ToList(),
                    Ignored = copyOptions.Ignored.Select(e => e.ToString()).ToList(),
                    Benchmark = copyOptions.Benchmark,
                    Mapping = mapping
                };
            }
            finally
            {
                copyOptions.Stopwatch.Stop();
            }
        }

        /// <summary>
        /// Retrieves the licences from the specified group
        /// </summary>
        /// <param name="accountGroupId">accountGroupId</param>
        /// <returns>(<total,available>)</returns>
        public async Task<(Dictionary<LicenceTypes, int> total, Dictionary<LicenceTypes, int> available)> GetAvailableLicencesInGroup(long accountGroupId)
        {
            return await _licencesServices.GetAvailableLicencesTypesAsync(accountGroupId, 0).ConfigureAwait(false);
        }

        #region SpecialPermissions


        public async Task<List<EvvavioUserObjectSpecialPermission>> GetUserSpecialPermissionForUserAsync(long userId, ObjectPermissionsObjectType? objectType = null, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new EvvavioUser { Id = userId }, Operations.Read).ConfigureAwait(false);
            }
            var query = _context.UserObjectSpecialPermissions.Where(u => u.IuserId == userId);
            if (objectType.HasValue)
            {
                query = query.Where(u => u.ObjectType == (byte)objectType.Value);
            }
            var dbObjects = await query.ToListAsync().ConfigureAwait(false);
            var result = new List<EvvavioUserObjectSpecialPermission>();
            foreach (var dbObject in dbObjects)
            {
                result.Add(_mapper.Map<EvvavioUserObjectSpecialPermission>(dbObject));
            }
            return result;
        }

        public async Task<List<EvvavioUserObjectSpecialPermission>> GetUserSpecialPermissionForObjectAsync(ObjectPermissionsObjectType objectType, long objectId, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await ValidateAccessToSharingObjectAsync(objectType, objectId).ConfigureAwait(false);
            }
            var dbObjects = await _context.UserObjectSpecialPermissions.Where(u => u.ObjectId == objectId && u.ObjectType == (byte)objectType).ToListAsync().ConfigureAwait(false);
            var usersIds = dbObjects.Select(u => u.IuserId).Distinct().ToList();
            var usersNames = await _context.Iusers.Where(u => usersIds.Contains(u.Id)).ToDictionaryAsync(u => u.Id, u => u.UserName).ConfigureAwait(false);

            var result = new List<EvvavioUserObjectSpecialPermission>();

            foreach (var o in dbObjects)
            {
                var m = _mapper.Map<EvvavioUserObjectSpecialPermission>(o);
                if (usersNames.TryGetValue(o.IuserId, out var name))
                {
                    m.EvvavioUserName = name;
                }
                result.Add(m);
            }

            return result;
        }

        public async Task CopyUserSpecialPermissionForObjectAsync(ObjectPermissionsObjectType objectType, long objectId, long destinationId)
        {
            var dbObjects = await _context.UserObjectSpecialPermissions.Where(u => u.ObjectId == objectId && u.ObjectType == (byte)objectType).ToListAsync().ConfigureAwait(false);

            foreach (var dbObject in dbObjects)
            {
                dbObject.Id = 0;
                dbObject.EntityState = EntityState.Added;
                dbObject.ObjectId = destinationId;
            }


            _context.AddRange(dbObjects);
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }

        public async Task<List<AccountGroupObjectSpecialPermission>> GetAccountGroupSpecialPermissionForAccountGroupAsync(long groupId, ObjectPermissionsObjectType? objectType = null, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new AccountGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);
            }
            var query = _context.GroupObjectSpecialPermissions.Where(u => u.GroupAccountId == groupId);
            if (objectType.HasValue)
            {
                query = query.Where(u => u.ObjectType == (byte)objectType.Value);
            }
            var dbObjects = await query.ToListAsync().ConfigureAwait(false);
            var result = new List<AccountGroupObjectSpecialPermission>();
            foreach (var dbObject in dbObjects)
            {
                result.Add(_mapper.Map<AccountGroupObjectSpecialPermission>(dbObject));
            }
            return result;
        }

        public async Task<List<AccountGroupObjectSpecialPermission>> GetAccountGroupSpecialPermissionForObjectAsync(ObjectPermissionsObjectType objectType, long objectId, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await ValidateAccessToSharingObjectAsync(objectType, objectId).ConfigureAwait(false);
            }
            var dbObjects = await _context.GroupObjectSpecialPermissions.Where(u => u.ObjectId == objectId && u.ObjectType == (byte)objectType).ToListAsync().ConfigureAwait(false);
            var groupsIds = dbObjects.Select(u => u.GroupAccountId).Distinct().ToList();
            var groupsNames = await _context.GroupAccounts.Where(u => groupsIds.Contains(u.Id)).ToDictionaryAsync(u => u.Id, u => u.Name).ConfigureAwait(false);

            var result = new List<AccountGroupObjectSpecialPermission>();

            foreach (var o in dbObjects)
            {
                var m = _mapper.Map<AccountGroupObjectSpecialPermission>(o);
                if (groupsNames.TryGetValue(o.GroupAccountId, out var name))
                {
                    m.AccountGroupName = name;
                }
                result.Add(m);
            }

            return result;
        }

        /// <summary>
        /// Validations access to an object of type ObjectPermissionsObjectType with Id objectId.
        /// This method only throws an exception if the provided identity does not have permissions to modify the object.
        /// Thows exception if none of the conditions is verified.
        /// 
        /// </summary>
        /// <param name="objectType">Type of the object to sahre with users</param>
        /// <param name="objectId">Id of the object to share with users</param>
        private async Task ValidateAccessToSharingObjectAsync(ObjectPermissionsObjectType objectType, long objectId)
        {
            if (Activator.CreateInstance(AccessHierarchyUtils.ObjectPermissionsObjectTypeToAccessHierarchyType(objectType)) is IBaseEntity obj)
            {
                obj.SetIdentifier(objectId);
                await CheckAccessToEntityAsync(obj, Operations.Delete).ConfigureAwait(false);
            }

        }

        public async Task CopyAccountGroupSpecialPermissionForObjectAsync(ObjectPermissionsObjectType objectType, long objectId, long destinationId)
        {
            var dbObjects = await _context.GroupObjectSpecialPermissions.Where(u => u.ObjectId == objectId && u.ObjectType == (byte)objectType).ToListAsync().ConfigureAwait(false);

            foreach (var dbObject in dbObjects)
            {
                dbObject.Id = 0;
                dbObject.EntityState = EntityState.Added;
                dbObject.ObjectId = destinationId;
            }


            _context.AddRange(dbObjects);
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }


        public async Task<SaveResult> SaveAccountGroupSpecialPermissionForObjectAsync(List<AccountGroupObjectSpecialPermission> list)
        {

            foreach (var groupId in list.Select(l => l.AccountGroupId).Distinct())
            {
                await CheckAccessToEntityAsync(new AccountGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);
            }
            foreach (var (objectId, objectType) in list.Select(l => (l.ObjectId, l.ObjectType)).Distinct())
            {
                await ValidateAccessToSharingObjectAsync(objectType, objectId).ConfigureAwait(false);
            }

            var repo = _repositoryProvider.GetRepository(typeof(AccountGroupObjectSpecialPermission));
            repo.BeginBatch();

            foreach (var l in list)
            {
                await repo.PersistAsync(l).ConfigureAwait(false);
            }

            return await repo.EndBatch().ConfigureAwait(false);
        }



        public async Task<SaveResult> SaveUserSpecialPermissionForObjectAsync(List<EvvavioUserObjectSpecialPermission> list)
        {
            foreach (var groupId in list.Select(l => l.EvvavioUserId).Distinct())
            {
                await CheckAccessToEntityAsync(new EvvavioUser { Id = groupId }, Operations.Read).ConfigureAwait(false);
            }
            foreach (var (objectId, objectType) in list.Select(l => (l.ObjectId, l.ObjectType)).Distinct())
            {
                await ValidateAccessToSharingObjectAsync(objectType, objectId).ConfigureAwait(false);
            }

            var repo = _repositoryProvider.GetRepository(typeof(EvvavioUserObjectSpecialPermission));
            repo.BeginBatch();

            foreach (var l in list)
            {
                await repo.PersistAsync(l).ConfigureAwait(false);
            }

            return await repo.EndBatch().ConfigureAwait(false);
        }


        public async Task<SaveResult> DeleteAccountGroupSpecialPermissionForObjectAsync(List<AccountGroupObjectSpecialPermission> list)
        {
            foreach (var groupId in list.Select(l => l.AccountGroupId).Distinct())
            {
                await CheckAccessToEntityAsync(new AccountGroup { Id = groupId }, Operations.Read).ConfigureAwait(false);
            }

            var listIds = list.Select(l => l.Id).Distinct().ToList();
            var dbObjects = await _context.GroupObjectSpecialPermissions.Where(l => listIds.Contains(l.Id)).ToListAsync().ConfigureAwait(false);

            foreach (var (objectId, objectType) in dbObjects.Select(d => (d.ObjectId, d.ObjectType)).Distinct())
            {
                await ValidateAccessToSharingObjectAsync((ObjectPermissionsObjectType)objectType, objectId).ConfigureAwait(false);
            }

            var repo = _repositoryProvider.GetRepository(typeof(AccountGroupObjectSpecialPermission));
            repo.BeginBatch();

            foreach (var l in list)
            {
                await repo.DeleteAsync(l).ConfigureAwait(false);
            }

            return await repo.EndBatch().ConfigureAwait(false);
        }

        public async Task<SaveResult> DeleteUserSpecialPermissionForObjectAsync(List<EvvavioUserObjectSpecialPermission> list)
        {
            foreach (var userId in list.Select(l => l.EvvavioUserId).Distinct())
            {
                await CheckAccessToEntityAsync(new EvvavioUser { Id = userId }, Operations.Read).ConfigureAwait(false);
            }

            var listIds = list.Select(l => l.Id).Distinct().ToList();
            var dbObjects = await _context.UserObjectSpecialPermissions.Where(l => listIds.Contains(l.Id)).ToListAsync().ConfigureAwait(false);

            foreach (var (objectId, objectType) in dbObjects.Select(d => (d.ObjectId, d.ObjectType)).Distinct())
            {
                await ValidateAccessToSharingObjectAsync((ObjectPermissionsObjectType)objectType, objectId).ConfigureAwait(false);
            }

            var repo = _repositoryProvider.GetRepository(typeof(EvvavioUserObjectSpecialPermission));
            repo.BeginBatch();

            foreach (var l in list)
            {

                await repo.DeleteAsync(l).ConfigureAwait(false);
            }

            return await repo.EndBatch().ConfigureAwait(false);
        }
        #endregion

#if OTHER_VARIANT // another variant of this method, built on types this tree lacks (SuperUser, ForbiddenActionException, GroupAccount.BillingId); not compiled
        /// <summary>
        /// Find all account groups that are deleted. Used only in management.
        /// </summary>
        public async Task<List<AccountGroupWithChildren>> GetAllDeletedAccountGroupsAsync()
        {
            if (!(Identity is SuperUser))
            {
                throw new ForbiddenActionException(Identity);
            }

            return (await _context.GroupAccounts.AsNoTracking()
                    .Where(g => g.Deleted && g.BillingId != null)
            .ToListAsync()
            .ConfigureAwait(false))
            .Select(g => _mapper.Map<AccountGroupWithChildren>(g)).ToList();
        }
#endif
    }
}
