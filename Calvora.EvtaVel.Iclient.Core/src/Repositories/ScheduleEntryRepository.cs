/*
 * Reads and saves single schedule entries and owns the static SetEntityState helper, which the
 * entries collection repository also calls. Both read paths set OriginalScheduleEntryId to 0 on a
 * found entry. They then mark it Unchanged when it comes from the schedules client, or Added when
 * it comes from the local schedule services. A null result is returned untouched.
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

public class ScheduleEntryRepository : BaseIClientRepository<ScheduleEntry>
{

	#region fields and constructors

	private ISchedulesClient _directoriesClient;
	private ScheduleServices _scheduleServices;

	public ScheduleEntryRepository(ISchedulesClient directoriesClient, ScheduleServices scheduleServices, ICalvoraLogger? logger = null) : base(logger)
	{
		_directoriesClient = directoriesClient;
		_scheduleServices = scheduleServices;
		_scheduleServices.AttachIdentity(new GodIdentity());
	}

	#endregion

	#region Fetch

	protected override async Task<IBaseEntity?> _FetchAsync(object identifier, CancellationToken cancellationToken)
	{
		var entry =  await _directoriesClient.GetScheduleEntryAsync(Convert.ToInt64(identifier), cancellationToken).ConfigureAwait(false);
		if(entry != null)
		{
			entry.OriginalScheduleEntryId = 0;
			SetEntityState(entry, EntityState.Unchanged);
		}
		return entry;
	}
	#endregion

	#region Get
	protected override async Task<IBaseEntity?> _GetAsync(object identifier, CancellationToken cancellationToken)
	{
		var entry =  await _scheduleServices.GetScheduleEntryAsync(Convert.ToInt64(identifier)).ConfigureAwait(false);
		if(entry != null)
		{
			entry.OriginalScheduleEntryId = 0;
			SetEntityState(entry, EntityState.Added);
		}
		return entry;
	}
	#endregion

	#region Persist

	protected override async Task<SaveResult> _PersistAsync(IBaseEntity resource, IEnumerable<IBaseEntity>? resourcesToDelete = null)
	{
		// Callers must pass a ScheduleEntry; any other type reaches SaveScheduleEntryAsync as null
		// through the as cast.
		return await _scheduleServices.SaveScheduleEntryAsync((resource as ScheduleEntry)!, resourcesToDelete).ConfigureAwait(false);
	}
	#endregion

	/// <summary>
	/// Sets the state on the entry itself and, for a DirectoryScheduleEntry, on each of its
	/// subjects and categories. Null collections are skipped, and other entry types only get their
	/// own state.
	/// </summary>
	public static void SetEntityState(ScheduleEntry entry, EntityState state)
	{
		entry.EntityState = state;
		if(entry is DirectoryScheduleEntry e && e.Subjects != null)
		{
			foreach(var subject in e.Subjects)
			{
				subject.EntityState = state;
			}
		}
		if(entry is DirectoryScheduleEntry f && f.Categories != null)
		{
			foreach(var category in f.Categories)
			{
				category.EntityState = state;
			}
		}
	}
}
