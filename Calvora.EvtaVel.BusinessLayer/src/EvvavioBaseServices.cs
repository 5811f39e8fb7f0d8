/*
 * Provides a base for business-layer services. It keeps the database context, the authorization
 * service, the mapper and optional helpers, plus the caller's identity set through AttachIdentity.
 * Authorization checks walk an entity's RelatedEntity and RelatedEntityList properties and recurse
 * into related objects. They share one list of already checked entities, so each object is checked
 * once per walk. Copying runs in order: RetrieveAllEntitiesForCopyAsync fills
 * CopyOptions.AllEntities with original identifiers, PrepareEntityForCopyAsync marks each entry as
 * copied, referenced or ignored and rewrites keys, and PatchesAfterCopyAsync uses the new
 * identifiers to fix files, shares, templates and maps.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.DAL.Utils;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Calvora.EvtaVel.BusinessLayer.Licences;
using Calvora.EvtaVel.BusinessLayer.RealEstate;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Directory;
using Calvora.EvtaVel.Data.Directory.Wayfinding;
using Calvora.EvtaVel.Data.Transport;
using Calvora.EvtaVel.Playlist.Clips;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.Utils.Hierarchy;
using Calvora.ServerFileStore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using EntityState = Calvora.Common.EntityState;
using DataProviderConfiguration = Calvora.EvtaVel.Data.DataProviderConfiguration;
using MessageClip = Calvora.EvtaVel.Playlist.Clips.MessageClip;
using TransportMessageCollection = Calvora.EvtaVel.Data.Transport.TransportMessageCollection;
using TransportMessageCollectionDisplayGroupCollection = Calvora.EvtaVel.Data.Transport.TransportMessageCollectionDisplayGroupCollection;

namespace Calvora.EvtaVel.BusinessLayer
{
    public abstract class EvvavioBaseServices : BaseServices
    {
        /// <summary>
        /// Null until AttachIdentity runs. The static access check throws
        /// InternalAuthorizationException on a null identity, but the data group methods read
        /// Identity.User directly, so a service must have an identity attached before any of them
        /// is called.
        /// </summary>
        public Identities.IEvvavioIdentity Identity { get; private set; }

        /// <summary>
        /// These are shared with derived services. _repositoryProvider and _mapper are not
        /// readonly, so a derived class can replace them after construction.
        /// </summary>
        protected readonly IxraNix _context;
        protected readonly IAuthorizationService _authorizationService;
        protected readonly IFileStoreManager _fileStoreManager;
        protected readonly HierarchyServices _hierarchyServices;
        protected IRepositoryProvider _repositoryProvider;
        protected IMapper _mapper;
        protected readonly System.Resources.ResourceManager _resourceManager;
        protected readonly ILogger _logger;
        protected readonly LicencesServices _licencesServices;
        /// <summary>
        /// Only the context, authorization service and mapper are always passed; the rest default
        /// to null and are stored as given. A service needs the file store manager before
        /// GetEvvavioFilesBaseUrls or PatchesAfterCopyAsync, and the repository provider before
        /// saving, deleting or copying.
        /// </summary>
        public EvvavioBaseServices(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, HierarchyServices hierarchyServices = null, IFileStoreManager fileStoreManager = null, IRepositoryProvider repositoryProvider = null, System.Resources.ResourceManager resourceManager = null, ILogger logger = null, LicencesServices licencesServices = null)
        {
            _context = context;
            _authorizationService = authorizationService;
            _fileStoreManager = fileStoreManager;
            _hierarchyServices = hierarchyServices;
            _repositoryProvider = repositoryProvider;
            _mapper = mapper;
            _resourceManager = resourceManager;
            _logger = logger;
            _licencesServices = licencesServices;
        }

        /// <summary>
        /// Public entry point that forwards to the virtual _AttachIdentity, so derived services can
        /// react to a new identity while callers keep one non-virtual method.
        /// </summary>
        public void AttachIdentity(Identities.IEvvavioIdentity identity)
        {
            _AttachIdentity(identity);
        }

        /// <summary>
        /// An override that skips this base call leaves Identity unchanged, and the access checks
        /// then run against the old identity or a null one.
        /// </summary>
        protected virtual void _AttachIdentity(Identities.IEvvavioIdentity identity)
        {
            this.Identity = identity;
        }

        #region helpers

        /// <summary>
        /// Asks the file store manager for the base URL of the Data container on every storage
        /// instance, keyed by the byte instance identifier.
        /// </summary>
        public async Task<Dictionary<byte, string>> GetEvvavioFilesBaseUrls()
        {
            return await _fileStoreManager.GetBaseUrlForAllInstances(FileStoreBaseContainersName.Data).ConfigureAwait(false);
        }

        #endregion

        #region aut

        /// <summary>
        /// Instance shortcut that fills the static overload with this service's context,
        /// authorization service, identity and repository provider; permissions are not ignored on
        /// this path.
        /// </summary>
        protected JalbeNorAuthorizationRequirement GetJalbeNorAuthorizationRequirement(Operations operation)
        {
            return GetJalbeNorAuthorizationRequirement(_context, _authorizationService, Identity, _repositoryProvider, operation);
        }

        /// <summary>
        /// Static so that callers without a service instance can build the requirement.
        /// ignorePermissions is passed through, and the recursive checks of related entities set it
        /// to true.
        /// </summary>
        public static JalbeNorAuthorizationRequirement GetJalbeNorAuthorizationRequirement(IxraNix context, IAuthorizationService authorizationService, Identities.IEvvavioIdentity identity, IRepositoryProvider repositoryProvider, Operations operation, bool ignorePermissions = false)
        {
            return new JalbeNorAuthorizationRequirement(repositoryProvider, context, authorizationService, identity, operation, ignorePermissions: ignorePermissions);
        }

        /// <summary>
        /// Instance wrapper. A null listOfChecked makes the static method start a new list, so
        /// related entities are checked afresh for each call.
        /// </summary>
        internal async Task CheckAccessToEntityAsync(IBaseEntity entity, Operations operation, List<IBaseEntity> listOfChecked = null, bool ignorePermissions = false)
        {
            await CheckAccessToEntityAsync(entity, operation, _context, _authorizationService, Identity, _repositoryProvider, listOfChecked, ignorePermissions).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a blank instance of entityType for each distinct identifier and checks it, so
        /// entityType needs a parameterless constructor and must implement IBaseEntity. All stubs
        /// share one listOfChecked, so related objects reached from one stub are not authorized
        /// again for the next. Whether a stub is authorized directly depends on the EntityState its
        /// constructor leaves.
        /// </summary>
        internal async Task CheckAccessToEntitiesAsync(IEnumerable<object> identifiers, Type entityType, Operations operation, List<IBaseEntity> listOfChecked = null)
        {
            if (listOfChecked == null) listOfChecked = new List<IBaseEntity>();
            foreach (var ident in identifiers.Distinct())
            {
                var e = Activator.CreateInstance(entityType) as IBaseEntity;
                e.SetIdentifier(ident);
                await CheckAccessToEntityAsync(e, operation, _context, _authorizationService, Identity, _repositoryProvider, listOfChecked).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Finds an already checked entity by type and identifier rather than by reference, so a
        /// navigation loaded as a different object still counts. The identifiers are compared with
        /// object.Equals on the boxed values, so the boxed types must match: a long 5 does not
        /// equal an int 5.
        /// </summary>
        private static IBaseEntity GetEntityInList(List<IBaseEntity> list, Type type, object identifier)
        {
            return list.FirstOrDefault(e => type.IsAssignableFrom(e.GetType()) && e.GetIdentifier().Equals(identifier));
        }

        /// <summary>
        /// Recursive core of authorization. First the identity must be present, then the
        /// all-permissions claim ends the check early, then an entity already in listOfChecked is
        /// skipped. Next the entity itself is authorized when it is not Unchanged, and for write
        /// operations its related entities are checked as well. Any refusal throws
        /// AuthorizationException and stops the walk, and entities checked before the refusal stay
        /// in the list.
        /// </summary>
        public static async Task CheckAccessToEntityAsync(IBaseEntity entity, Operations operation, IxraNix context, IAuthorizationService authorizationService, Identities.IEvvavioIdentity identity, IRepositoryProvider repositoryProvider, List<IBaseEntity> listOfChecked = null, bool ignorePermissions = false)
        {
            if (identity == null) throw new AuthorizationException.InternalAuthorizationException("Could not validate authorization because no identity was provided");
            // To check if he has all permissions
            if (identity.User?.Claims.FirstOrDefault(c => c.Value == "EVVAVIOAdmin.AllPermissions") != null) return;
            // The claim test above matches on the claim value alone, whatever the claim type. On a
            // match the method returns before anything is checked or added to listOfChecked.
            if (listOfChecked == null) listOfChecked = new List<IBaseEntity>();
            // Membership uses the list's Contains, so an entity is skipped only when the same
            // object, or one equal to it by Equals, was already checked.
            if (listOfChecked.Contains(entity)) return;
            // Properties are read through reflection on the runtime type, so derived entity
            // classes add their own related properties.
            var allProperties = entity.GetType().GetProperties();
            var relatedProps = allProperties.Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntity)));
            var relatedListProps = allProperties.Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntityList)));
            var entityHasPassedDirectValidation = false;
            // Unchanged entities get no direct authorization. They are only recorded, and for
            // write operations their related entities are still walked below.
            if (entity.EntityState != EntityState.Unchanged)
            {
                // Only the first property marked as a Parent relation is considered. If its
                // navigation is empty, the parent is looked up among the checked entities by the
                // foreign key named in the attribute. When that parent object was already checked,
                // the entity skips its own check. Example: a new child with a foreign key of 12
                // and no navigation, while a parent of the property type with identifier 12 is in
                // listOfChecked, is not authorized itself.
                var relation = relatedProps.FirstOrDefault(p => (p.GetCustomAttribute<RelatedEntity>())?.RelationType == RelationType.Parent);
                var value = relation?.GetValue(entity) as IBaseEntity;
                if (value == null && relation != null)
                {
                    var identifierPropertyName = relation.GetCustomAttribute<RelatedEntity>()?.IdentifierPropertyName;
                    var idValue = allProperties.FirstOrDefault(p => p.Name == identifierPropertyName)?.GetValue(entity);
                    if (idValue != null)
                    {
                        var r = GetEntityInList(listOfChecked, relation.PropertyType, idValue);
                        if (r != null) value = r;
                    }
                }
                // The requirement runs against the entity itself only when no checked parent
                // covers it. The flag set afterwards lets the loop below skip Parent and
                // ParentContainer relations for this entity.
                if (value == null || !listOfChecked.Contains(value))
                {
                    if ((await authorizationService.AuthorizeAsync(identity.User, entity, GetJalbeNorAuthorizationRequirement(context, authorizationService, identity, repositoryProvider, operation, ignorePermissions)).ConfigureAwait(false)).Succeeded == false)
                    {
                        throw new AuthorizationException(entity, entity.GetIdentifier().ToString(), operation);
                    }
                    entityHasPassedDirectValidation = true;
                }
            }


            // The entity is added before the recursion, so a related object that points back to it
            // stops at the Contains test instead of looping.
            listOfChecked.Add(entity);
            // Read and Delete stop here; only write operations descend into related entities.
            if (operation != Operations.Read && operation != Operations.Delete)
            {
                foreach (var prop in relatedProps)
                {
                    var attribute = prop.GetCustomAttribute<RelatedEntity>();
                    // Session-based and Link relations are skipped, and after a direct check so
                    // are Parent and ParentContainer relations. Any other related entity is
                    // checked with Read, with InsertInto for a ParentContainer or with Update for
                    // a Parent. Writing a child therefore needs insert or update rights on its
                    // container or parent.
                    if (!attribute.SessionBased && attribute.RelationType != RelationType.Link && (!entityHasPassedDirectValidation || (attribute.RelationType != RelationType.Parent && attribute.RelationType != RelationType.ParentContainer)))
                    {
                        var value = prop.GetValue(entity) as IBaseEntity;
                        var subOperation = Operations.Read;

                        if (attribute.RelationType == RelationType.ParentContainer)
                        {
                            subOperation = Operations.InsertInto;
                        }
                        else if (attribute.RelationType == RelationType.Parent)
                        {
                            subOperation = Operations.Update;
                        }

                        PropertyInfo identifierProperty = null;
                        var identifierPropName = attribute.IdentifierPropertyName;
                        if (!string.IsNullOrEmpty(identifierPropName))
                        {
                            identifierProperty = allProperties.FirstOrDefault(p => p.Name == identifierPropName);
                        }
                        if (value != null)
                        {
                            var identification = value.GetIdentifier();
                            // A related object whose identifier is null, or an int or long at or
                            // below zero, has not been stored yet, so it is checked for Create
                            // instead. Example: a new related object with identifier 0 under a
                            // Parent relation is checked for Create rather than Update.
                            if ((identification is int && (int)identification <= 0) || (identification is long && (long)identification <= 0) || identification == null)
                            {
                                subOperation = Operations.Create;
                            }
                            // Recursive calls pass ignorePermissions as true and share
                            // listOfChecked with this call.
                            await CheckAccessToEntityAsync(value, subOperation, context, authorizationService, identity, repositoryProvider, listOfChecked, true).ConfigureAwait(false);
                            // After the check, the foreign key property is overwritten with the
                            // related object's identifier unless the attribute marks it as
                            // indirect, so the key matches the navigation.
                            if (!attribute.IndirectIdentifier && identifierProperty != null)
                            {
                                identifierProperty.SetValue(entity, value.GetIdentifier());
                            }
                        }
                        else if (identifierProperty != null && entity.EntityState != EntityState.Unchanged && !attribute.IndirectIdentifier)
                        {
                            // Handles the case where only the foreign key is set. A null, zero or
                            // negative key is skipped, and so is one already checked. Otherwise a
                            // stub of the property type is built with only its [Key] property set
                            // and authorized. The property type needs a parameterless constructor
                            // and a [Key] property; an abstract type has no stub and is skipped.
                            var identifier = identifierProperty.GetValue(entity);
                            if ((identifier is int && (int)identifier <= 0) || (identifier is long && (long)identifier <= 0) || identifier == null) continue;
                            if (GetEntityInList(listOfChecked, prop.PropertyType, identifier) != null) continue;
                            if (prop.PropertyType.IsAbstract) continue;
                            var test = Activator.CreateInstance(prop.PropertyType);
                            prop.PropertyType.GetProperties().FirstOrDefault(p => Attribute.IsDefined(p, typeof(KeyAttribute))).SetValue(test, identifier);
                            if ((await authorizationService.AuthorizeAsync(identity.User, test, GetJalbeNorAuthorizationRequirement(context, authorizationService, identity, repositoryProvider, subOperation, true)).ConfigureAwait(false)).Succeeded == false)
                            {
                                throw new AuthorizationException(test, identifier.ToString(), subOperation);
                            }
                        }
                        identifierProperty = null;
                    }
                }

                // Every element of each non-Link list relation is checked with the owner's
                // operation; for example, an Update of the owner checks each listed child for
                // Update. A null list is skipped.
                foreach (var prop in relatedListProps)
                {
                    var attribute = prop.GetCustomAttribute<RelatedEntityList>();
                    if (attribute.RelationType != RelationType.Link)
                    {
                        var values = prop.GetValue(entity) as IEnumerable<IBaseEntity>;
                        if (values != null)
                        {

                            foreach (var val in values)
                            {
                                await CheckAccessToEntityAsync(val, operation, context, authorizationService, identity, repositoryProvider, listOfChecked, true).ConfigureAwait(false);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// A null sequence does nothing. Each resource starts its own checked list, so a related
        /// entity shared by several resources is authorized once per resource.
        /// </summary>
        internal async Task CheckAccessToEntitiesAsync(IEnumerable<IBaseEntity> resources, Operations operation, bool ignorePermissions = false)
        {
            if (resources == null)
                return;

            foreach (var resource in resources)
            {
                await CheckAccessToEntityAsync(resource, operation, null, ignorePermissions).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Authorizes against a stub that holds only the account group Id. A refusal throws
        /// AuthorizationException; otherwise the method returns nothing.
        /// </summary>
        internal async Task CheckAccessToAccountGroup(long accountGroupId, Operations operation)
        {
            if ((await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.Common.AccountGroup() { Id = accountGroupId }, GetJalbeNorAuthorizationRequirement(operation)).ConfigureAwait(false)).Succeeded == false)
            {
                throw new AuthorizationException("AccountGroup", accountGroupId.ToString(), operation);
            }
        }

        /// <summary>
        /// Authorization runs first, on a stub holding only the Id, so a missing group comes back
        /// as null only to callers allowed to read that Id.
        /// </summary>
        public async Task<Calvora.Common.DataGroup> GetDataGroupById(long groupId)
        {
            if ((await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.Common.DataGroup() { Id = groupId }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded == false)
            {
                throw new AuthorizationException("DataGroup", groupId.ToString(), Operations.Read);
            }
            return await _GetDataGroupById(groupId).ConfigureAwait(false);
        }

        /// <summary>
        /// This method searches for a datagroup in the datagroups table
        /// </summary>
        /// <param name="accountGroupId"></param>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns>the datagroup that matches the name</returns>
        public async Task<Calvora.Common.DataGroup> GetDataGroupByNameAsync(long accountGroupId, string name, DataGroupType type)
        {
            // Read access is checked on the account group, not on the data group. The query
            // matches the account group Id, the enum name of the type as text and the exact name,
            // and the first match is mapped to the common model; no match gives null.
            if ((await _authorizationService.AuthorizeAsync(Identity.User, new Calvora.Common.AccountGroup() { Id = accountGroupId }, GetJalbeNorAuthorizationRequirement(Operations.Read)).ConfigureAwait(false)).Succeeded == false)
            {
                throw new AuthorizationException("AccountGroup", accountGroupId.ToString(), Operations.Read);
            }

            var dbDatagroup = (await _context.Datagroups.Where(d => d.GroupAccountId == accountGroupId && d.GroupType == type.ToString() && d.Name == name).FirstOrDefaultAsync().ConfigureAwait(false));
            if (dbDatagroup != null)
            {
                return _mapper.Map<DAL.Entities.DataGroup, Calvora.Common.DataGroup>(dbDatagroup);
            }
            return null;
        }

        /// <summary>
        /// Performs no authorization, so callers inside the assembly must check access first, as
        /// GetDataGroupById does.
        /// </summary>
        internal async Task<Calvora.Common.DataGroup> _GetDataGroupById(long groupId)
        {
            var dbDatagroup = (await _context.Datagroups.FirstOrDefaultAsync(dg => dg.Id == groupId).ConfigureAwait(false));
            if (dbDatagroup != null)
            {
                return _mapper.Map<DAL.Entities.DataGroup, Calvora.Common.DataGroup>(dbDatagroup);
            }
            return null;
        }

        public async Task<SaveResult> SaveDataGroupAsync(Calvora.Common.DataGroup group, IEnumerable<IBaseEntity> resourcesToDelete = null, bool validateAccess = true)
        {
            // With validateAccess false, neither the group nor the resources to delete are
            // checked. The copy code uses this when it creates default data groups.
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(group, Operations.CreateOrUpdate).ConfigureAwait(false);
                await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            }
            return await _repositoryProvider.GetRepository(typeof(Calvora.Common.DataGroup)).PersistAsync(group, resourcesToDelete, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Order of steps: Delete access on the requested Id, then the list of Ids, then the
        /// validation hook, then one repository batch. A non-recursive call returns
        /// DATAGROUP_HAS_CHILDREN when any group names this one as ParentGroup. Each Id is
        /// authorized again for Delete inside the batch, so a refusal there throws before EndBatch.
        /// </summary>
        public async Task<DataGroupDeleteResult> DeleteDataGroupAsync(long dataGroupId, bool recursive = false)
        {
            await CheckAccessToEntityAsync(new Calvora.Common.DataGroup() { Id = dataGroupId }, Operations.Delete).ConfigureAwait(false);
            var dataGroupsIds = new List<long>() { dataGroupId };
            if (recursive)
            {
                // Ids from the hierarchy lookup are appended after the requested Id, and all of
                // them go through the validation hook and the batch.
                var hierarchies = await DALUtils.GetDataGroupHierarchyByDataGroups(_context, new List<long>() { dataGroupId }).ConfigureAwait(false);
                dataGroupsIds.AddRange(hierarchies.Select(g => g.Id));
            }
            else if (await _context.Datagroups.AnyAsync(d => d.ParentGroup == dataGroupId).ConfigureAwait(false))
            {
                //can't delete it since it has child datagroups and recursive was not set to true
                return DataGroupDeleteResult.DATAGROUP_HAS_CHILDREN;
            }

            var validationResult = await ValidateDataGroupDeleteAsync(dataGroupsIds).ConfigureAwait(false);
            if (validationResult != DataGroupDeleteResult.OK)
            {
                return validationResult;
            }

            var repo = _repositoryProvider.GetRepository(typeof(Calvora.Common.DataGroup));
            repo.BeginBatch();
            foreach (var groupId in dataGroupsIds)
            {
                var group = new Calvora.Common.DataGroup { Id = groupId };
                await CheckAccessToEntityAsync(group, Operations.Delete).ConfigureAwait(false);
                await repo.DeleteAsync(group).ConfigureAwait(false);
            }
            var batchResult = await repo.EndBatch().ConfigureAwait(false);
            // A failed batch rethrows the repository's exception when there is one, or else throws
            // InvalidOperationException. Any other result gives OK.
            if (batchResult.Result == SaveResultTypes.Failed)
            {
                if (batchResult.Exception != null)
                {
                    throw batchResult.Exception;
                }
                throw new InvalidOperationException("Failed to delete datagroup");
            }
            return DataGroupDeleteResult.OK;
        }

        /// <summary>
        /// Validates datagroup deletion in service that inherits
        /// </summary>
        /// <param name="dataGroupsIds"></param>
        /// <returns></returns>
        protected virtual Task<DataGroupDeleteResult> ValidateDataGroupDeleteAsync(List<long> dataGroupsIds)
        {
            return Task.FromResult(DataGroupDeleteResult.OK);
        }

        /// <summary>
        /// Reads the child groups through the related repository, keyed by the parent Id. A result
        /// that is not a sequence of data groups comes back as null.
        /// </summary>
        public async Task<IEnumerable<Calvora.Common.DataGroup>> GetDataGroupsInDataGroupAsync(long groupId, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new Calvora.Common.DataGroup() { Id = groupId }, Operations.Read).ConfigureAwait(false);
            }
            return await _repositoryProvider.GetRepositoryRelated(typeof(Calvora.Common.DataGroup), typeof(List<Calvora.Common.DataGroup>)).GetAsync(groupId).ConfigureAwait(false) as IEnumerable<Calvora.Common.DataGroup>;
        }


        #endregion

        #region copy

        /// <summary>
        /// The crawler runs with fetching off and missing repositories ignored, starting from
        /// SourceEntity and skipping BlockedTypes. Timings go into Benchmark, and the stopwatch
        /// restarts after each phase.
        /// </summary>
        protected async Task RetrieveAllEntitiesForCopyAsync(CopyOptions copyOptions, CancellationToken cancellationToken = default)
        {

            await new EntitiesCrawler() { AllowFetch = false, IgnoreMissingRepositories=true }.LoadRelatedEntitiesAsync(copyOptions.SourceEntity, this._repositoryProvider, false, copyOptions.BlockedTypes, true, false, cancellationToken).ConfigureAwait(false);
            copyOptions.Benchmark.Add("RetrievalTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();
            // Each crawled object becomes an entry holding its identifier read now, the object and
            // its related list. Later steps rely on that identifier after
            // PrepareEntityForCopyAsync has reset the object's own identifier.
            copyOptions.AllEntities = EntitiesCrawler.GetAllRelatedEntities(copyOptions.SourceEntity).Select(e => (e.Key.GetIdentifier(), e.Key, e.Value)).ToList();
            // The source goes first, with an empty list, so PrepareEntityForCopyAsync handles it
            // before anything that depends on it. IsCopyPartOfMainObject tests against the source
            // and against BeingCopied, which the loop fills in order.
            copyOptions.AllEntities.Insert(0, (copyOptions.SourceEntity.GetIdentifier(), copyOptions.SourceEntity, new List<IBaseEntity>()));


            // The original Ids of files and path points are kept per object, so the later patches
            // can pair an object's new Id with its old one. The cast needs the identifier boxed as
            // a long, and each object may appear only once, or ToDictionary throws.
            copyOptions.FilesToOriginalId = copyOptions.AllEntities.Where(e => typeof(Calvora.EvtaVel.Files.File).IsAssignableFrom(e.Item2.GetType())).ToList().ToDictionary(e => e.Item2, e => (long)e.Item1);
            copyOptions.PointsToOriginalId = copyOptions.AllEntities.Where(e => typeof(PathPoint).IsAssignableFrom(e.Item2.GetType())).ToList().ToDictionary(e => e.Item2, e => (long)e.Item1);

            await RetrieveTransportMessageCollectionDataProvidersAsync(copyOptions, cancellationToken);

            // When there is no main account group and the target Id is positive, one is built that
            // holds only that Id and its data groups from the related repository. Elements that
            // are not DataGroupWithChildren become null entries.
            if (copyOptions.MainAccountGroup == null && copyOptions.TargetAccountGroupId > 0)
            {
                var dg = this._repositoryProvider.GetRepositoryRelated(typeof(AccountGroupWithChildren), typeof(List<DataGroupWithChildren>));
                copyOptions.MainAccountGroup = new AccountGroupWithChildren() { Id = copyOptions.TargetAccountGroupId, DataGroups = (await dg.GetAsync(copyOptions.TargetAccountGroupId).ConfigureAwait(false)).Select(d => d as DataGroupWithChildren).ToList() };
            }

        }


        /// <summary>
        /// Collections and display group collections in the copy pull in their data provider
        /// configurations, which the first crawl does not reach. Provider Ids already present in
        /// AllEntities are dropped, and each remaining provider is loaded, crawled and appended.
        /// Example: collections 7 and 9, both linked to provider 3, which is absent from
        /// AllEntities, cause one load of provider 3.
        /// </summary>
        private async Task RetrieveTransportMessageCollectionDataProvidersAsync(CopyOptions copyOptions, CancellationToken cancellationToken)
        {
            var transportMessageCollectionEntries = copyOptions.AllEntities.Where(e => e.Item2 is TransportMessageCollection).Select(e => (e.Item1, e.Item2 as TransportMessageCollection)).ToList();
            var messageDisplayGroupCollections = copyOptions.AllEntities.Where(e => e.Item2 is TransportMessageCollectionDisplayGroupCollection).Select(e => (e.Item1, e.Item2 as TransportMessageCollectionDisplayGroupCollection)).ToList();


            // Do we have any Data that we will need to copy + the connected the Data provider configuration.
            // After that we will just add the data to the "AllEntities" so they can get copied over as well.
            if (transportMessageCollectionEntries.Any() || messageDisplayGroupCollections.Any())
            {

                // We need to get some info from the database, and we are going to get it as no tracking since we are just reading the data.
                var transportMessageCollectionIds = transportMessageCollectionEntries.Select(t => (long)t.Item1).ToList();
                var transportMessageDisplayGroupCollectionIds = messageDisplayGroupCollections.Select(t => (long)t.Item1).ToList();
                // AsNoTracking keeps these read-only link rows out of the context's change
                // tracker, so later SaveChangesAsync calls on the shared context leave them alone.
                var transportMessageCollectionDataProviderLinks = await _context.TransportMessageCollectionDataProviders.AsNoTracking().Where(dp => transportMessageCollectionIds.Contains(dp.TransportMessageCollectionId)).ToListAsync(cancellationToken).ConfigureAwait(false);
                var transportMessageDisplayGroupCollectionDataProviderLinks = await _context.TransportMessageDisplayGroupCollectionDataProviders.AsNoTracking().Where(dp => transportMessageDisplayGroupCollectionIds.Contains(dp.TransportMessageDisplayGroupCollectionId)).ToListAsync(cancellationToken).ConfigureAwait(false);

                // Check if we need to get data provider configurations
                if (transportMessageCollectionDataProviderLinks.Any() || transportMessageDisplayGroupCollectionDataProviderLinks.Any())
                {
                    var dataProviderIds = transportMessageCollectionDataProviderLinks?.Select(dp => dp.DataProviderId).Distinct().ToList() ?? new List<long>();
                    dataProviderIds.AddRange(transportMessageDisplayGroupCollectionDataProviderLinks?.Select(dp => dp.DataProviderId).Distinct().ToList() ?? new List<long>());
                    // Sort out the ones we already have in "AllEntities"
                    var alreadyAddedDataProviderIds = copyOptions.AllEntities.Where(e => typeof(DataProviderConfiguration).IsAssignableFrom(e.Item2.GetType())).Select(e => (long)e.Item1).ToList();
                    // Distinct on the combined list removes a provider linked from both kinds of
                    // collection, and Except then removes providers already in the copy.
                    var missingDataProviderIds = dataProviderIds.Distinct().Except(alreadyAddedDataProviderIds).ToList();

                    // Fetch the data provider configurations for the missing ones we don't have them.
                    foreach (var dataProviderId in missingDataProviderIds)
                    {
                        var dataProvider = await _repositoryProvider.GetRepository(typeof(DataProviderConfiguration)).GetAsync(dataProviderId).ConfigureAwait(false) as DataProviderConfiguration;
                        if (dataProvider != null) {
                            // The crawl blocks both link types on top of BlockedTypes, so it does
                            // not load the links of other collections. The links already in
                            // AllEntities are attached by hand below.
                            await new EntitiesCrawler() { AllowFetch = false, IgnoreMissingRepositories = true }.LoadRelatedEntitiesAsync(dataProvider, _repositoryProvider, false, new List<Type> { typeof(DataProviderConfigurationTransportMessageCollection), typeof(DataProviderConfigurationTransportMessageDisplayGroupCollection) }.Concat(copyOptions.BlockedTypes ?? Enumerable.Empty<Type>()).ToList(), true, false, cancellationToken).ConfigureAwait(false);
                          
                            // Add the related entity to the correct data provider, so that we will be able to save it later.
                            foreach (var e in copyOptions.AllEntities)
                            {
                                if ((e.Item2 as DataProviderConfigurationTransportMessageCollection)?.DataProviderId == dataProviderId)
                                {
                                    e.Item3.Add(dataProvider);
                                    dataProvider.TransportMessageCollections.Add(e.Item2 as DataProviderConfigurationTransportMessageCollection);
                                }
                                else if ((e.Item2 as DataProviderConfigurationTransportMessageDisplayGroupCollection)?.DataProviderId == dataProviderId)
                                {
                                    e.Item3.Add(dataProvider);
                                    dataProvider.TransportMessageDisplayGroupCollections.Add(e.Item2 as DataProviderConfigurationTransportMessageDisplayGroupCollection);
                                }
                            }

                        }
                        if (dataProvider == null)
                            continue;
                        // Add new entries that have been found in the spider for the "AllEntities"
                        var dataProviderRelatedEntities = EntitiesCrawler.GetAllRelatedEntities(dataProvider).Select(e => (e.Key.GetIdentifier(), e.Key, e.Value)).ToList();
                        copyOptions.AllEntities.Add((((IBaseEntity)dataProvider).GetIdentifier(), dataProvider, new List<IBaseEntity>()));
                        foreach (var depEntity in dataProviderRelatedEntities)
                        {
                            if (!copyOptions.AllEntities.Any(e => e.Item2 == depEntity.Item2))
                                copyOptions.AllEntities.Add(depEntity);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Walks AllEntities in order and gives each entity one of three outcomes. A referenced
        /// entity stays Unchanged and its existing row is reused. An ignored entity stays Unchanged
        /// and is left out. A copied entity has its identifier reset and is marked Added, after
        /// which CopyAction rules apply and each related property is rewired. The two dictionaries
        /// cache default data groups by type, and folder-share results by data group Id, for the
        /// local functions below.
        /// </summary>
        protected async Task PrepareEntityForCopyAsync(CopyOptions copyOptions)
        {
            var defaultDataGroupsByType = new Dictionary<DataGroupType, DataGroupWithChildren>();
            var dataGroupIsSharedCache = new Dictionary<long, bool>();

            foreach (var entity in copyOptions.AllEntities)
            {
                var entityIdentifier = entity.Item1;
                var e = entity.Item2;
                var val = entity.Item3;
                object mappedEntity = null;
                // && binds tighter than ||. The test is therefore: the entity is already
                // referenced, or the mapping has a new entity for this type and original Id and
                // the entity is not copied by property. In either case the entity stays Unchanged
                // and is not changed further.
                if (copyOptions.BeingReferenced.Contains(e) || (copyOptions.Mapping?.GetNewEntity(e.GetType(), entityIdentifier, ref mappedEntity) ?? false) && IsBeingReferenced(e))
                {
                    e.EntityState = EntityState.Unchanged;
                    continue;
                }
                // The class attribute gives the restriction and defaults to NoRestriction;
                // Conditional asks the entity instance.
                var copyRestriction = e.GetType().GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction ?? CopyRestriction.NoRestriction;
                if (copyRestriction == CopyRestriction.Conditional)
                {
                    copyRestriction = e.GetCopyRestriction();
                }
                // Never is always ignored; ExportOnly is ignored unless the copy is an export.
                if (copyRestriction == CopyRestriction.Never || (!copyOptions.IsExport && copyRestriction == CopyRestriction.ExportOnly))
                {
                    Ignore(e);
                    continue;
                }

                // The source entity is exempt from this rule; any other unrestricted entity not
                // copied by property becomes a reference when PreferReference is set.
                if (copyOptions.SourceEntity != e && copyRestriction == CopyRestriction.NoRestriction && copyOptions.PreferReference && IsBeingReferenced(e))
                {
                    AddReference(e);
                    continue;
                }
                // The flag starts true only when there is at least one related entry that is not a
                // MessageClip. Each such entry already referenced is skipped, one that can be
                // referenced directly becomes a reference, and any other clears the flag. Example:
                // for entries A and B where only A lies in a shared folder, A is referenced and
                // the flag turns false, so the entity goes on unless it can be referenced itself.
                var relatedEntities = val;
                var relatedAreBeingReferenced = relatedEntities.Where(r => !(r is MessageClip)).Any();
                foreach (var r in relatedEntities.Where(r => !(r is MessageClip)))
                {
                    if (copyOptions.BeingReferenced.Contains(r))
                        continue;
                    if (await CanBeDirectlyReferencedAsync(r).ConfigureAwait(false))
                    {
                        AddReference(r);
                    }
                    else
                    {
                        relatedAreBeingReferenced = false;
                    }
                }

                if (relatedAreBeingReferenced || await CanBeDirectlyReferencedAsync(e).ConfigureAwait(false))
                {
                    AddReference(e);
                    continue;
                }
                // An ExplicitOnly entity is copied only when a parent chain ties it to the main
                // object, or when it is a data provider linked to a collection being copied.
                // Otherwise it is ignored.
                if (copyRestriction == CopyRestriction.ExplicitOnly && !IsCopyPartOfMainObject(e) && !IsLinkedToCopiedTransportMessageCollection(e))
                {
                    Ignore(e);
                    continue;
                }
                if (!copyOptions.BeingCopied.Contains(e))
                {
                    copyOptions.BeingCopied.Add(e);
                }
                // From here on the entity is a new row: its identifier is reset and it is marked
                // Added, while its AllEntities entry keeps the original Id.
                e.ResetIdentifier();
                e.EntityState = EntityState.Added;
                // The suffix goes only on entities reached through a property listed in
                // PropertiesToCopy.
                if (copyOptions.Suffix != null && IsCopiedByProperty(e))
                {
                    e.ApplySuffix(copyOptions.Suffix);
                }
                // SetToDefault writes null. NewGuid writes a lowercase Guid string into string
                // properties and a Guid into others. Nothing leaves the value.
                foreach (var prop in e.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(CopyActionAttribute))))
                {
                    switch (prop.GetCustomAttribute<CopyActionAttribute>().CopyAction)
                    {
                        case CopyAction.SetToDefault:
                            {
                                prop.SetValue(e, null);
                                break;
                            }
                        case CopyAction.NewGuid:
                            {
                                if (prop.PropertyType == typeof(string))
                                {
                                    prop.SetValue(e, Guid.NewGuid().ToString().ToLower());
                                }
                                else
                                {
                                    prop.SetValue(e, Guid.NewGuid());
                                }
                                break;
                            }
                        case CopyAction.Nothing:
                            break;
                    }
                }
                var relatedProps = e.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntity)));
                foreach (var prop in relatedProps)
                {
                    var attribute = prop.GetCustomAttribute<RelatedEntity>();

                    // The foreign key value is read before the navigation is touched, so later
                    // lookups in AllEntities use the original Id.
                    PropertyInfo identifierProperty = null;
                    object identifier = null;
                    if (attribute.IdentifierPropertyName != null)
                    {
                        identifierProperty = e.GetType().GetProperty(attribute.IdentifierPropertyName);
                        identifier = identifierProperty.GetValue(e);
                    }

                    var relatedEntity = prop.GetValue(e) as IBaseEntity;
                    // When a mapping is present and no navigation is loaded, the related object is
                    // looked up in AllEntities by property type and original foreign key. With no
                    // match, it stays null.
                    if (copyOptions.Mapping != null && relatedEntity == null)
                    {
                        //to change the account group, would need to set it manually...
                        relatedEntity = copyOptions.AllEntities.FirstOrDefault(x => prop.PropertyType.IsAssignableFrom(x.Item2.GetType()) && x.Item1.Equals(identifier)).Item2;
                    }

                    // For a positive long key, the navigation is switched to the AllEntities
                    // object with that original Id when that is a different object. Example: a
                    // navigation holding one instance of group 12, while AllEntities holds another
                    // instance with Id 12, is pointed at the latter, so it follows that instance's
                    // copy decisions.
                    if (relatedEntity != null && identifier is long)
                    {
                        long id = (long)identifier;
                        if (id > 0)
                        {
                            var newRelatedE = copyOptions.AllEntities.FirstOrDefault(x => prop.PropertyType.IsAssignableFrom(x.Item2.GetType()) && x.Item1.Equals(identifier)).Item2;
                            if (newRelatedE != null && newRelatedE != relatedEntity)
                            {
                                relatedEntity = newRelatedE;
                                prop.SetValue(e, relatedEntity);
                            }
                        }
                    }

                    object newIdentifier = null;
                    // When the mapping gives a new Id for a referenced target, that Id goes into
                    // the foreign key and the navigation is cleared.
                    if (copyOptions.Mapping != null && identifier != null && relatedEntity != null && copyOptions.Mapping.GetNewEntity(prop.PropertyType, identifier, ref newIdentifier) && IsBeingReferenced(relatedEntity))
                    {
                        identifierProperty.SetValue(e, newIdentifier);
                        prop.SetValue(e, null);
                        continue;
                    }
                    // The restriction comes from the declared property type, and Conditional asks
                    // the current navigation value.
                    var relatedCopyRestriction = prop.PropertyType.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction ?? CopyRestriction.NoRestriction;



                    if (relatedCopyRestriction == CopyRestriction.Conditional)
                    {
                        relatedCopyRestriction = (prop.GetValue(e) as IBaseEntity)?.GetCopyRestriction() ?? CopyRestriction.NoRestriction;
                    }

                    // A target already chosen as a reference loses only the navigation; the
                    // foreign key still points at the existing row.
                    if (copyOptions.BeingReferenced.Contains<object>(prop.GetValue(e)))
                    {
                        prop.SetValue(e, null);
                        continue;
                    }

                    //dangerous to clear this as it could make entities without parent
                    if (relatedCopyRestriction == CopyRestriction.Never || (!copyOptions.IsExport && relatedCopyRestriction == CopyRestriction.ExportOnly))
                    {
                        if (prop.GetValue(e) == null)
                            continue;
                        Ignore(prop.GetValue(e) as IBaseEntity);
                        prop.SetValue(e, null);
                        continue;
                    }

                    // The target becomes a reference and is unlinked in three cases: it is
                    // unrestricted and preferred as a reference, it is ExplicitOnly and outside
                    // the main object, or it can be referenced directly through sharing.
                    if (prop.GetValue(e) != null && ((relatedCopyRestriction == CopyRestriction.NoRestriction && copyOptions.PreferReference && IsBeingReferenced(prop.GetValue(e) as IBaseEntity)) || (relatedCopyRestriction == CopyRestriction.ExplicitOnly && !IsCopyPartOfMainObject(prop.GetValue(e) as IBaseEntity)) || (await CanBeDirectlyReferencedAsync(prop.GetValue(e) as IBaseEntity).ConfigureAwait(false))))
                    {
                        AddReference(prop.GetValue(e) as IBaseEntity);
                        prop.SetValue(e, null);
                        continue;
                    }
                    // With PreferReference, a related property whose declared type is blocked
                    // keeps both its navigation and its foreign key.
                    if (copyOptions.PreferReference && (copyOptions.BlockedTypes?.Contains(prop.PropertyType) ?? false))
                    {
                        continue;
                    }
                    // A null key is left alone. A positive data group or account group key may be
                    // redirected below, and a branch that sets the key moves straight on to the
                    // next property.
                    if (attribute.IdentifierPropertyName != null)
                    {
                        if (identifier == null)
                        {
                            continue;
                        }
                        // A positive data group key that is not in copyOptions.DataGroups, with a
                        // main account group set, takes the mapped Id when there is one, or else a
                        // default group of the matching type. The key is set only when that group
                        // has a positive Id; otherwise control falls through to the clearing step
                        // below.
                        if (typeof(Calvora.Common.DataGroup).IsAssignableFrom(prop.PropertyType) && (long)identifier > 0)
                        {
                            if (!copyOptions.DataGroups.ContainsKey(identifier))
                            {
                                if (copyOptions.MainAccountGroup != null)
                                {

                                    long id = Convert.ToInt64(identifier);
                                    long mappedId = 0;
                                    if (copyOptions.Mapping != null && copyOptions.Mapping.GetNewEntity(typeof(Calvora.Common.DataGroup), id, ref mappedId))
                                    {
                                        identifierProperty.SetValue(e, mappedId);
                                        continue;
                                    }
                                    copyOptions.DataGroups.TryGetValue(id, out var datagroupTuple);
                                    var groupType = ((datagroupTuple.Item2 as DataGroupWithChildren)?.GroupType) ?? DataGroupWithChildren.GetGroupTypeByEntity(e);
                                    var dataGroup = await GetDefaultDataGroup(groupType, e, datagroupTuple.Item2 as DataGroupWithChildren);
                                    if (dataGroup.Id > 0)
                                    {
                                        identifierProperty.SetValue(e, dataGroup.Id);
                                        continue;
                                    }
                                }

                            }
                        }
                        else if (typeof(Calvora.Common.AccountGroup).IsAssignableFrom(prop.PropertyType) && (long)identifier > 0 && e != copyOptions.MainAccountGroup)
                        {
                            var accountGroup = copyOptions.AccountGroups.ContainsKey(identifier) ? copyOptions.AccountGroups[identifier].Item2 as AccountGroupWithChildren : copyOptions.MainAccountGroup;
                            MoveEntityToGroup(e, accountGroup);
                            if (accountGroup.Id > 0 && copyOptions.SourceEntity != accountGroup)
                            {
                                identifierProperty.SetValue(e, accountGroup.Id);
                                continue;
                            }
                        }

                        // Every other key is cleared, except the Parent or ParentContainer key of
                        // the source entity, so the root copy stays under its original parent.
                        if (!(attribute.RelationType == RelationType.Parent || attribute.RelationType == RelationType.ParentContainer) || e != copyOptions.SourceEntity)
                        {
                            identifierProperty.SetValue(e, null);
                        }
                    }
                    
                }
                // A list of Never items, or of ExportOnly items outside an export, is emptied by
                // calling ICollection<T>.Clear through reflection, with the list's first generic
                // argument as T.
                var relatedListProps = e.GetType().GetProperties().Where(prop => Attribute.IsDefined(prop, typeof(RelatedEntityList)));
                foreach (var prop in relatedListProps)
                {
                    var attribute = prop.GetCustomAttribute<RelatedEntityList>();
                    var type = prop.PropertyType.GetGenericArguments()[0];
                    var relatedCopyRestriction = type.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction ?? CopyRestriction.NoRestriction;
                    if (relatedCopyRestriction == CopyRestriction.Conditional)
                    {
                        relatedCopyRestriction = (prop.GetValue(e) as IBaseEntity)?.GetCopyRestriction() ?? CopyRestriction.NoRestriction;
                    }
                    if (relatedCopyRestriction == CopyRestriction.Never || (!copyOptions.IsExport && relatedCopyRestriction == CopyRestriction.ExportOnly))
                    {
                        typeof(ICollection<>).MakeGenericType(type).GetMethod("Clear").Invoke(prop.GetValue(e), new object[] { });
                    }
                }
            }

            // Gets the default datagroup for a datagroup type and creates it when it is not found.
            async Task<DataGroupWithChildren> GetDefaultDataGroupByTypeAsync(DataGroupType type)
            {
                // Results are cached per type, so repeated calls in one run reuse the same group.
                // The lookup matches the type and a name equal to the enum name, ignoring case. A
                // missing group is created. It is saved, without access validation, only when the
                // main account group has a positive Id and is not itself the source. Either way it
                // is added to the main account group's list, with Id 0 when unsaved.
                var datagroups = copyOptions.MainAccountGroup.DataGroups;

                // Here we check if we have already found the datagroup that matches the type we are looking for
                if (defaultDataGroupsByType.TryGetValue(type, out var dataGroups))
                    return dataGroups;
                var defaultName = type.ToString();


                // Try to fetch the datagroup from the main account group
                var dataGroup = datagroups.FirstOrDefault(g => g.GroupType == type && g.Name.Equals(defaultName, StringComparison.OrdinalIgnoreCase));
                if (dataGroup == null)
                {
                    // If we did not find any datagroup, we create it.

                    dataGroup = new DataGroupWithChildren() { GroupType = type, Name = type.ToString() };
                    if (copyOptions.MainAccountGroup.Id > 0 && copyOptions.SourceEntity != copyOptions.MainAccountGroup)
                    {
                        dataGroup.GroupAccountId = copyOptions.MainAccountGroup.Id;
                        var group = new Calvora.Common.DataGroup() { GroupAccountId = copyOptions.MainAccountGroup.Id, GroupType = type, Name = type.ToString(), EntityState = EntityState.Added };

                        if ((await SaveDataGroupAsync(group, validateAccess: false).ConfigureAwait(false)).Result == SaveResultTypes.Failed)
                            throw new InvalidOperationException("Failed to create datagroup");
                        dataGroup.Id = group.Id;
                    }
                    copyOptions.MainAccountGroup.DataGroups.Add(dataGroup);
                }
                defaultDataGroupsByType.Add(type, dataGroup);
                return dataGroup;
            }

            // A group with a positive Id that is not in the main account group's list is returned
            // untouched. Otherwise the entity is added to each list declared on
            // DataGroupWithChildren itself whose element type accepts it, skipping lists that
            // already contain it, and the group is returned.
            async Task<Calvora.Common.DataGroup> GetDefaultDataGroup(DataGroupType type, IBaseEntity entity, DataGroupWithChildren dataGroup = null)
            {
                if (dataGroup == null)
                    dataGroup = await GetDefaultDataGroupByTypeAsync(type).ConfigureAwait(false);
                if (dataGroup.Id > 0 && !copyOptions.MainAccountGroup.DataGroups.Contains(dataGroup))
                    return dataGroup;
                foreach (var prop in typeof(DataGroupWithChildren).GetProperties().Where(p => p.DeclaringType == typeof(DataGroupWithChildren) && p.GetCustomAttribute(typeof(RelatedEntityList)) != null))
                {
                    if (prop.PropertyType.GetGenericArguments()[0].IsAssignableFrom(entity.GetType()) && !(bool)prop.GetValue(dataGroup).GetType().GetMethod("Contains").Invoke(prop.GetValue(dataGroup), new object[] { entity }))
                    {
                        prop.GetValue(dataGroup).GetType().GetMethod("Add").Invoke(prop.GetValue(dataGroup), new object[] { entity });
                    }
                }
                return dataGroup;
            }

            // Answers whether an entity is copied because of its parents. The source and anything
            // in BeingCopied give true. Otherwise each Parent or ParentContainer relation is
            // tried, first by navigation, then by finding the parent in AllEntities through its
            // original key. The result is true for a parent that is being copied, one that is
            // unrestricted and not kept as a reference, or one that is ExplicitOnly and itself
            // part of the main object; the last case recurses up the chain. Mapped, referenced
            // parents are passed over.
            bool IsCopyPartOfMainObject(IBaseEntity entity)
            {
                if (entity == copyOptions.SourceEntity || copyOptions.BeingCopied.Contains(entity))
                    return true;
                object mappedIdentifier = null;
                foreach (var prop in entity.GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(RelatedEntity))))
                {
                    var attribute = prop.GetCustomAttribute<RelatedEntity>();
                    if (attribute.RelationType != RelationType.Parent && attribute.RelationType != RelationType.ParentContainer)
                        continue;
                    if (copyOptions.BeingCopied.Contains<object>(prop.GetValue(entity)))
                        return true;
                    var identifier = entity.GetType().GetProperty(attribute.IdentifierPropertyName).GetValue(entity);
                    if (identifier == null)
                        continue;
                    var parent = copyOptions.AllEntities.FirstOrDefault(x => prop.PropertyType.IsAssignableFrom(x.Item2.GetType()) && x.Item1.Equals(identifier)).Item2;
                    if (parent == null)
                        continue;
                    if (copyOptions.BeingCopied.Contains(parent))
                        return true;
                    if ((copyOptions.Mapping?.GetNewEntity(prop.PropertyType, identifier, ref mappedIdentifier) ?? false) && IsBeingReferenced(parent))
                        continue;
                    var parentCopyRestriction = prop.PropertyType.GetCustomAttribute<CopyRestrictionsAttribute>()?.CopyRestriction ?? CopyRestriction.NoRestriction;
                    if (parentCopyRestriction == CopyRestriction.Conditional)
                        parentCopyRestriction = parent.GetCopyRestriction();
                    if ((parentCopyRestriction == CopyRestriction.NoRestriction && (!copyOptions.PreferReference || !IsBeingReferenced(parent))) || (parentCopyRestriction == CopyRestriction.ExplicitOnly && IsCopyPartOfMainObject(parent)))
                        return true;
                }
                return false;
            }

            // Only data provider configurations qualify. A link identifier is split on the
            // underscore, and both parts must parse as long. Example: the link 3_7 matches
            // provider 3, and the result is true when the TransportMessageCollection entry with
            // original Id 7 is in BeingCopied. That final lookup uses Equals on the boxed Id, so
            // the entry's Id must be a long.
            bool IsLinkedToCopiedTransportMessageCollection(IBaseEntity entity)
            {
                if (!(entity is DataProviderConfiguration))
                    return false;
                var providerEntry = copyOptions.AllEntities.FirstOrDefault(x => x.Item2 == entity);
                if (providerEntry.Item2 == null)
                    return false;
                var dataProviderOriginalId = Convert.ToInt64(providerEntry.Item1);
                // link identifiers are made of "<dataProviderId>_<transportMessageCollectionId>"
                return copyOptions.AllEntities.Where(x => x.Item2 is DataProviderConfigurationTransportMessageCollection).Any(linkEntry =>
                {
                    var parts = linkEntry.Item1.ToString().Split('_');
                    if (parts.Length < 2)
                        return false;
                    if (!long.TryParse(parts[0], out var linkDataProviderId))
                        return false;
                    if (!long.TryParse(parts[1], out var originalTransportMessageCollectionId))
                        return false;
                    if (linkDataProviderId != dataProviderOriginalId)
                        return false;
                    var collection = copyOptions.AllEntities.FirstOrDefault(x => x.Item1.Equals(originalTransportMessageCollectionId) && x.Item2 is TransportMessageCollection).Item2;
                    return collection != null && copyOptions.BeingCopied.Contains(collection);
                });
            }

            // Decides whether an entity can keep pointing at its existing row because another
            // account group can read it. If its type maps to a share type other than PLAYER or
            // ACCOUNT_GROUP and a readable share names it, the result is whether any such share
            // belongs to an account group outside the copy. Otherwise each Parent or
            // ParentContainer key is followed: a data group parent gives true when a folder on its
            // path is shared for reading, and other parents recurse.
            async Task<bool> CanBeDirectlyReferencedAsync(IBaseEntity entity)
            {
                var entityType = entity.GetType();
                var shareType = AccessHierarchyUtils.AccessHierarchyTypeToObjectPermissionsObjectType(entityType);
                var numericIdentifier = entity.GetNumericIdentifier();
                if (shareType != default(ObjectPermissionsObjectType) && numericIdentifier.HasValue && shareType != ObjectPermissionsObjectType.PLAYER && shareType != ObjectPermissionsObjectType.ACCOUNT_GROUP && copyOptions.Shares.Any(s => s.ObjectType == shareType && s.ObjectId == numericIdentifier.Value && s.CanRead))
                {
                    return copyOptions.Shares.Any(s => s.ObjectType == shareType && s.ObjectId == numericIdentifier.Value && s.CanRead && !copyOptions.AccountGroups.ContainsKey(s.AccountGroupId));
                }
                foreach (var prop in entityType.GetProperties().Where(p => Attribute.IsDefined(p, typeof(RelatedEntity))))
                {
                    var attribute = prop.GetCustomAttribute<RelatedEntity>();
                    if (attribute.RelationType != RelationType.Parent && attribute.RelationType != RelationType.ParentContainer)
                        continue;
                    var identifier = entityType.GetProperty(attribute.IdentifierPropertyName).GetValue(entity);
                    if (identifier == null)
                        continue;
                    if (typeof(Calvora.Common.DataGroup).IsAssignableFrom(prop.PropertyType))
                    {
                        if (await IsDataGroupSharedAsync((long)identifier).ConfigureAwait(false))
                            return true;
                        continue;
                    }
                    var parent = copyOptions.AllEntities.FirstOrDefault(x => prop.PropertyType.IsAssignableFrom(x.Item2.GetType()) && x.Item1.Equals(identifier)).Item2;
                    if (parent != null && await CanBeDirectlyReferencedAsync(parent).ConfigureAwait(false))
                        return true;
                }
                return false;
            }

            // Each data group Id is resolved once per run: the path from the lookup is tested for
            // a readable FOLDER share on any group in it. Example: group 40, whose path holds
            // folder 12 shared for reading, is cached as true.
            async Task<bool> IsDataGroupSharedAsync(long dataGroupId)
            {
                if (!dataGroupIsSharedCache.TryGetValue(dataGroupId, out var isShared))
                {
                    var path = (await DALUtils.GetPathToDataGroupAsync(_context, dataGroupId).ConfigureAwait(false)).Select(g => g.Id).ToList();
                    isShared = copyOptions.Shares.Any(s => s.ObjectType == ObjectPermissionsObjectType.FOLDER && path.Contains(s.ObjectId) && s.CanRead);
                    dataGroupIsSharedCache.Add(dataGroupId, isShared);
                }
                return isShared;
            }

            // Records the entity as a reference, keeps it Unchanged and clears every RelatedEntity
            // navigation that has a foreign key property. The keys keep their values, so the
            // entity points at existing rows only by Id.
            void AddReference(IBaseEntity entity)
            {
                copyOptions.BeingReferenced.Add(entity);
                entity.EntityState = EntityState.Unchanged;
                foreach (var prop in entity.GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(RelatedEntity))))
                {
                    if (prop.GetCustomAttribute<RelatedEntity>().IdentifierPropertyName != null)
                        prop.SetValue(entity, null);
                }
            }

            // Unlinks the entity the same way as AddReference, but records it in Ignored.
            void Ignore(IBaseEntity entity)
            {
                copyOptions.Ignored.Add(entity);
                entity.EntityState = EntityState.Unchanged;
                foreach (var prop in entity.GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(RelatedEntity))))
                {
                    if (prop.GetCustomAttribute<RelatedEntity>().IdentifierPropertyName != null)
                        prop.SetValue(entity, null);
                }
            }

            bool IsBeingReferenced(IBaseEntity entity)
            {
                return !IsCopiedByProperty(entity);
            }

            // Uses the entity's related list from AllEntities. The result is true when a property
            // in PropertiesToCopy has exactly the entity's type and is declared on the exact type
            // of one of those related objects. First throws when the entity is not in AllEntities,
            // so only entities from that list may be passed.
            bool IsCopiedByProperty(IBaseEntity entity)
            {
                var referencedBy = copyOptions.AllEntities.First(x => x.Item2 == entity).Item3;
                return copyOptions.PropertiesToCopy.Any(p => p.PropertyType == entity.GetType() && referencedBy.Any(r => r.GetType() == p.DeclaringType));
            }
        }

        /// <summary>
        /// Runs once the copies carry their new Ids. It copies file blobs in the Data container,
        /// clones share rows for copied data groups, and rewrites old Ids to new ones inside
        /// template definitions, dynamic field values and map definitions. Each of those groups is
        /// saved with one SaveChangesAsync when something changed. Player groups then go to the
        /// real estate service when one is registered, and the method returns only after every
        /// started blob copy has left the Pending state.
        /// </summary>
        public async Task PatchesAfterCopyAsync(CopyOptions copyOptions, IServiceProvider serviceProvider)
        {
            //make copy of all the files remaining
            var copyStates = new List<CopyState>();
            // Data containers are keyed by instance Id; a file whose StorageInstanceId has no
            // container makes the indexer below throw.
            var containers = (await _fileStoreManager.GetContainerInstancesByName(FileStoreBaseContainersName.Data).ConfigureAwait(false)).ToDictionary(c => c.InstanceId, c => c);
            // copy images
            foreach (var file in copyOptions.AllEntities.Where(e => e.Item2 is Calvora.EvtaVel.Files.File && (e.Item2 as Calvora.EvtaVel.Files.File).FileGroupId == 0))
            {
                if (copyOptions.BeingCopied.Contains(file.Item2))
                {
                    var evvavioFile = file.Item2 as Calvora.EvtaVel.Files.File;
                    if (evvavioFile.FileGroup == null && evvavioFile.StorageInstanceId != null)
                    {
                        var container = containers[evvavioFile.StorageInstanceId.Value];
                        var originalFile = await container.GetFileAsync($"{file.Item1}_{evvavioFile.Filename}", true).ConfigureAwait(false);
                        if (originalFile != null)
                        {
                            copyStates.Add(await container.CopyFileAsync(originalFile, evvavioFile.RealFileName).ConfigureAwait(false));
                        }
                        if (!string.IsNullOrEmpty(evvavioFile.ThumbnailFilename))
                        {
                            var originalThumb = await container.GetFileAsync($"{file.Item1}_{evvavioFile.ThumbnailFilename}", true).ConfigureAwait(false);
                            if (originalThumb != null)
                            {
                                copyStates.Add(await container.CopyFileAsync(originalThumb, evvavioFile.RealThumbnailFileName).ConfigureAwait(false));
                            }
                        }
                    }
                }
            }

            copyOptions.Benchmark.Add("FileCopiesStartTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();

            // A share in SharesToPatch becomes a new database row only when it targets a data
            // group in AllEntities with that original Id. The row gets Id 0, the new Id of the
            // account group under the same key and the data group's new Id. All rows are saved
            // once at the end.
            if (copyOptions.SharesToPatch.Any())
            {
                var changes = false;
                foreach (var s in copyOptions.SharesToPatch)
                {
                    foreach (var share in s.Value)
                    {
                        var dbShare = _mapper.Map<DAL.Entities.GroupObjectSpecialPermission>(share);
                        var entryFound = copyOptions.AllEntities.FirstOrDefault(e => typeof(Calvora.Common.DataGroup).IsAssignableFrom(e.Item2.GetType()) && e.Item1.Equals(dbShare.ObjectId));
                        if (entryFound.Item2 != null)
                        {
                            changes = true;
                            dbShare.Id = 0;
                            dbShare.EntityState = EntityState.Added;
                            dbShare.GroupAccountId = (long)copyOptions.AccountGroups[s.Key].Item2.GetIdentifier();
                            dbShare.ObjectId = (long)entryFound.Item2.GetIdentifier();
                            _context.GroupObjectSpecialPermissions.Add(dbShare);
                        }

                    }
                }
                if (changes)
                {
                    await _context.SaveChangesAsync().ConfigureAwait(false);
                }
            }


            //template patching

            containers = (await _fileStoreManager.GetContainerInstancesByName(FileStoreBaseContainersName.TemplateIcons).ConfigureAwait(false)).ToDictionary(c => c.InstanceId, c => c);

            // Template icon blobs sit in their own container, so the dictionary was rebuilt for it
            // just before this pass. hasChanges decides whether the template rows are saved.
            var hasChanges = false;
            var templates = copyOptions.BeingCopied.Where(c => c is Calvora.EvtaVel.Template.TemplateDefinition).Select(c => c as Calvora.EvtaVel.Template.TemplateDefinition).ToList();
            var templateIds = templates.Select(c => c.Id).ToList();
            // Rows are loaded tracked and keyed by the new Ids; a copied template without a row
            // makes the indexer below throw.
            var dbTemplates = await _context.Templates.AsTracking().Where(f => templateIds.Contains(f.Id)).ToDictionaryAsync(f => f.Id, f => f).ConfigureAwait(false);
            foreach (var template in templates)
            {
                var dbTemplate = dbTemplates[template.Id];
                dbTemplate.SkipBeforeTrack = true;
                foreach (var file in template.Files.Where(f => f.File != null))
                {
                    // Files with no original Id in the map leave the template text as it is.
                    if (copyOptions.FilesToOriginalId.TryGetValue(file.File, out var oId))
                    {
                        // Example with file 15 renamed to 230: evvavio-id="15" becomes evvavio-id="230",
                        // <fileId>15</fileId> becomes <fileId>230</fileId>, and the icon path
                        // prefix images/template/15_ becomes images/template/230_. The closing
                        // quote, closing tag or underscore keeps 15 from matching 150. Every
                        // occurrence is replaced.
                        if (!oId.Equals(file.File.Id) && !string.IsNullOrEmpty(dbTemplate.Definition))
                        {
                            // ContentSource is rewritten only inside the Definition check above,
                            // so a template with an empty Definition keeps its ContentSource
                            // unchanged.
                            if (!string.IsNullOrEmpty(dbTemplate.ContentSource))
                            {
                                var oldText = "evvavio-id=\"" + oId.ToString() + "\"";
                                var newText = "evvavio-id=\"" + file.File.Id.ToString() + "\"";
                                dbTemplate.ContentSource = Regex.Replace(dbTemplate.ContentSource, oldText, newText, RegexOptions.IgnoreCase);
                            }
                            //flag need of save
                            hasChanges = true;
                            var oldTextString = "<fileId>" + oId.ToString() + "</fileId>";
                            var newTextString = "<fileId>" + file.File.Id.ToString() + "</fileId>";
                            dbTemplate.Definition = Regex.Replace(dbTemplate.Definition, oldTextString, newTextString, RegexOptions.IgnoreCase);
                            // If it is a image file we need to patch the [{"source":"images/template/1_1_icon.png","isFallback":false}
                            var oldTextSource = "<source>images/template/" + oId.ToString() + "_";
                            var newTextSource = "<source>images/template/" + file.File.Id.ToString() + "_";
                            dbTemplate.Definition = Regex.Replace(dbTemplate.Definition, oldTextSource, newTextSource, RegexOptions.IgnoreCase);
                        }
                    }
                }
                // An icon with a storage instance is copied under a new name in which every run of
                // digits is replaced by the new template Id; for template 88, 12_icon.png becomes
                // 88_icon.png. The row is updated to that name.
                if (!string.IsNullOrEmpty(dbTemplate.IconFileName) && dbTemplate.IconStorageInstanceId != null)
                {
                    var container = containers[dbTemplate.IconStorageInstanceId.Value];
                    var originalThumb = await container.GetFileAsync(dbTemplate.IconFileName, true).ConfigureAwait(false);
                    if (originalThumb != null)
                    {
                        dbTemplate.IconFileName = Regex.Replace(dbTemplate.IconFileName, @"\d+", template.Id.ToString());
                        copyStates.Add(await container.CopyFileAsync(originalThumb, dbTemplate.IconFileName).ConfigureAwait(false));
                        hasChanges = true;
                    }
                }

            }
            copyOptions.Benchmark.Add("TemplateRetrievalTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();
            if (hasChanges)
            {
                await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            copyOptions.Benchmark.Add("TemplateSaveTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();

            hasChanges = false;
            // Display template dynamic fields use the same scheme: rows are tracked and keyed by
            // new Id, and a value that starts with the old file Id and an underscore gets the new
            // Id. Example: 15_photo.jpg becomes 230_photo.jpg, while 3_a;15_b is left alone.
            var displayTemplateDynamicFields = copyOptions.BeingCopied.Where(c => c is Calvora.EvtaVel.Display.DisplayTemplateDynamicField).Select(c => c as Calvora.EvtaVel.Display.DisplayTemplateDynamicField).ToList();
            var displayTemplateDynamicFieldsId = displayTemplateDynamicFields.Select(c => c.Id).ToList();
            var dbDTDFields = await _context.PlayerDisplayTemplateDynamicInputValues.AsTracking().Where(f => displayTemplateDynamicFieldsId.Contains(f.Id)).ToDictionaryAsync(f => f.Id, f => f).ConfigureAwait(false);
            foreach (var dtdfield in displayTemplateDynamicFields)
            {
                var dField = dbDTDFields[dtdfield.Id];
                dField.SkipBeforeTrack = true;
                var file = dtdfield.File;
                if (file != null && copyOptions.FilesToOriginalId.TryGetValue(file, out var oId))
                {
                    if (!oId.Equals(file.Id) && !string.IsNullOrEmpty(dField.InputValue))
                    {
                        //only update the ones that are for the specific file... "^" for the first file and not other files that might be referenced by the input value
                        var oldText = "^" + oId.ToString() + "_";
                        var newText = file.Id.ToString() + "_";
                        dField.InputValue = Regex.Replace(dField.InputValue, oldText, newText, RegexOptions.IgnoreCase);
                        hasChanges = true;
                    }
                }

            }
            copyOptions.Benchmark.Add("DisplayTemplateDynamicFieldsRetrievalTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();
            if (hasChanges)
            {
                await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            copyOptions.Benchmark.Add("DisplayTemplateDynamicFieldsSaveTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();

            hasChanges = false;
            // For each map with a definition, every link target is looked up. When a point's
            // original Id differs from its new one, every matching id entry in the definition is
            // replaced. Rows are tracked and keyed by the new Id.
            var maps = copyOptions.BeingCopied.Where(c => c is DirectoryMap).Select(c => c as DirectoryMap).ToList();
            var mapsIds = maps.Select(c => c.Id).ToList();
            var dbMaps = await _context.DirectoryFloors.AsTracking().Where(f => mapsIds.Contains(f.Id)).ToDictionaryAsync(f => f.Id, f => f).ConfigureAwait(false);
            foreach (var map in maps.Where(m => !string.IsNullOrEmpty(m.Definition)))
            {
                var dbMap = dbMaps[map.Id];
                dbMap.SkipBeforeTrack = true;
                foreach (var link in map.PathPoints.SelectMany(p => p.links))
                {
                    if (copyOptions.PointsToOriginalId.TryGetValue(link.targetPoint, out var oId))
                    {
                        if (!oId.Equals(link.targetPoint.Id) && !string.IsNullOrEmpty(dbMap.Definition))
                        {
                            // Map definitions hold HTML-encoded JSON. The closing &quot; keeps
                            // point 15 from matching 150.
                            var oldText = "{&quot;id&quot;:&quot;" + oId.ToString() + "&quot;";
                            var newText = "{&quot;id&quot;:&quot;" + link.targetPoint.Id.ToString() + "&quot;";
                            //flag need of save
                            dbMap.Definition = Regex.Replace(dbMap.Definition, oldText, newText, RegexOptions.IgnoreCase);
                            hasChanges = true;
                        }
                    }
                }

            }
            copyOptions.Benchmark.Add("MapRetrievalTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();
            if (hasChanges)
            {
                await _context.SaveChangesAsync().ConfigureAwait(false);
            }
            copyOptions.Benchmark.Add("MapSaveTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
            copyOptions.Stopwatch.Restart();
            // Handle the player groups patching (like moving players to the correct group)
            var servicesManager = serviceProvider.GetService(typeof(IRealEstateServices)) as IRealEstateServices;
            if (servicesManager != null)
            {
                await servicesManager.AssociatePlayerGroupesAfterCopyAsync(copyOptions.AllEntities.Where(c => c.Item2 is PlayerDefinition).ToDictionary(e => (long)e.Item1, e => (e.Item2 as PlayerDefinition).Id)).ConfigureAwait(false);
                copyOptions.Benchmark.Add("RealEstateSaveTime", copyOptions.Stopwatch.Elapsed.TotalSeconds);
                copyOptions.Stopwatch.Restart();
            }

            //wait for all file to be copied manually
            CopyState copyState;
            // Polls the first copy in the list once a second. Any status other than Pending
            // removes it from the list, and the loop ends when the list is empty.
            while ((copyState = copyStates.FirstOrDefault()) != null)
            {
                if (await copyState.GetStatusAsync().ConfigureAwait(false) == CopyStatus.Pending)
                {
                    await Task.Delay(1000).ConfigureAwait(false);
                }
                else
                {
                    copyStates.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Adds the entity to each list declared directly on AccountGroupWithChildren and marked
        /// RelatedEntityList whose element type accepts it, skipping lists that already contain it.
        /// An entity that matches several element types is added to each of those lists.
        /// </summary>
        internal static void MoveEntityToGroup(IBaseEntity entity, AccountGroupWithChildren accountGroup)
        {
            foreach (var prop in typeof(AccountGroupWithChildren).GetProperties().Where(p => p.DeclaringType == typeof(AccountGroupWithChildren) && p.GetCustomAttribute(typeof(RelatedEntityList)) != null))
            {
                if (prop.PropertyType.GetGenericArguments()[0].IsAssignableFrom(entity.GetType()) && !(bool)prop.GetValue(accountGroup).GetType().GetMethod("Contains").Invoke(prop.GetValue(accountGroup), new object[] { entity }))
                {
                    prop.GetValue(accountGroup).GetType().GetMethod("Add").Invoke(prop.GetValue(accountGroup), new object[] { entity });
                }
            }
        }

        #endregion

    }
}
