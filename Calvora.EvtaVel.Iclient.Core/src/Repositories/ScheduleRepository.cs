/*
 * Reads and saves single schedules for BaseIClientRepository. Fetching goes through the schedules
 * client, getting goes through the local schedule services, and saving goes through
 * SaveScheduleAsync together with any entities to delete. Unlike the entry repositories, this
 * class sets no entity state on a schedule.
 */
using Calvora.Api.Client;
using Calvora.Common;
using Calvora.Common.DataHandler;
using Calvora.Common.Logging;
using Calvora.EvtaVel.BusinessLayer.Identities;
using Calvora.EvtaVel.BusinessLayer.Schedule;
using Calvora.EvtaVel.Data.Schedule;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class ScheduleRepository : BaseIClientRepository<Schedule>
{

	#region fields and constructors

	private ISchedulesClient _directoriesClient;
	private ScheduleServices _scheduleServices;

	public ScheduleRepository(ISchedulesClient directoriesClient, ScheduleServices scheduleServices, ICalvoraLogger? logger = null) : base(logger)
	{
		_directoriesClient = directoriesClient;
		_scheduleServices = scheduleServices;
		_scheduleServices.AttachIdentity(new GodIdentity());
	}

	#endregion

	#region Fetch

	protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		var schedule = await _directoriesClient.GetScheduleAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
		// A found schedule has its AccountGroupId set to 0 before it is returned; a null schedule
		// is returned as is.
		if (schedule != null)
			schedule.AccountGroupId = 0;
		return schedule;
	}
	#endregion

	#region Get
	protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
	{
		return await _scheduleServices.GetScheduleAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
	}
	#endregion

	#region Persist

	protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
	{
		// Callers must pass a Schedule; for any other type the as cast hands null on.
		return await _scheduleServices.SaveScheduleAsync((resource as Schedule)!, resourcesToDelete).ConfigureAwait(false);
	}
	#endregion
}
