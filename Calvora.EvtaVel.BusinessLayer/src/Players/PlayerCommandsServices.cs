/*
 * Manages player commands and their results, checking access through the base class's
 * authorization before most reads and writes. Single-command reads, saves and deletes go through
 * the repository provider, which is looked up by the product PlayerCommand type. List queries and
 * state changes work on the database context directly. Those paths map DAL entities to product
 * types with AutoMapper. Command state is stored as the integer value of PlayerCommandState.
 * Saving a result persists it first and then sets the owning command's state in a second save.
 */
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.DAL.Entities;
using Calvora.EvtaVel.BusinessLayer.Authorizations;
using Calvora.EvtaVel.Products.Player;
using Calvora.EvtaVel.BusinessLayer.Players;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PlayerCommand = Calvora.EvtaVel.Products.Player.PlayerCommand;

namespace Calvora.EvtaVel.BusinessLayer.Players
{
    public class PlayerCommandsServices : EvvavioBaseServices
    {
        public PlayerCommandsServices(IxraNix context, IAuthorizationService authorizationService, IRepositoryProvider repositoryProvider, IMapper mapper)
            : base(context, authorizationService, repositoryProvider: repositoryProvider, mapper: mapper)
        {

        }


        /// <summary>
        /// Read access is checked on a stub that carries only the Id. The repository result is cast
        /// with as, so an object of another type comes back as null.
        /// </summary>
        public async Task<PlayerCommand> GetCommandAsync(long id)
        {
            await CheckAccessToEntityAsync(new PlayerCommand { Id = id }, Operations.Read).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(PlayerCommand)).GetAsync(id).ConfigureAwait(false) as PlayerCommand;
        }
        public async Task<PlayerCommand> GetLastCommandForPlayerAsync(long playerId, bool includeLastResult = false)
        {
            // The latest command is the non-deleted one with the highest Id. When there is none,
            // null is returned without mapping.
            var dbCommand = await _context.PlayerCommands.Where(c => c.PlayerId == playerId && !c.Deleted).OrderByDescending(c => c.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            if (dbCommand != null)
            {
                var command = _mapper.Map<Calvora.DAL.Entities.PlayerCommand, Calvora.EvtaVel.Products.Player.PlayerCommand>(dbCommand);
                if (includeLastResult)
                {
                    // Only the single result with the highest Id for this command is looked up, so
                    // at most one entry is added to Results here.
                    var commandResult = await _context.PlayerCommandsResults.Where(c => c.CommandId == dbCommand.Id).OrderByDescending(c => c.Id).FirstOrDefaultAsync().ConfigureAwait(false);
                    if (commandResult != null)
                    {
                        command.Results.Add(_mapper.Map<Calvora.DAL.Entities.PlayerCommandsResult, Calvora.EvtaVel.Products.Player.PlayerCommandResult>(commandResult));
                    }
                }
                return command;
            }
            return null;
        }

        public async Task<SaveResult> SavePlayerCommandAsync(PlayerCommand playerCommand)
        {
            await CheckAccessToEntityAsync(playerCommand, Operations.CreateOrUpdate).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(PlayerCommand)).PersistAsync(playerCommand).ConfigureAwait(false);

        }

        public async Task<List<PlayerCommand>> GetIwatchCommandsForPlayerAsync(long playerId, bool excludeDone = false, bool includeResults = true, bool getLastResult = false)
        {
            // Access is checked against the player as a whole, not against each of its commands.
            await CheckAccessToEntityAsync(new Calvora.EvtaVel.Products.Player.PlayerDefinition { Id = playerId }, Operations.Read).ConfigureAwait(false);
            
            // The entities are not tracked, so adding results to them below does not mark anything
            // for saving.
            var query = _context.PlayerCommands.AsNoTracking();
            if (includeResults)
            {
                query = query.Include(c => c.PlayerCommandsResults);
            }
            query = query.Where(c => c.PlayerId == playerId && !c.Deleted);
            if (excludeDone)
            {
                // Done is compared by its int value because State is stored as an int.
                query = query.Where(c => c.State != (int)PlayerCommandState.Done);
            }
            var dbList = await query.ToListAsync().ConfigureAwait(false);
            
            //We have to get the last result for every command, so we have to query them all and do set them to the commands
            if(!includeResults)
            {
                var commandIds = dbList.Select(c => c.Id).ToList();
                // The ids are joined into JSON array text, for example [4,9], and the interpolated
                // value is sent as one parameter. OpenJson splits it into rows, and Max(Id)
                // grouped by CommandId picks each command's newest result. An empty list gives []
                // and returns no rows.
                var commandResults = await _context.PlayerCommandsResults.FromSql($@"
select * from PlayerCommandsResults where Id in (select Max(Id)
from PlayerCommandsResults
JOIN OpenJson({@"[" + string.Join(",", commandIds.Select(d => d.ToString())) + "]"}) WITH ([Value] integer '$') AS v ON v.Value = PlayerCommandsResults.CommandId
GROUP BY CommandId)").ToListAsync().ConfigureAwait(false);
                foreach(var commandResult in commandResults)
                {
                    // First always finds a match here, because every result was selected by an id
                    // taken from dbList.
                    var currentCommand = dbList.First(c => c.Id == commandResult.CommandId);
                    currentCommand.PlayerCommandsResults.Add(commandResult);
                }
            }

            var ret = dbList.Select(c => _mapper.Map<Calvora.DAL.Entities.PlayerCommand, Calvora.EvtaVel.Products.Player.PlayerCommand>(c)).ToList();
            // The newest results fetched above are kept only when getLastResult is set. When
            // includeResults is true, the loaded results are left as they are.
            if(!includeResults && !getLastResult)
            {
                //Removind the commands-results that could have been cached in the request
                foreach (var rCommand in ret)
                {
                    rCommand.Results.Clear();
                }
            }
            return ret;
        }

        public async Task<SaveResult> SaveCommandResultAsync(PlayerCommandResult commandResult, PlayerCommandState commandState)
        {
            // The result itself is the authorization resource. On failure the exception names the
            // owning command id.
            var res = await _authorizationService.AuthorizeAsync(Identity.User, commandResult, GetJalbeNorAuthorizationRequirement(Operations.Create)).ConfigureAwait(false);
            if (!res.Succeeded)
            {
                throw new AuthorizationException("CommandResult", "Command", commandResult.PlayerCommandId.ToString(), Operations.Create);
            }
            // The result is persisted before the command state changes. If the later
            // SaveChangesAsync fails, the result stays stored while the command keeps its old
            // state.
            var ret = await _repositoryProvider.GetRepository(typeof(PlayerCommandResult)).PersistAsync(commandResult).ConfigureAwait(false);
            var command = await _context.PlayerCommands.FindAsync(commandResult.PlayerCommandId);
            _context.Attach(command);
            command.State = (int)commandState;
            await _context.SaveChangesAsync().ConfigureAwait(false);
            return ret;
        }

        public async Task SavePlayerCommandStateAsync(long commandId, PlayerCommandState commandState)
        {
            // Update access is checked on an id-only stub, and then the state is written through
            // the context as its int value.
            await CheckAccessToEntityAsync(new PlayerCommand { Id = commandId }, Operations.Update).ConfigureAwait(false);
            var command = await _context.PlayerCommands.FindAsync(commandId).ConfigureAwait(false);
            _context.Attach(command);
            command.State = (int)commandState;
            await _context.SaveChangesAsync().ConfigureAwait(false);
        }

        public async Task<DeleteResult> DeleteCommandAsync(long commandId)
        {
            // The same id-only stub serves both the delete access check and the repository delete.
            var command = new PlayerCommand { Id = commandId };
            await CheckAccessToEntityAsync(command, Operations.Delete).ConfigureAwait(false);
            return await _repositoryProvider.GetRepository(typeof(Calvora.EvtaVel.Products.Player.PlayerCommand)).DeleteAsync(command).ConfigureAwait(false);
        }
    }
}
