/*
 * Reads and saves schedules and their entries. Schedules are listed per account group through a
 * query value, read one at a time by id, and saved by posting the whole schedule. Entries follow
 * the same pattern of reading by id and saving by post, and each save returns a SaveResult.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Calvora.Common;
using Calvora.EvtaVel.Data.Schedule;

namespace Calvora.Api.Client
{
    public class SchedulesClient : ApiClientBase, ISchedulesClient
    {
        public SchedulesClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient) { }

        public Task<List<Schedule>> GetSchedulesAsync(long accountGroupId, CancellationToken cancellationToken = default) => Get<List<Schedule>>($"api/schedules?accountGroupId={accountGroupId}", cancellationToken);
        public Task<SaveResult> SaveScheduleAsync(Schedule schedule, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/schedules", schedule, cancellationToken);
        public Task<Schedule> GetScheduleAsync(long id, CancellationToken cancellationToken = default) => Get<Schedule>($"api/schedules/{id}", cancellationToken);
        public Task<ScheduleEntry> GetScheduleEntryAsync(long id, CancellationToken cancellationToken = default) => Get<ScheduleEntry>($"api/scheduleentries/{id}", cancellationToken);
        /// <summary>
        /// Takes the schedule id. A null filterExpired is sent as filterExpired= with no value,
        /// while true is sent as True.
        /// </summary>
        public Task<List<ScheduleEntry>> GetScheduleEntriesAsync(long id, bool? filterExpired = null, CancellationToken cancellationToken = default) => Get<List<ScheduleEntry>>($"api/schedules/{id}/entries?filterExpired={filterExpired}", cancellationToken);
        public Task<SaveResult> SaveScheduleEntryAsync(ScheduleEntry scheduleEntry, CancellationToken cancellationToken = default) => Post<SaveResult>($"api/scheduleentries", scheduleEntry, cancellationToken);
    }
}
