/*
 * Provides user-account operations on top of the IxraNix context and a repository provider:
 * reading, saving, moving and deleting users, password and reset-token handling, login-provider
 * links and external login messages. Most methods first call the inherited
 * CheckAccessToEntityAsync with a stub entity that carries only an Id, so authorization happens
 * before data is read or written. Single-field updates load the Iusers row through the context,
 * change it and call SaveChangesAsync. Whole user and login-provider objects go through
 * repositories from _repositoryProvider. Passwords and client secrets are hashed and checked with
 * the injected PasswordHasher<Iuser>.
 */
using Microsoft.AspNetCore.Identity;
using Calvora.DAL;
using Calvora.DAL.Entities;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Security.Principal;
using Microsoft.AspNetCore.Authorization;
using AutoMapper;
using Calvora.Common.DataHandler;
using Calvora.Common;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.Common.Utils;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;
using LoginProvider = Calvora.Common.LoginProvider;

namespace Calvora.EvtaVel.BusinessLayer.Common
{
    /// <summary>
    /// User service built on EvvavioBaseServices, whose members _context, _mapper,
    /// _repositoryProvider, _logger and the CheckAccess helpers it uses throughout.
    /// </summary>
    public class UsersServices: EvvavioBaseServices
    {
        /// <summary>
        /// Hasher shared by every password and client-secret check and by every hash written in
        /// this class.
        /// </summary>
        private readonly PasswordHasher<Iuser> _passwordHasher;
        /// <summary>
        /// Only the context, authorization service, mapper and repository provider are forwarded to
        /// the base; the remaining base arguments are null, and the logger calls below are guarded
        /// with a null check.
        /// </summary>
        public UsersServices(IxraNix context, IAuthorizationService authorizationService,IRepositoryProvider repositoryProvider, IMapper mapper, PasswordHasher<Iuser> passwordHasher) : base(context, authorizationService, mapper, null, null, repositoryProvider, null, null,null)
        {
            _passwordHasher = passwordHasher;
        }

        /// <summary>
        /// Reads the landing pages related to a user through the related-repository lookup and
        /// returns only the first one, or null when the list is empty.
        /// </summary>
        public async Task<Calvora.Common.LandingPage.LandingPage> GetLandingPageForUser(long userId)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId },Authorizations.Operations.Read).ConfigureAwait(false);

            var repository = _repositoryProvider.GetRepositoryRelated(typeof(EvvavioUser), typeof(List<Calvora.Common.LandingPage.LandingPage>));

            var result = await repository.GetAsync(userId).ConfigureAwait(false);
            return (result as IEnumerable<Calvora.Common.LandingPage.LandingPage>).FirstOrDefault();
        }

        /// <summary>
        /// Returns true only when an Application-type user with this client id exists in a
        /// non-deleted group, is Active, is not past its expiration date, has no deleted group on
        /// the path returned for its group, and the secret verifies against the stored hash.
        /// </summary>
        public async Task<bool> ValidateApplication(string clientId, string clientSecret)
        {
            // Only users whose Type is Application are considered, so ordinary user names never
            // pass this check.
            var user = await _context.Iusers.FirstOrDefaultAsync(u => u.Type == ((int)EvvavioUserType.Application) && u.UserName == clientId && u.GroupAccount.Deleted == false).ConfigureAwait(false);
            // Here result means rejected: a missing user, a state other than Active, or an
            // ExpirationDate earlier than now each set it to true.
            bool result = user == null || user.Active != (int)EvvavioUserState.Active || (user.ExpirationDate.HasValue && user.ExpirationDate.Value < DateTimeOffset.Now);
            // The hierarchy lookup runs only for users that passed the first checks, so user and
            // GroupAccountId are read only when a row was found.
            if (result == false)
                result = (await Util.HierarchyUtils.GetPathToAccountGroupAsync(_context, _mapper, user.GroupAccountId.Value).ConfigureAwait(false)).Any(g => g.Deleted == true);
            // A SuccessRehashNeeded result still counts as valid, because only Failed is rejected.
            return result == false && _passwordHasher.VerifyHashedPassword(user, user.PasswordHash,clientSecret) != PasswordVerificationResult.Failed;
        }

        /// <summary>
        /// validateAccess=false skips the Read check; internal callers use it after they have
        /// already checked access at the group level.
        /// </summary>
        public async Task<EvvavioUser>GetUser(long userId,bool validateAccess=true)
        {
            if(validateAccess)
                await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId },Authorizations.Operations.Read).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepository(typeof(EvvavioUser));
            return (await repository.GetAsync(userId).ConfigureAwait(false)) as EvvavioUser;
        }

        /// <summary>
        /// Loads the user with the Read check, changes AccountGroupId and saves through SaveUser,
        /// so the CreateOrUpdate check and the username-prefix rule also apply to the move.
        /// </summary>
        public async Task <SaveResult> MoveUser(long userId,long accountGroupId)
        {
            var user = await GetUser(userId).ConfigureAwait(false);
            user.AccountGroupId = accountGroupId;
            return await SaveUser(user).ConfigureAwait(false);
        }


        /// <summary>
        /// When no row matches, FirstOrDefaultAsync yields 0 and GetUser is called with id 0.
        /// </summary>
        public async Task<EvvavioUser> GetUser(string username)
        {
            var userId= await _context.Iusers.Where(u => u.UserName == username).Select(u => u.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            return await GetUser(userId).ConfigureAwait(false);
        }

        /// <summary>
        /// Filters by type in memory after loading every user in the group: no userType returns all
        /// of them; for the group equal to CommonUtils.EvvavioGroupId, asking for Administrator
        /// returns both Administrator and User types; otherwise Type must equal userType.
        /// </summary>
        public async Task<IEnumerable<EvvavioUser>> GetUsersByAccountGroup(long accountGroupId,EvvavioUserType? userType=null)
        {
            await CheckAccessToEntityAsync(new AccountGroup() { Id = accountGroupId },Authorizations.Operations.Read).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup),typeof(List<EvvavioUser>));
            return (await repository.GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<EvvavioUser>).Where(u => !userType.HasValue || (accountGroupId==CommonUtils.EvvavioGroupId && userType.Value==EvvavioUserType.Administrator?(u.Type == EvvavioUserType.Administrator || u.Type == EvvavioUserType.User): u.Type==userType.Value));                
        }

        /// <summary>
        /// Checks the old password against the stored hash before changing anything; on success it
        /// writes the new hash, resets AccessFailedCount to 0 and stamps PwdModificationDate.
        /// Returns false without saving when verification fails.
        /// </summary>
        public async Task<bool> ChangePassword(long userId,string newPassword,string oldPassword)
        {
            var user = await _context.Iusers.FindAsync(userId).ConfigureAwait(false);
            if(_passwordHasher.VerifyHashedPassword(user,user.PasswordHash,oldPassword)!=PasswordVerificationResult.Failed)
            {
                _context.Attach(user);
                user.PasswordHash = _passwordHasher.HashPassword(user,newPassword);
                user.AccessFailedCount = 0;
                user.PwdModificationDate = DateTimeOffset.Now;
                await _context.SaveChangesAsync().ConfigureAwait(false);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Persists a new login-provider link for a user after a Create check on the link object
        /// itself.
        /// </summary>
        public  async Task<SaveResult> CreateLoginProviderUserMapping(EvvavioUserLoginProviderAccount providerAccount)
        {
            await CheckAccessToEntityAsync(providerAccount,Authorizations.Operations.Create).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepository(typeof(EvvavioUserLoginProviderAccount));
            return await repository.PersistAsync(providerAccount).ConfigureAwait(false);
        }

        /// <summary>
        /// Marks terms as accepted with the current time. Save errors are logged when a logger
        /// exists and reported as false instead of thrown.
        /// </summary>
        public async Task <bool> SaveTermsAndConditionAccepted(long userId)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() {Id=userId},Authorizations.Operations.Update).ConfigureAwait(false);
            var user = await _context.Iusers.FindAsync(userId).ConfigureAwait(false);
            try
            {
                _context.Attach(user);
                user.TermsAndConditionAccepted = true;
                user.TermsAndConditionAcceptedDateTime = DateTimeOffset.Now;
                await _context.SaveChangesAsync().ConfigureAwait(false);
                return true;
            }
            catch(Exception e)
            {
                if (_logger != null)
                    _logger.LogError(e, "Failed to save terms and conditions acceptance");
                return false;
            }
        }




        /// <summary>
        /// Looks up the id by activation key and then calls GetUser, so the Read check still runs
        /// on the resolved user id.
        /// </summary>
        public async Task<EvvavioUser> GetUserByActivationKey(string activationKey)
        {
            // We can't validate access here, as we get the user AccountGroupId by key
            var userId= await _context.Iusers.Where(u => u.ActivationKey == activationKey).Select(u => u.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            return await GetUser(userId).ConfigureAwait(false);
        }


        /// <summary>
        /// Validates, hashes and persists a user; access checks run only when validateAccess is
        /// true.
        /// </summary>
        public async Task<SaveResult> SaveUser(EvvavioUser user,IEnumerable<IBaseEntity> resourcesToDelete=null, bool validateAccess=true)
        {
            // User names beginning with "Calvora." are rejected before any other work, whatever
            // validateAccess is.
            if (user.UserName.StartsWith("Calvora."))
                throw new Authorizations.AuthorizationException.InternalAuthorizationException("Not authorized to use the requested username");
            // An empty or null Password leaves the stored password as it is; a non-empty one is
            // replaced in place by its hash, and the failure counter and modification date are
            // reset.
            if (!string.IsNullOrEmpty(user.Password))
            {
                // HashPassword is given a null user, so the hash does not depend on the user
                // object.
                user.Password = _passwordHasher.HashPassword(null, user.Password);
                user.AccessFailedCount = 0;
                user.PwdModificationDate = DateTimeOffset.Now;
            }
            // Checks the user for CreateOrUpdate, every resource to delete for Delete, and
            // InsertInto on each additional group the user is being placed in.
            if (validateAccess)
            {
                await CheckAccessToEntityAsync(user,Authorizations.Operations.CreateOrUpdate).ConfigureAwait(false);
                await CheckAccessToEntitiesAsync(resourcesToDelete,Authorizations.Operations.Delete).ConfigureAwait(false);
                foreach (var a in user.AdditionalGroups.Select(a => new AccountGroup() { Id = a.AccountGroupId }))
                    await CheckAccessToEntityAsync(a,Authorizations.Operations.InsertInto);
            }
            var repository = _repositoryProvider.GetRepository(typeof(EvvavioUser));
            return await repository.PersistAsync(user,resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the delete entity from the stored user name and external-id fields so the Delete
        /// check and the repository see them; when no row exists those fields are null and the
        /// deleted flag defaults to false.
        /// </summary>
        public async Task<DeleteResult> DeleteUser(long userId)
        {
            var user = await _context.Iusers.Where(u => u.Id == userId).Select(u => new EvvavioUser() { UserName = u.UserName,HubspotDeleted=u.HubspotDeleted,HubspotId=u.HubspotId}).FirstOrDefaultAsync().ConfigureAwait(false);
            var entity = new EvvavioUser() { Id = userId,UserName=user?.UserName,HubspotId=user?.HubspotId,HubspotDeleted=user?.HubspotDeleted??false };
            await CheckAccessToEntityAsync(entity,Authorizations.Operations.Delete).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepository(typeof(EvvavioUser));
            return await repository.DeleteAsync(entity).ConfigureAwait(false);
        }

        /// <summary>
        /// Compares the upper-cased name with NormalizedUserName, so "alice" and "ALICE" count as
        /// the same name.
        /// </summary>
        public async Task <bool> CheckUsernameInUse(string username)
        {
            string normalizedUsername=username.ToUpper();
            return (await _context.Iusers.Where(u => u.NormalizedUserName == normalizedUsername).AnyAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Stores the current time as LastConnection after an Update check on the user.
        /// </summary>
        public async Task UpdateUserLastConnection(long userId)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId },Authorizations.Operations.Update).ConfigureAwait(false);
            var user = await _context.Iusers.FindAsync(userId).ConfigureAwait(false);
            _context.Attach(user);
            user.LastConnection = DateTimeOffset.Now;
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a Guid only when none exists; a second call throws InvalidOperationException, so
        /// DeleteGuidForUser must run before a new one is issued. FirstAsync throws when the user
        /// id is unknown.
        /// </summary>
        public async Task<Guid> GenerateGuidForUser(long userId)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId },Authorizations.Operations.Update).ConfigureAwait(false);
            var user = await _context.Iusers.Where(u => u.Id == userId).FirstAsync().ConfigureAwait(false);
            _context.Attach(user);
            if (user.Guid.HasValue)
                throw new InvalidOperationException("Guid already exists");
            user.Guid = Guid.NewGuid();
            await _context.SaveChangesAsync().ConfigureAwait(false);
            return user.Guid.Value;
        }

        /// <summary>
        /// Clears the stored Guid so GenerateGuidForUser can issue a new one.
        /// </summary>
        public async Task DeleteGuidForUser(long userId)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId },Authorizations.Operations.Update).ConfigureAwait(false);
            var user = await _context.Iusers.Where(u => u.Id == userId).FirstAsync().ConfigureAwait(false);
            _context.Attach(user);
            user.Guid = null;
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Empty or null tokens are refused before any lookup, and an unknown user also gives false
        /// because the compared value is null.
        /// </summary>
        public async Task<bool> ValidatePasswordResetToken(long userId, string token)
        {
            if (string.IsNullOrEmpty(token))
                return false;
            var user = await _context.Iusers.FindAsync(userId).ConfigureAwait(false);
            return token == user?.ResetPasswordToken;
        }
        /// <summary>
        /// Builds a token from 8 bytes of the current UTC time (DateTime.ToBinary) followed by 16
        /// random Guid bytes; 24 bytes encode to a 32-character Base64 string with no padding.
        /// Returns null when the user does not exist.
        /// </summary>
        public async Task<string> GeneratePasswordResetTokenForUser(long userId)
        {
            
            // The lookup here is synchronous and, unlike most methods, performs no access check.
            var user = _context.Iusers.Where(u => u.Id == userId).FirstOrDefault();
            if (user != null)
            {
                _context.Attach(user);
                byte[] dateBytes = BitConverter.GetBytes(DateTime.UtcNow.ToBinary());
                byte[] guidBytes = Guid.NewGuid().ToByteArray();
                var tokenBytes = dateBytes.Concat(guidBytes);
                string token = Convert.ToBase64String(tokenBytes.ToArray());
                // Overwrites any earlier token, so only the latest one passes
                // ValidatePasswordResetToken.
                user.ResetPasswordToken = token;
                await _context.SaveChangesAsync().ConfigureAwait(false);
                return token;
            }
            return null;
        }
        /// <summary>
        /// Password verification, Active state and a non-expired ExpirationDate must all hold; no
        /// access check runs.
        /// </summary>
        public async Task<bool> ValidateUserLogin(long userId, string password)
        {
            var user = await _context.Iusers.FindAsync(userId).ConfigureAwait(false);
            return _passwordHasher.VerifyHashedPassword(user, user.PasswordHash, password) != PasswordVerificationResult.Failed && user.Active == (int)EvvavioUserState.Active && !(user.ExpirationDate.HasValue && user.ExpirationDate.Value < DateTimeOffset.Now);
        }

        /// <summary>
        /// Matches on the normalized name, then reloads through GetUser so the Read check applies;
        /// returns null when no row matches.
        /// </summary>
        public async Task<EvvavioUser> GetUserByUsername(string username)
        {
            var normalizedName = username.ToUpper();
            var user = await _context.Iusers.Where(u => u.NormalizedUserName == normalizedName).FirstOrDefaultAsync().ConfigureAwait(false);
            if (user == null)
                return null;
            return await GetUser(user.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Finds users linked to the group as an additional group through LinkIUserGroupAccounts,
        /// checks Read once on the group, then loads each user with access validation off and
        /// applies the same type filter as GetUsersByAccountGroup.
        /// </summary>
        public async Task<List<EvvavioUser>> GetUsersByAdditionalGroup(long groupId,EvvavioUserType? userType=null)
        {
            await CheckAccessToEntityAsync(new AccountGroup() {Id=groupId},Authorizations.Operations.Read).ConfigureAwait(false);
            var users = _context.Iusers.Include(u => u.LinkIUserGroupAccounts).Where(u => u.LinkIUserGroupAccounts.Any(l => l.GroupAccountId == groupId));
            var userIds = (await users.Select(u => u.Id).ToListAsync().ConfigureAwait(false));
            List < EvvavioUser > result = new List<EvvavioUser>();
            foreach (var user in userIds)
            {
                var u = await GetUser(user,false).ConfigureAwait(false);
                if (!userType.HasValue || (groupId == CommonUtils.EvvavioGroupId && userType.Value == EvvavioUserType.Administrator ? (u.Type == EvvavioUserType.Administrator  || u.Type == EvvavioUserType.User) : u.Type == userType.Value))
                    result.Add(u);
            }
            return result;
        }


        /// <summary>
        /// Removes the link between a user and an additional group after an Update check on the
        /// group; when no link exists SaveChangesAsync runs with nothing to change.
        /// </summary>
        public async Task DeleteLinkIUserGroupAccount(long userId,long groupId)
        {
            await CheckAccessToEntityAsync(new AccountGroup() { Id = groupId },Authorizations.Operations.Update).ConfigureAwait(false);
            var linkGroup = await _context.LinkIUserGroupAccounts.Where(l => l.GroupAccountId == groupId && l.IuserId == userId).FirstOrDefaultAsync().ConfigureAwait(false);
            if (linkGroup != null)
                _context.Remove(linkGroup);
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Maps every user whose main GroupAccountId is in groupIds; users without a main group are
        /// excluded, and no access check is made.
        /// </summary>
        public async Task<List<EvvavioUser>> GetUsersByAccountGroupsAsync(List<long> groupIds)
        {
            List<EvvavioUser> users = new List<EvvavioUser>();
            var dbUsers = await _context.Iusers.Include(u => u.LinkIUserGroupAccounts).Where(u => u.GroupAccountId.HasValue && groupIds.Contains(u.GroupAccountId.Value)).ToListAsync().ConfigureAwait(false);
            foreach (var d in dbUsers)
            {
                users.Add(_mapper.Map<EvvavioUser>(d));
            }
            return users;
        }

        /// <summary>
        /// Finds users with a non-deleted provider link matching the subject, platform and
        /// provider; a LoginProviderId of 0 is compared as null, so 0 matches links that have no
        /// provider.
        /// </summary>
        public async Task<List<EvvavioUser>> GetUserByLoginProviderAccountName(EvvavioUserLoginProviderAccount user)
        {
            List<EvvavioUser> users = new List<EvvavioUser>();
            var dbUsers = await _context.Iusers.Include(u => u.LinkIUserLoginProviders).Where(u => u.LinkIUserLoginProviders.Any(l => l.Deleted==false && l.Subject.Equals(user.Subject) && l.Platform==(byte)user.Platform && l.LoginProviderId==(user.LoginProviderId==0 ? null : user.LoginProviderId))).ToListAsync().ConfigureAwait(false);
            foreach (var d in dbUsers)
            {
                users.Add(_mapper.Map<EvvavioUser>(d));
            }
            return users;
        }

        /// <summary>
        /// Returns the user's non-deleted provider links after a Read check; includeLoginProvider
        /// also loads the linked LoginProvider for mapping.
        /// </summary>
        public async Task<IEnumerable<EvvavioUserLoginProviderAccount>> GetLoginProviderAccountsByUserId(long id,bool includeLoginProvider=false)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = id}, Authorizations.Operations.Read).ConfigureAwait(false);
            List<EvvavioUserLoginProviderAccount> users = new List<EvvavioUserLoginProviderAccount>();
            IQueryable<LinkIUserLoginProvider> queryable = _context.LinkIUserLoginProviders.Where(u => u.IUserId == id && u.Deleted == false);
            if(includeLoginProvider)
                queryable = queryable.Include(l => l.LoginProvider);
            var dbUsers= await queryable.ToListAsync().ConfigureAwait(false);
            foreach (var d in dbUsers)
            {
                users.Add(_mapper.Map<EvvavioUserLoginProviderAccount>(d));
            }
            return users;
        }

        /// <summary>
        /// Deletes a link only when it belongs to the given user and is not already deleted; the
        /// result is Deleted whether or not a row matched, and a DbUpdateException is logged and
        /// reported as Conflict.
        /// </summary>
        public async Task<DeleteResult> DeleteLoginProviderAccount(long linkUserId,long userId)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId }, Authorizations.Operations.Update).ConfigureAwait(false);
            try
            {
                var dblink = await _context.LinkIUserLoginProviders.Where(l => l.Id == linkUserId && l.IUserId == userId && l.Deleted == false).FirstOrDefaultAsync().ConfigureAwait(false);
                if (dblink != null)
                {
                    // The entity's own state flag is set to Deleted as well as removing it from
                    // the context.
                    dblink.EntityState = Calvora.Common.EntityState.Deleted;
                    _context.Remove(dblink);
                    await _context.SaveChangesAsync().ConfigureAwait(false);
                }
                return new DeleteResult() { Identifier = linkUserId, Result = DeleteResultTypes.Deleted };
            }
            catch (DbUpdateException e)
            {
                if (_logger != null)
                    _logger.LogError(e, "Failed to delete entity");
                return new DeleteResult() { Identifier = linkUserId, Result = DeleteResultTypes.Conflict };
            }
        }

        /// <summary>
        /// Clears ExternalLoginMessage after an Update check; any save error is swallowed and
        /// reported as false.
        /// </summary>
        public async Task<bool> CLearExternalLoginMessage(long userId)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId },Authorizations.Operations.Update).ConfigureAwait(false);
            var user = await _context.Iusers.FindAsync(userId).ConfigureAwait(false);
            try
            {
                _context.Attach(user);
                user.ExternalLoginMessage = null;
                await _context.SaveChangesAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the given external login message; failures are reported as false the same way as
        /// in CLearExternalLoginMessage.
        /// </summary>
        public async Task<bool> SaveExternalLoginMessage(long userId,string message)
        {
            await CheckAccessToEntityAsync(new EvvavioUser() { Id = userId },Authorizations.Operations.Update).ConfigureAwait(false);
            var user = await _context.Iusers.FindAsync(userId).ConfigureAwait(false);
            try
            {
                _context.Attach(user);
                user.ExternalLoginMessage = message;
                await _context.SaveChangesAsync().ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the login providers available to a user name. When the user has no main group,
        /// defaultGroupAccountId is used instead, and an empty list is returned when both are null.
        /// </summary>
        public async Task<List<LoginProvider>> GetLoginProvidersForUserAsync(string userName,long? defaultGroupAccountId)
        {
            var user = await _context.Iusers.Include(u => u.UserObjectSpecialPermissions).Where(u => u.UserName == userName).FirstOrDefaultAsync().ConfigureAwait(false);
            long? userMainAccount = user?.GroupAccountId;
            if(userMainAccount==null)
            {
                if (defaultGroupAccountId == null)
                    return new List<LoginProvider>();
                else
                    userMainAccount = defaultGroupAccountId;
            }
            // groupAccounts holds the ids returned for the main group and is used both for the
            // filters and for the ordering below.
            List<long> groupAccounts = (await Util.HierarchyUtils.GetPathToAccountGroupAsync(_context, _mapper, userMainAccount.Value).ConfigureAwait(false)).Select(p => p.Id).ToList();
            // Takes inheritable providers from any group in that list plus every provider of the
            // main group itself, inheritable or not.
            var list = await _context.LoginProviders.Where(p => (groupAccounts.Contains(p.GroupAccountId) && p.Inheritable == true) || p.GroupAccountId == userMainAccount.Value).ToListAsync().ConfigureAwait(false);
            // Adds providers shared through special permissions with a positive value, given
            // either by the main group itself or by a group in the list whose permission covers
            // all descendants.
            List<long> shared = await _context.GroupObjectSpecialPermissions.Where(g => g.ObjectType == (int)ObjectPermissionsObjectType.LOGINPROVIDER && groupAccounts.Contains(g.GroupAccountId)
                && (g.GroupAccountId == userMainAccount || g.AllDescendants == 1) && g.PermissionValue > 0).Select(g => g.ObjectId).ToListAsync().ConfigureAwait(false);
            // Shared ids already in the list are dropped so no provider appears twice.
            shared = shared.Where(s => list.Any(l => l.Id == s) == false).ToList();
            list.AddRange(await _context.LoginProviders.Where(p => shared.Contains(p.Id)).ToListAsync().ConfigureAwait(false));
            // Providers the user holds a special permission on sort first (true, then false, then
            // null when the user is unknown), then by index in groupAccounts; a shared provider
            // from a group outside that list has index -1 and sorts ahead of its ties.
            return list.OrderByDescending(p => user?.UserObjectSpecialPermissions?.Any(u => u.ObjectId == p.Id)).ThenBy(p => groupAccounts.IndexOf(p.GroupAccountId)).Select(p => _mapper.Map<LoginProvider>(p)).ToList();
        }
        /// <summary>
        /// validateAccess=false skips the Read check on the provider before the repository load.
        /// </summary>
        public async Task<LoginProvider> GetLoginProviderById(long loginProviderId,bool validateAccess=true)
        {
            if(validateAccess)
                await CheckAccessToEntityAsync(new LoginProvider() {Id=loginProviderId },Authorizations.Operations.Read).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepository(typeof(LoginProvider));
            return (await repository.GetAsync(loginProviderId).ConfigureAwait(false)) as LoginProvider;
        }

        /// <summary>
        /// Deletes a provider through its repository after a Delete check on a stub carrying only
        /// the id.
        /// </summary>
        public async Task<DeleteResult> DeleteLoginProviderAsync(long loginProviderId)
        {
            var loginProvider = new LoginProvider() { Id = loginProviderId };
            await CheckAccessToEntityAsync(loginProvider,Authorizations.Operations.Delete).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepository(typeof(LoginProvider));
            return await repository.DeleteAsync(loginProvider).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks CreateOrUpdate on the provider and Delete on each resource to remove, then
        /// persists both in one repository call.
        /// </summary>
        public async Task<SaveResult> SaveLoginProviderAsync(LoginProvider loginProvider, IEnumerable<IBaseEntity> resourcesToDelete=null)
        {
            await CheckAccessToEntityAsync(loginProvider,Authorizations.Operations.CreateOrUpdate).ConfigureAwait(false);
            await CheckAccessToEntitiesAsync(resourcesToDelete,Authorizations.Operations.Delete).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepository(typeof(LoginProvider));
            return await repository.PersistAsync(loginProvider,resourcesToDelete).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the providers related to an account group through the related-repository lookup,
        /// with the Read check on the group optional.
        /// </summary>
        public async Task<IEnumerable<LoginProvider>> GetLoginProviderByGroupIdAsync(long accountGroupId,bool validateAccess=true)
        {
            if (validateAccess)
                await CheckAccessToEntityAsync(new AccountGroup() { Id = accountGroupId },Authorizations.Operations.Read).ConfigureAwait(false);
            var repository = _repositoryProvider.GetRepositoryRelated(typeof(AccountGroup),typeof(List<LoginProvider>));
            return await repository.GetAsync(accountGroupId).ConfigureAwait(false) as IEnumerable<LoginProvider>;
        }
    }
}
