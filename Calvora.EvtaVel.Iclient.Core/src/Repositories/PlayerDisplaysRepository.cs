/*
 * Loads the displays linked to one player, either through the displays API client or from the
 * local player services, and hands them to the related-repository base as base entities. Both
 * paths convert the identifier with Convert.ToInt64 and return the lists untouched, with no entity
 * state set.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.Display;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Players;
using Calvora.EvtaVel.Products.Player;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class PlayerDisplaysRepository : BaseRepositoryRelated<PlayerDefinition, List<DisplayDefinition>, DisplayDefinition>
{
	private ICalvoraLogger? _logger;
	private IDisplaysClient _displaysClient;
	private PlayersServices _playersServices;

	public PlayerDisplaysRepository(IDisplaysClient displaysClient, PlayersServices playersServices, ICalvoraLogger? logger = null)
	{
		_logger = logger;
		_displaysClient = displaysClient;
		_playersServices = playersServices;
		_playersServices.AttachIdentity(new GodIdentity());
	}

	public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		// A null identifier becomes 0 under Convert.ToInt64(object), a string such as "42" becomes
		// 42, and a value that cannot be converted throws before any request.
		return await _displaysClient.GetPlayerDisplaysAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
	}

	public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _playersServices.GetDisplaysForPlayerAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
	}
}
