namespace Calvora.EvtaVel.BusinessLayer.Data.Parkings
{
    using Authorizations;
    using Calvora.Common;
    using Calvora.Common.DataHandler;
    using Calvora.EvtaVel.BusinessLayer.Identities;
    using Calvora.EvtaVel.BusinessLayer.Repositories;
    using Calvora.EvtaVel.Data;
    using Calvora.EvtaVel.Data.Parkings;
    using AutoMapper;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Parkings services
    /// </summary>
    public class ParkingsServices : EvvavioBaseServices
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">IxraNix</param>
        /// <param name="authorizationService">AuthorizationService</param>
        /// <param name="repositoryProvider">RepositoryProvider</param>
        /// <param name="mapper">Mapper</param>
        public ParkingsServices(DAL.Entities.IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper) : base(context, authorizationService, mapper, null, repositoryProvider: repositoryProvider)
        {

        }

        /// <summary>
        /// Get parking ID by parking key
        /// </summary>
        /// <param name="parkingKey">Parking key</param>
        /// <returns>Parking ID</returns>
        public async Task<long> GetParkingIdByKeyAsync(string parkingKey)
        {
            return await _context.Parkings.Where(p => p.ParkingKey == parkingKey).Select(p => p.Id).FirstOrDefaultAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Get parkings
        /// </summary>
        /// <param name="accountGroup">Account group</param>
        /// <returns>Parkings</returns>
        public async Task<IEnumerable<Parking>> GetParkingsAsync(long accountGroup)
        {
            await CheckAccessToEntityAsync(new AccountGroup() { Id = accountGroup }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(List<Parking>)).GetAsync(accountGroup).ConfigureAwait(false) as IEnumerable<Parking>;
        }

        /// <summary>
        /// Get parking by ID
        /// </summary>
        /// <param name="parkingId">Parking ID</param>
        /// <param name="validateAccess">Validate access to parking</param>
        /// <returns>Parking if exists, null otherwise</returns>
        public async Task<Parking> GetParkingByIdAsync(long parkingId, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new Parking() { Id = parkingId }, Operations.Read).ConfigureAwait(false);
            }

            return await _repositoryProvider.GetRepository(typeof(Parking)).GetAsync(parkingId).ConfigureAwait(false) as Parking;
        }

        /// <summary>
        /// Validate parking username and password
        /// </summary>
        /// <param name="username">Parking username</param>
        /// <param name="password">Parking password</param>
        /// <returns>Parking user if credentials are valid, null otherwise</returns>
        public async Task<ParkingUser> ValidateParkingUsername(string username, string password)
        {
            return await ValidateParkingUsername(username, password, _context, _repositoryProvider).ConfigureAwait(false);
        }

        /// <summary>
        /// Validate parking username and password
        /// </summary>
        /// <param name="username">Parking username</param>
        /// <param name="password">Parking password</param>
        /// <param name="context">Data context</param>
        /// <param name="repositoryProvider">RepositoryProvider</param>
        /// <returns>Parking user if credentials are valid, null otherwise</returns>
        public static async Task<ParkingUser> ValidateParkingUsername(string username, string password, DAL.Entities.IxraNix context, IRepositoryProvider repositoryProvider)
        {
            ParkingUser parkingUser = await context.ParkingUsers.Where(u => u.Username == username)
                .Select(u =>
                new ParkingUser()
                {
                    Id = u.Id,
                    UserName = u.Username,
                    Password = u.Password
                }
                ).FirstOrDefaultAsync().ConfigureAwait(false);
            if (parkingUser == null || parkingUser.Password != password)
                return null;
            return await repositoryProvider.GetRepository(typeof(ParkingUser)).GetAsync(parkingUser.Id).ConfigureAwait(false) as ParkingUser;
        }

        /// <summary>
        /// Get parking by parking key
        /// </summary>
        /// <param name="parkingKey">Parking key</param>
        /// <param name="validateAccess">Validate access to parking</param>
        /// <returns>Parking if exists, null otherwise</returns>
        public async Task<Parking> GetParkingByKeyAsync(string parkingKey, bool validateAccess = true)
        {
            var parkingId = await GetParkingIdByKeyAsync(parkingKey).ConfigureAwait(false);
            if (parkingId == 0)
                return null;
            return await GetParkingByIdAsync(parkingId, validateAccess).ConfigureAwait(false);
        }

        /// <summary>
        /// Get last parking entries by parking key
        /// </summary>
        /// <param name="parkingKey">Parking key</param>
        /// <param name="maxNumber">Max of entries</param>
        /// <returns>Parking entries</returns>
        public async Task<IEnumerable<ParkingEntry>> GetLastParkingEntriesByParkingKeyAsync(string parkingKey, int maxNumber = 1)
        {
            var parkingId = await GetParkingIdByKeyAsync(parkingKey).ConfigureAwait(false);
            if (parkingId == 0)
                return new List<ParkingEntry>();
            return await GetLastParkingEntriesByParkingIdAsync(parkingId, maxNumber).ConfigureAwait(false);
        }

        /// <summary>
        /// Get parking entry by id
        /// </summary>
        /// <param name="parkingEntryId">Identifier of the parking entry</param>
        /// <returns>Parking entry if exists, null otherwise</returns>
        public async Task<ParkingEntry> GetParkingEntryAsync(long parkingEntryId)
        {
            await CheckAccessToEntityAsync(new ParkingEntry() { Id = parkingEntryId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(ParkingEntry)).GetAsync(parkingEntryId).ConfigureAwait(false) as ParkingEntry;
        }

        /// <summary>
        /// Get last parking entries by identifier of the parking
        /// </summary>
        /// <param name="parkingId">Parking identifier</param>
        /// <param name="maxNumber">Max of entries</param>
        /// <param name="validateAccess">Validate access to parking</param>
        /// <returns>Parking entries</returns>
        public async Task<IEnumerable<ParkingEntry>> GetLastParkingEntriesByParkingIdAsync(long parkingId, int maxNumber = 1, bool validateAccess = true)
        {
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(new Parking() { Id = parkingId }, Operations.Read).ConfigureAwait(false);
            }

            List<ParkingEntry> entries = new List<ParkingEntry>();
            List<DAL.Entities.ParkingEntry> dbEntries = new List<DAL.Entities.ParkingEntry>();
            if (maxNumber > 1)
            {
                dbEntries = await _context.ParkingEntries.Where(h => h.ParkingId == parkingId).OrderByDescending(h => h.Id).Take(maxNumber).ToListAsync().ConfigureAwait(false);
            }
            else
            {
                var parkingEntry = await _context.ParkingEntries.Where(h => h.ParkingId == parkingId).OrderByDescending(h => h.Id).FirstOrDefaultAsync().ConfigureAwait(false);
                if (parkingEntry != null)
                {
                    dbEntries.Add(parkingEntry);
                }
            }

            foreach (var dbEntry in dbEntries)
            {
                entries.Add(_mapper.Map<ParkingEntry>(dbEntry));
            }

            return entries;
        }

        /// <summary>
        /// Get parking user by id
        /// </summary>
        /// <param name="parkingUserId">Parking user identifier</param>
        /// <returns>Parking user if exists, null otherwise</returns>
        public async Task<ParkingUser> GetParkingUserAsync(long parkingUserId)
        {
            await CheckAccessToEntityAsync(new ParkingUser() { Id = parkingUserId }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(ParkingUser)).GetAsync(parkingUserId).ConfigureAwait(false) as ParkingUser;
        }

        /// <summary>
        /// Get parking users by account group
        /// </summary>
        /// <param name="accountGroup">Account group</param>
        /// <returns>Parking users of the account group</returns>
        public async Task<IEnumerable<ParkingUser>> GetParkingUsersAsync(long accountGroup)
        {
            await CheckAccessToEntityAsync(new AccountGroup() { Id = accountGroup }, Operations.Read).ConfigureAwait(false);

            return await _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup), typeof(List<ParkingUser>)).GetAsync(accountGroup).ConfigureAwait(false) as IEnumerable<ParkingUser>;
        }

        /// <summary>
        /// Persist parking
        /// </summary>
        /// <param name="parking">Parking</param>
        /// <param name="resourcesToDelete">Resources to delete</param>
        /// <returns>Save result</returns>
        public async Task<SaveResult> SaveParkingAsync(Parking parking, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(parking, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            var result = await _repositoryProvider.GetRepository(typeof(Parking)).PersistAsync(parking, resourcesToDelete).ConfigureAwait(false);

            if (result.Result == SaveResultTypes.Updated)
                await GenerateParkingKeyForParkingAsync(parking.Id).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// Persist parking user
        /// </summary>
        /// <param name="parkingUser">ParkingUser</param>
        /// <param name="resourcesToDelete">Resources to delete</param>
        /// <returns>Save result</returns>
        public async Task<SaveResult> SaveParkingUserAsync(ParkingUser parkingUser, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(parkingUser, Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(ParkingUser)).PersistAsync(parkingUser, resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Persist parking entry
        /// </summary>
        /// <param name="parkingEntry">ParkingEntry</param>
        /// <param name="resourcesToDelete">Resources to delete</param>
        /// <returns>Save result</returns>
        public async Task<SaveResult> SaveParkingEntryAsync(ParkingEntry parkingEntry, IEnumerable<IBaseEntity> resourcesToDelete = null)
        {
            await CheckAccessToEntityAsync(parkingEntry, Operations.Create).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete, Operations.Delete).ConfigureAwait(false);

            var repo = _repositoryProvider.GetRepository(typeof(ParkingEntry));

            bool creatingParking = (parkingEntry.Parking?.Id == 0);

            if (Identity is ParkingUserIdentity)
            {
                if (await _context.Parkings.AnyAsync(p => p.Id == parkingEntry.ParkingId && p.Blocked == 1).ConfigureAwait(false))
                    throw new ParkingBlockedException();

                parkingEntry.ParkingUserId = (Identity as ParkingUserIdentity).Id;
            }

            var result = await repo.PersistAsync(parkingEntry, resourcesToDelete).ConfigureAwait(false);

            if (result.Result != SaveResultTypes.Skipped && creatingParking)
            {
                DAL.Entities.ParkingEntry entry = await _context.ParkingEntries.FindAsync(result.Identifier).ConfigureAwait(false);
                if (entry != null)
                    await GenerateParkingKeyForParkingAsync(entry.ParkingId).ConfigureAwait(false);
            }

            return result;
        }

        /// <summary>
        /// Generate parking key for identifier
        /// </summary>
        /// <param name="parkingId">Parking identifier</param>
        /// <returns>Task</returns>
        private async Task GenerateParkingKeyForParkingAsync(long parkingId)
        {
            var parking = await _context.Parkings.FindAsync(parkingId).ConfigureAwait(false);
            var parkingName = parking.Name.Trim();
            var pattern = @"[^A-Za-z0-9._\-]";
            parkingName = Regex.Replace(parkingName, pattern, String.Empty, RegexOptions.IgnoreCase);
            int parkingKeyNameLength = parkingName.Length > 8 ? 8 : parkingName.Length;
            parkingName = parkingName.Substring(0, parkingKeyNameLength);
            if (String.IsNullOrEmpty(parkingName))
            {
                parkingName = Guid.NewGuid().ToString().Substring(0, 8);
            }
            parkingName = parkingName.ToUpper();

            _context.Entry(parking);
            parking.ParkingKey = $"{parking.Id}_{parkingName}";
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Delete parking
        /// </summary>
        /// <param name="parkingId">Parking identifier</param>
        /// <returns>Delete result</returns>
        public async Task<DeleteResult> DeleteParkingAsync(long parkingId)
        {
            var parking = new Parking() { Id = parkingId };
            await CheckAccessToEntityAsync(parking, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(Parking)).DeleteAsync(parking).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete parking user
        /// </summary>
        /// <param name="userId">Parking user identifier</param>
        /// <returns>Delete result</returns>
        public async Task<DeleteResult> DeleteParkingUserAsync(long userId)
        {
            var parking = new ParkingUser() { Id = userId };
            await CheckAccessToEntityAsync(parking, Operations.Delete).ConfigureAwait(false);

            return await _repositoryProvider.GetRepository(typeof(ParkingUser)).DeleteAsync(parking).ConfigureAwait(false);
        }

        /// <summary>
        /// Get all accessible parkings
        /// </summary>
        /// <returns>Parkings that the actual identity can access</returns>
        public async Task<List<Parking>> GetAllAccessibleParkingsAsync()
        {
            var groups = Identity.GetAccessGraph().FlatHierarchy.Where(e => e.NodeType == typeof(AccountGroup) && e.CanRead).Select(g => Convert.ToInt64(g.ObjectId));

            var dbList = await ParkingRepository.GetQuery(_context).Where(r => groups.Contains((long)r.GroupAccountId)).ToListAsync().ConfigureAwait(false);

            List<Parking> resultParkings = new List<Parking>();
            foreach (DAL.Entities.Parking parking in dbList)
            {
                resultParkings.Add(_mapper.Map<Parking>(parking));
            }

            return resultParkings;
        }

        /// <summary>
        /// Validate parking username available
        /// </summary>
        /// <param name="username">Parking username</param>
        /// <returns>True if parking username is available</returns>
        public async Task<bool> ValidateParkingUsernameAvailableAsync(string username)
        {
            return !(await _context.ParkingUsers.AnyAsync(u => u.Username == username).ConfigureAwait(false));
        }

        /// <summary>
        /// Get all sites that are using the Parking
        /// </summary>
        /// <param name="parkingKey">Parking key</param>
        /// <returns>List of all sites identifiers that are using the Parking</returns>
        public async Task<IEnumerable<long>> GetSitesUsingParkingAsync(string parkingKey)
        {
            return (await _context.GetSitesUsingParking.FromSql($"EXEC GetSitesUsingParking_SP {parkingKey}").ToListAsync().ConfigureAwait(false)).Select(s => s.Id);
        }
    }
}
