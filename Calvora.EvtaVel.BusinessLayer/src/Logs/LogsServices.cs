/*
 * Reads and writes log entries and application sessions, turning their session and entity-type
 * objects into database ids before anything is persisted. Entity class names are resolved through
 * a static, process-wide name-to-id dictionary that is loaded lazily and guarded by a static
 * MasterSlavesLock: lookups take the slave side, while loading, clearing and creating types take
 * the master side. Session Guids are resolved through a second static cache backed by the
 * ApplicationSessions table. Save methods first run the validation steps, which mutate the passed
 * objects, then check access and persist through a repository.
 */
using AutoMapper;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.Common.Threading;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.BusinessLayer.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ApplicationSession = Calvora.Common.Logging.ApplicationSession;
using EntityType = Calvora.DAL.Entities.EntityType;

namespace Calvora.EvtaVel.BusinessLayer.Logs
{
    public class LogsServices : EvvavioBaseServices
    {
        /// <summary>
        /// Shared by every instance and keyed by entity class name; null means not loaded yet, so
        /// the next lookup reloads it from the EntityTypes table.
        /// </summary>
        private static Dictionary<string, long>? EntityTypes = null;

        private static MasterSlavesLock typeCreationLock = new MasterSlavesLock();

        public LogsServices(IxraNix context, IAuthorizationService authorizationService, IMapper mapper, HierarchyServices? hierarchyServices = null, IRepositoryProvider? repositoryProvider = null, Microsoft.Extensions.Logging.ILogger? logger = null) : base(context, authorizationService, mapper, hierarchyServices, repositoryProvider: repositoryProvider, logger: logger)
        {
        }

        /// <summary>
        /// Looks up only and never creates a type; returns null for an unknown name. If the
        /// dictionary was cleared between the load and taking the slave lock, it reads the table
        /// directly for this call without caching the result.
        /// </summary>
        public static async Task<long?> GetEntityTypeId(string className, IxraNix context)
        {
            await InitEntityTypesList(context).ConfigureAwait(false);
            await typeCreationLock.EnterSlaveLockAsync().ConfigureAwait(false);
            try
            {
                var types = EntityTypes ?? await context.EntityTypes.ToDictionaryAsync(e => e.ClassName, e => e.Id).ConfigureAwait(false);
                if (types.TryGetValue(className, out var val))
                    return val;
                return null;
            }
            finally
            {
                typeCreationLock.ExitSlaveLock();
            }
        }

        /// <summary>
        /// The null check runs before the master lock is taken, so concurrent first callers may
        /// each load the table; each load replaces the dictionary with a fresh copy.
        /// </summary>
        private static async Task InitEntityTypesList(IxraNix context)
        {
            if (EntityTypes == null)
            {
                await typeCreationLock.EnterMasterLockAsync().ConfigureAwait(false);
                try
                {
                    EntityTypes = await context.EntityTypes.ToDictionaryAsync(e => e.ClassName, e => e.Id).ConfigureAwait(false);
                }
                finally
                {
                    typeCreationLock.ExitMasterLock();
                }
            }
        }

        public async Task<IEnumerable<Calvora.Common.Logging.Log>> SearchLogs(LogsQuery logsQuery)
        {
            // A subject type missing from the registry gives an empty result.
            var subjectTypeIdOrNull = await GetEntityTypeId(logsQuery.SubjectType.FullName!, _context).ConfigureAwait(false);
            if (!subjectTypeIdOrNull.HasValue)
                return new List<Calvora.Common.Logging.Log>();
            var subjectTypeId = subjectTypeIdOrNull.Value;

            // All four filters are equality matches, so SubjectDetail must match exactly as well;
            // matching rows are loaded first and then mapped one by one.
            var queryables = await _context.Logs.Where(l => l.LogCode == (long)logsQuery.LogCode && l.SubjectEntityTypeId == subjectTypeId && l.SubjectEntityId == logsQuery.SubjectId && l.SubjectDetail == logsQuery.SubjectDetails).ToListAsync().ConfigureAwait(false);
            List<Calvora.Common.Logging.Log> commonLogs = new List<Calvora.Common.Logging.Log>();
            foreach (var log in queryables)
            {
                commonLogs.Add(_mapper.Map<Calvora.Common.Logging.Log>(log));
            }
            return commonLogs;
        }

        /// <summary>
        /// Reverse lookup scans the dictionary values. When no id matches, FirstOrDefault yields a
        /// default pair whose Key is null, so the method returns null.
        /// </summary>
        public static async Task<string?> GetEntityClassName(long id, IxraNix context)
        {
            await InitEntityTypesList(context).ConfigureAwait(false);
            await typeCreationLock.EnterSlaveLockAsync().ConfigureAwait(false);
            try
            {
                var types = EntityTypes ?? await context.EntityTypes.ToDictionaryAsync(e => e.ClassName, e => e.Id).ConfigureAwait(false);
                return types.FirstOrDefault(e => e.Value == id).Key;
            }
            finally
            {
                typeCreationLock.ExitSlaveLock();
            }
        }
        /// <summary>
        /// Takes the master lock synchronously; the next lookup or create reloads the dictionary
        /// from the database.
        /// </summary>
        public static void ClearEntityTypesList()
        {
            typeCreationLock.EnterMasterLock();
            try
            {
                EntityTypes = null;
            }
            finally
            {
                typeCreationLock.ExitMasterLock();
            }
        }

        public async Task<ApplicationSession?> GetSession(long id)
        {
            // The access check runs against a stub carrying only the id, before the stored entity
            // is fetched.
            await this.CheckAccessToEntityAsync(new ApplicationSession() { Id = id }, Operations.Read).ConfigureAwait(false);
            return (await _repositoryProvider.GetRepository(typeof(ApplicationSession)).GetAsync(id).ConfigureAwait(false) as ApplicationSession);
        }

        public async Task<Calvora.Common.Logging.Log?> GetLog(long logId)
        {
            await this.CheckAccessToEntityAsync(new Calvora.Common.Logging.Log() { Id = logId }, Operations.Read).ConfigureAwait(false);
            return (await _repositoryProvider.GetRepository(typeof(Calvora.Common.Logging.Log)).GetAsync(logId).ConfigureAwait(false) as Calvora.Common.Logging.Log);
        }

        public async Task<IEnumerable<Calvora.Common.Logging.Log>> GetLogs()
        {
            // The whole table is loaded; because Select is deferred, mapping runs only when the
            // caller enumerates the result.
            return (await _context.Logs.ToListAsync().ConfigureAwait(false)).Select(l => _mapper.Map<Calvora.Common.Logging.Log>(l));
        }

        public async Task<SaveResult> SaveLog(Calvora.Common.Logging.Log log, IEnumerable<IBaseEntity>? resourcesToDelete = null)
        {
            // ProcessLog runs before the access check because it replaces the session and type
            // objects with ids; on failure, nothing is checked or persisted.
            if (!await ProcessLog(log).ConfigureAwait(false))
                return new SaveResult() { Result = SaveResultTypes.Failed };
            await this.CheckAccessToEntityAsync(log, Operations.Create).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(Calvora.Common.Logging.Log)).PersistAsync(log, resourcesToDelete).ConfigureAwait(false);
        }

        public async Task<IEnumerable<ApplicationSession>> GetSessions()
        {
            return (await _context.ApplicationSessions.ToListAsync().ConfigureAwait(false)).Select(l => _mapper.Map<ApplicationSession>(l));
        }

        /// <summary>
        /// Mutates the log in place, and a log that fails partway may already have its session
        /// replaced by an id. Returns false when the session is missing or unknown, or when no
        /// positive subject type id results.
        /// </summary>
        private async Task<bool> ProcessLog(Calvora.Common.Logging.Log log)
        {
            if (log.ApplicationSession == null)
            {
                _logger?.LogWarning("Session is null for log {@Log}", log.Id);
                return false;
            }
            if (!await _ValidateSession(log.ApplicationSession).ConfigureAwait(false))
            {
                _logger?.LogWarning("The session is invalid for log {@Log}", log.Id);
                return false;
            }
            else
            {
                // Only the foreign key is kept and the navigation object is dropped, so persisting
                // does not also write the session.
                log.ApplicationSessionId = log.ApplicationSession.Id;
                log.ApplicationSession = null;
            }

            // With no class name, the SubjectEntityTypeId already on the log is kept and still has
            // to be positive below.
            if (!string.IsNullOrEmpty(log.SubjectEntityType?.ClassName))
            {
                var typeId = await GetEntityTypeId(log.SubjectEntityType.ClassName, _context).ConfigureAwait(false);
                if (typeId.HasValue)
                    log.SubjectEntityTypeId = typeId.Value;
                else
                {
                    _logger?.LogInformation("Creating entity type for {@Classname}", log.SubjectEntityType.ClassName);
                    log.SubjectEntityTypeId = await CreateEntityTypeAsync(log.SubjectEntityType.ClassName).ConfigureAwait(false);
                }
            }
            // This also catches CreateEntityTypeAsync returning 0 for a class name that does not
            // resolve to a type.
            if (log.SubjectEntityTypeId <= 0)
            {
                _logger?.LogWarning("The entity could not be found for log {@Log}", log.Id);
                return false;
            }
            log.SubjectEntityType = null;
            return true;
        }

        /// <summary>
        /// All logs go into one repository batch. An invalid log is skipped with a warning rather
        /// than failing the batch: with three logs where one has no session, two are persisted and
        /// EndBatch's result is returned.
        /// </summary>
        public async Task<SaveResult> SaveLogs(IEnumerable<Calvora.Common.Logging.Log> logs)
        {
            var repo = _repositoryProvider.GetRepository(typeof(Calvora.Common.Logging.Log));
            repo.BeginBatch();
            foreach (var log in logs)
            {
                if (!await ProcessLog(log).ConfigureAwait(false))
                {
                    _logger?.LogWarning("Invalid log received {Log}", JsonConvert.SerializeObject(log));
                    continue;
                }
                await this.CheckAccessToEntityAsync(log, Operations.Create).ConfigureAwait(false);
                await repo.PersistAsync(log).ConfigureAwait(false);
            }
            return await repo.EndBatch().ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves the source entity type the same way ProcessLog resolves subject types, then
        /// fills session.Id from the Guid cache or the database. Returns false when no stored
        /// session has the Guid.
        /// </summary>
        internal async Task<bool> _ValidateSession(ApplicationSession session)
        {
            if (session == null)
                return false;

            if (!string.IsNullOrEmpty(session.SourceEntityType?.ClassName))
            {
                var typeId = await GetEntityTypeId(session.SourceEntityType.ClassName, _context).ConfigureAwait(false);
                if (typeId.HasValue)
                    session.SourceEntityTypeId = typeId.Value;
                else
                    session.SourceEntityTypeId = await CreateEntityTypeAsync(session.SourceEntityType.ClassName).ConfigureAwait(false);
            }
            // A null or positive id drops the navigation object. An id of 0 or less, for example
            // from an unresolvable class name, fails only when the Guid is empty; otherwise
            // validation continues with SourceEntityType still attached.
            if (session.SourceEntityTypeId == null || session.SourceEntityTypeId > 0)
            {
                session.SourceEntityType = null;
            }
            else if (session.Guid == Guid.Empty)
            {
                return false;
            }

            var sessionId = GetApplicationSessionId(session.Guid);
            if (!sessionId.HasValue)
            {
                var dbSession = await _context.ApplicationSessions.Where(s => s.Guid == session.Guid).FirstOrDefaultAsync().ConfigureAwait(false);
                if (dbSession == null)
                    return false;
                // Copies the stored row onto the passed session object, so the caller's instance
                // reflects the database values before the update access check.
                _mapper.Map(dbSession, session);
                await this.CheckAccessToEntityAsync(session, Operations.Update).ConfigureAwait(false);
                // TryAdd leaves an existing entry in place if another caller cached the same Guid
                // first.
                _ = SessionCache.TryAdd(session.Guid, dbSession.Id);
            }
            else
            {
                // A cache hit only sets the id and skips the update access check made on a miss.
                session.Id = sessionId.Value;
            }

            return true;
        }

        /// <summary>
        /// Resolves the parent session's Guid to an id through the cache or the database and sets
        /// both the parent's Id and ParentSessionId. A session without a parent always passes.
        /// </summary>
        internal async Task<bool> _ValidateParentSession(ApplicationSession session)
        {
            // Guid is a value type, so this is true whenever ParentSession is set, including for
            // an empty Guid.
            if (session.ParentSession?.Guid != null)
            {
                var parentSessionId = GetApplicationSessionId(session.ParentSession.Guid);
                if (!parentSessionId.HasValue)
                {
                    // The projection gives null both when no row matches and when the stored id is
                    // not positive.
                    parentSessionId = await _context.ApplicationSessions.Where(s => s.Guid == session.ParentSession.Guid).Select(s => s.Id > 0 ? s.Id : (long?)null).FirstOrDefaultAsync().ConfigureAwait(false);
                    if (parentSessionId == null)
                        return false;
                    if (parentSessionId != null)
                        _ = SessionCache.TryAdd(session.ParentSession.Guid, parentSessionId.Value);
                }
                session.ParentSession.Id = parentSessionId.Value;
                session.ParentSessionId = parentSessionId.Value;
            }
            return true;
        }

        /// <summary>
        /// Process-wide and filled only by the validation methods above; the code shown has no
        /// removal.
        /// </summary>
        internal static ConcurrentDictionary<Guid, long> SessionCache = new ConcurrentDictionary<Guid, long>();

        internal long? GetApplicationSessionId(Guid guid)
        {
            if (SessionCache.TryGetValue(guid, out var id))
            {
                return id;
            }
            return null;
        }

        public async Task<SaveResult> SaveSession(ApplicationSession session, IEnumerable<IBaseEntity>? resourcesToDelete = null)
        {
            // The result is not checked, so a session whose Guid is not stored yet still goes on
            // to be persisted.
            await _ValidateSession(session).ConfigureAwait(false);
            if (!await _ValidateParentSession(session).ConfigureAwait(false))
                return new SaveResult() { Result = SaveResultTypes.Failed };
            // Only ParentSessionId is kept so the parent row is not written again.
            session.ParentSession = null;

            await this.CheckAccessToEntityAsync(session, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(ApplicationSession)).PersistAsync(session, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns 0 when the class name does not resolve to a loaded type; otherwise returns the
        /// existing or newly created id.
        /// </summary>
        private async Task<long> CreateEntityTypeAsync(string className)
        {
            if (Calvora.Common.ReflectionUtils.GetTypeFromString(className) == null)
                return 0;
            var typeId = 0L;
            await InitEntityTypesList(_context).ConfigureAwait(false);
            await typeCreationLock.EnterMasterLockAsync().ConfigureAwait(false);
            try
            {
                // Reloads if the dictionary was cleared between InitEntityTypesList and taking the
                // master lock; the key is checked again under the lock so concurrent creators
                // reuse one id.
                EntityTypes ??= await _context.EntityTypes.ToDictionaryAsync(e => e.ClassName, e => e.Id).ConfigureAwait(false);
                if (!EntityTypes!.ContainsKey(className))
                {
                    // The new id is the largest stored id plus one: with ids 1 to 7 it is 8, and
                    // on an empty table FirstOrDefault gives 0, so it is 1.
                    typeId = ((await _context.EntityTypes.OrderByDescending(e => e.Id).Select(e => e.Id).FirstOrDefaultAsync().ConfigureAwait(false))) + 1;
                    _context.EntityTypes.Add(new EntityType() { Id = typeId, ClassName = className });
                    // SaveChangesAsync also writes any other changes pending on the same context.
                    await _context.SaveChangesAsync().ConfigureAwait(false);
                    EntityTypes?.Add(className, typeId);
                }
                else
                {
                    typeId = EntityTypes[className];
                }
            }
            finally
            {
                typeCreationLock.ExitMasterLock();
            }
            return typeId;
        }
    }
}
