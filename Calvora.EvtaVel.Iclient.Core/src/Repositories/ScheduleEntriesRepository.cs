/*
 * Loads all entries of one schedule and sets their entity state through
 * ScheduleEntryRepository.SetEntityState, which also reaches the subjects and categories of
 * directory entries. Entries fetched through the schedules client are marked Unchanged. Entries
 * read from the local schedule services are marked Added.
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
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core.Repositories;

public class ScheduleEntriesRepository : BaseRepositoryRelated<Schedule, List<ScheduleEntry>, ScheduleEntry>
{
	private ICalvoraLogger? _logger;
	private ISchedulesClient _directoriesClient;
	private ScheduleServices _scheduleServices;

	public ScheduleEntriesRepository(ISchedulesClient directoriesClient, ScheduleServices scheduleServices, ICalvoraLogger? logger = null)
	{
		_logger = logger;
		_directoriesClient = directoriesClient;
		_scheduleServices = scheduleServices;
		_scheduleServices.AttachIdentity(new GodIdentity());
	}

	public override async Task<IEnumerable<IBaseEntity>> FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		var entries = await _directoriesClient.GetScheduleEntriesAsync(Convert.ToInt64(identifier), true, cancellationToken).ConfigureAwait(false);
		entries.ForEach(e =>
		{
			// Fetched entries also have OriginalScheduleEntryId set to 0; the local path keeps
			// that value.
			e.OriginalScheduleEntryId = 0;
			ScheduleEntryRepository.SetEntityState(e, EntityState.Unchanged);
		});
		return entries;
	}

	public override async Task<IEnumerable<IBaseEntity>> GetAsync(object identifier, CancellationToken cancellationToken)
	{
		// ToList is needed because ForEach is a List method, and it materialises the services
		// result once here.
		var entries = (await _scheduleServices.GetScheduleEntriesAsync(Convert.ToInt64(identifier)).ConfigureAwait(false)).ToList();
		entries.ForEach(e =>
		{
			ScheduleEntryRepository.SetEntityState(e, EntityState.Added);
		});
		return entries;
	}
}
