/*
 * Schedules events and commands on a Quartz scheduler by turning iCalendar recurrence rules, fixed
 * intervals and single dates into triggers. Each trigger is paired with a NoOpJob whose data map
 * carries the event type and subtype, plus either a DoLog flag or a command Id. The jobs do
 * nothing themselves: a listener attached to every job group reads that map before each run and
 * dispatches the event or the stored command. After each run it marks finished commands Done. Run
 * must come before any Register call, since it creates the scheduler. Registered commands live in
 * a dictionary shared under a lock with the listener's worker-thread lookups.
 */
using Ical.Net;
using Ical.Net.DataTypes;
using Calvora.EvtaVel.Iwatch.Commands;
using Calvora.EvtaVel.Iwatch.Utils;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Quartz.Job;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iwatch.Core.Scheduler
{
    public class IwatchScheduler : IIwatchScheduler, IDisposable
    {
        /// <summary>
        /// Null until Run creates it; Dispose shuts it down and clears it again.
        /// </summary>
        private IScheduler _Scheduler;
        private StdSchedulerFactory _SchedulerFactory = new();
        /// <summary>
        /// Maps each registered command object to its job, with entries found by scanning for a
        /// matching Id. Every access happens under a lock on this dictionary, including the private
        /// lookup, which is only called from inside one.
        /// </summary>
        private Dictionary<IWatchCommand, IJobDetail> _CommandsList = new();

        public const string EventType = "EventType";
        public const string EventSubType = "EventSubType";

        /// <summary>
        /// Only the non-command Register overloads store this flag. When it is false, the listener
        /// skips its firing log, and _LogNextRun returns null without a lookup.
        /// </summary>
        public const string DoLog = "DoLog";

        /// <summary>
        /// Holds the command Id, stored only in command jobs and read back as a long.
        /// </summary>
        private const string GenericId = "Id";

        private const string EventsDispatcher = "eventsDispatcher";
        private EventsDispatcher _EventsDispatcher;
        private EventsDispatcherListener _EventsListener;
        private ILogger logger;

        internal IwatchScheduler(EventsDispatcher eventsDispatcher, ILogger logger) { _EventsDispatcher = eventsDispatcher;  this.logger = logger; _EventsListener = new EventsDispatcherListener(_EventsDispatcher, this, logger); }

        public async Task Run()
        {
            // The scheduler comes from a fresh factory set to the binary serializer, and every
            // later call uses it.
            var stdSchedulerFactory = new StdSchedulerFactory( new NameValueCollection { ["quartz.serializer.type"] = "binary" });
            _Scheduler = await stdSchedulerFactory.GetScheduler().ConfigureAwait(false);

            await _Scheduler.Start().ConfigureAwait(false);

            // Because it matches any group, every job scheduled here reaches the listener, where
            // the dispatch actually happens.
            _Scheduler.ListenerManager.AddJobListener(_EventsListener, GroupMatcher<JobKey>.AnyGroup());
        }

        private sealed class EventsDispatcherListener(EventsDispatcher eventsDispatcher, IwatchScheduler iwatchScheduler, ILogger logger) : IJobListener, IDisposable
        {
            private EventsDispatcher _EventsDispatcher = eventsDispatcher;
            private IwatchScheduler _IwatchScheduler = iwatchScheduler;
            private ILogger logger = logger;

            public Func<IWatchEvent, int> Dispatch => _EventsDispatcher.DispatchEvent;
            public Func<IWatchEvent, Task<int>> DispatchAsync => _EventsDispatcher.DispatchEventAsync;

            public string Name => "EventsDispatcherListener";

            public Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken = default)
            {
                return Task.CompletedTask;
            }

            /// <summary>
            /// Runs before each job executes; a missing DoLog entry, as in command jobs, counts as
            /// true.
            /// </summary>
            public async Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken = default)
            {
                var eventType = (string)context.MergedJobDataMap[EventType];
                var eventSubType = (string)context.MergedJobDataMap[EventSubType];
                var doLog = context.MergedJobDataMap.ContainsKey(DoLog) ? (bool)(context.MergedJobDataMap[DoLog]) : true;
                if (doLog) logger.LogDebug("Firing {EventType}.{EventSubType}", eventType, eventSubType);
                
                // A job counts as a command when its stored type equals IWatchCommand.EventType,
                // and the command object is then fetched by Id. Other jobs dispatch a new event
                // built from the stored type and subtype, with Scheduler as its source.
                if (eventType == IWatchCommand.EventType)
                {
                    var command = _IwatchScheduler.GetCommandById((long)context.MergedJobDataMap[GenericId]);
                    // When the Id has no entry, nothing is dispatched and no state changes.
                    if(command == null)
                    {
                        logger.LogWarning("Tried to run command {Command} but it could not be found", context.MergedJobDataMap[GenericId]);
                        return;
                    }
                    // Set before dispatching, so handlers see the command as Executing; the
                    // command itself is the dispatched event.
                    command.CommandState = Products.Player.PlayerCommandState.Executing;
                    _ = await DispatchAsync(command).ConfigureAwait(false);
                } else
                    _ = await DispatchAsync(new(eventType, eventSubType, IWatchEventSource.Scheduler)).ConfigureAwait(false);
            }

            public async Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken = default)
            {                
                var eventType = (string)context.MergedJobDataMap[EventType];
                var eventSubType = (string)context.MergedJobDataMap[EventSubType];
                IWatchCommand command = null;
                
                if (eventType == IWatchCommand.EventType)
                {
                    command = _IwatchScheduler.GetCommandById((long)context.MergedJobDataMap[GenericId]);
                }

                // Command jobs never carry DoLog, so a null here means the trigger has no further
                // fire time, and the command is then marked Done.
                if (!IwatchScheduler._LogNextRun(context.Trigger, logger, context.MergedJobDataMap).HasValue && command != null)
                {
                    command.CommandState = Products.Player.PlayerCommandState.Done;
                }

                // Every run of a found command reports an Executed event, whether or not more runs
                // remain. On the last run it follows the Done change above.
                if (command != null)
                {
                    _ = await DispatchAsync(new IwatchCommandExecutionEvent(command, IwatchCommandExecutionEvent.EventSubType.Executed)).ConfigureAwait(false);
                }
            }

            public void Dispose()
            {
                _EventsDispatcher = null;
                logger = null;
            }
        }


        /// <summary>
        /// Returns the trigger key, or null. An ArgumentException thrown while building or
        /// registering is logged and also gives null.
        /// </summary>
        public string Register(DateTime startDate, string recurrence, string eventType, string eventSubType, bool doLog = true)
        {
            try
            {
                var trigger = BuildTrigger(startDate, recurrence);
                var map = new Dictionary<string, object> { { EventType, eventType }, { EventSubType, eventSubType }, { DoLog, doLog } };
                // Quartz's Key.ToString joins group and name with a dot, the form UnRegister
                // parses back.
                return _Register(trigger, map) ? trigger.Key.ToString() : null;
            }
            catch (ArgumentException e)
            {
                logger.LogWarning(e, "Failed to register event");    
                return null;
            }
        }

        public string Register(IWatchCommand command)
        {
            // Commands are keyed by object, so a re-registered command is found by Id; its old job
            // and that job's triggers are deleted first, leaving one job per Id. The list is locked
            // because command jobs look commands up from scheduler worker threads.
            lock (_CommandsList)
            {
                var oldJob = GetCommandJobByCommandId(command.Id);

                if(oldJob != null)
                {
                    _Scheduler.DeleteJob(oldJob.Value.Value.Key);
                    _CommandsList.Remove(oldJob.Value.Key);
                }
                var trigger = BuildTrigger(command.StartDate, command.Recurrence);
                // Command jobs carry the Id instead of DoLog, so their runs are always logged.
                var map = new Dictionary<string, object> { { EventType, command.Type },  { EventSubType, command.SubType }, { GenericId, command.Id } };
                var job = CreateJob(map);
                // The lock stays held through scheduling, so a run that fires at once blocks in
                // GetCommandById until this entry exists.
                _CommandsList.Add(command, job);
                return _Register(trigger, job) ? trigger.Key.ToString() : null;
            }
        }

        /// <summary>
        /// Repeats every timeSpan without end. Unlike the recurrence overload, exceptions from
        /// building the trigger are not caught here.
        /// </summary>
        public string Register(DateTime startDate, TimeSpan timeSpan, string eventType, string eventSubType, bool doLog = true)
        {
            var trigger = BuildTrigger(startDate, timeSpan);
            var map = new Dictionary<string, object> { { EventType, eventType }, { EventSubType, eventSubType }, { DoLog, doLog } };
            return _Register(trigger, map) ? trigger.Key.ToString() : null;
        }

        public string Register(DateTime runDate, string eventType, string eventSubType, bool doLog = true)
        {
            var trigger = BuildTrigger(runDate);
            var map = new Dictionary<string, object> { { EventType, eventType }, { EventSubType, eventSubType }, { DoLog, doLog } };
            return _Register(trigger, map) ? trigger.Key.ToString() : null;
        }

        public void UnRegister(string key)
        {
            var idTrigger = RetriveTriggerKeyByStringKey(key);

            if (idTrigger != null) _Scheduler.UnscheduleJob(idTrigger);
        }

        /// <summary>
        /// The text before the first dot becomes the group and the next segment the name, so
        /// "DEFAULT.abc" gives name "abc" in group "DEFAULT". A key without a dot becomes a name in
        /// the empty group.
        /// </summary>
        private TriggerKey RetriveTriggerKeyByStringKey(string triggerKey)
        {
            string triggerName = triggerKey;
            string triggerGroup = "";
            if (triggerKey.Contains("."))
            {
                triggerGroup = triggerKey.Split('.')[0];
                triggerName = triggerKey.Split('.')[1];
            }            

            return new(triggerName, triggerGroup);
        }

        /// <summary>
        /// No identity is given, so the builder generates a key and each call yields a separate
        /// job.
        /// </summary>
        private IJobDetail CreateJob(IDictionary<string, object> dictionary)
        {
            var job = JobBuilder.Create<NoOpJob>().Build();

            foreach (var item in dictionary)
                job.JobDataMap[item.Key] = item.Value;

            return job;
        }

        private KeyValuePair<IWatchCommand, IJobDetail>? GetCommandJobByCommandId(long id)
        {
            var search = _CommandsList.Where(p => p.Key.Id == id);
            if (search.Count() > 0) return search.First();
            return null;
        }

        /// <summary>
        /// Locked because the listener calls this from scheduler worker threads while Register or
        /// RemoveCommandById may be changing the list.
        /// </summary>
        public IWatchCommand GetCommandById(long id)
        {
            lock (_CommandsList)
            {
                var search = _CommandsList.Where(p => p.Key.Id == id);
                if (search.Count() > 0) return search.First().Key;
                return null;
            }
        }

        private ITrigger BuildTrigger(DateTime startDate, string recurrence)
        {
            var builder = TriggerBuilder.Create();

            // A startDate that is not in the future keeps Quartz's default start of now, yet the
            // cron fields below still take their time of day from startDate.
            if (startDate > DateTime.Now) builder.StartAt(startDate);

            if (!string.IsNullOrEmpty(recurrence))
            {
                // Parses a rule such as "FREQ=WEEKLY;BYDAY=MO,WE;COUNT=4".
                var pattern = new RecurrencePattern(recurrence);

                // -1 is Quartz's "repeat indefinitely"; COUNT counts every run and Quartz's repeat
                // count the runs after the first, so COUNT=2 repeats once.
                var maxRepeatCount = pattern.Count > 0 ? pattern.Count.Value - 1 : -1;
                // Cron schedules read startDate's fields in UTC when its Kind is Utc, otherwise in
                // Quartz's default local zone.
                switch (pattern.Frequency)
                {
                    case FrequencyType.Secondly:
                        // FREQ=SECONDLY;INTERVAL=5;COUNT=3 gives a repeat count of 2, so it fires
                        // three times, five seconds apart.
                        builder.WithSimpleSchedule(x => x.WithIntervalInSeconds(pattern.Interval).WithRepeatCount(maxRepeatCount));
                        break;
                    case FrequencyType.Minutely:
                        // Cron fields are taken from startDate, so the schedule keeps its second;
                        // a start of 10:15:30 gives "30 * * ? * * *", firing at :30 of every
                        // minute. With an INTERVAL above 1, which cron fields cannot express,
                        // minutely, hourly and daily rules repeat every INTERVAL units from the
                        // start instead.
                        if (pattern.Interval > 1) builder.WithCalendarIntervalSchedule(x => x.WithIntervalInMinutes(pattern.Interval));
                        else builder.WithCronSchedule($"{startDate.Second} * * ? * * *", cron => { if (startDate.Kind == DateTimeKind.Utc) cron.InTimeZone(TimeZoneInfo.Utc); });
                        break;
                    case FrequencyType.Hourly:
                        // Without an INTERVAL, a start of 10:15:30 gives "30 15 * ? * * *", firing
                        // at minute 15, second 30 of every hour.
                        if (pattern.Interval > 1) builder.WithCalendarIntervalSchedule(x => x.WithIntervalInHours(pattern.Interval));
                        else builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} * ? * * *", cron => { if (startDate.Kind == DateTimeKind.Utc) cron.InTimeZone(TimeZoneInfo.Utc); });
                        break;
                    case FrequencyType.Daily:
                        // Preserving the hour keeps a multi-day interval at the same wall-clock
                        // time across daylight-saving changes.
                        if (pattern.Interval > 1) builder.WithCalendarIntervalSchedule(x => { x.WithIntervalInDays(pattern.Interval).PreserveHourOfDayAcrossDaylightSavings(true); if (startDate.Kind == DateTimeKind.Utc) x.InTimeZone(TimeZoneInfo.Utc); });
                        else builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} ? * * *", cron => { if (startDate.Kind == DateTimeKind.Utc) cron.InTimeZone(TimeZoneInfo.Utc); });
                        break;
                    case FrequencyType.Weekly:
                        // Quartz numbers weekdays 1 (Sunday) to 7, while DayOfWeek runs 0 (Sunday)
                        // to 6, hence the +1; BYDAY=MO,WE gives "2,4". With no BYDAY the rule
                        // fires once a week on startDate's weekday.
                        builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} ? * {(pattern.ByDay.Count > 0 ? string.Join(",", pattern.ByDay.Select(w => $"{((int)w.DayOfWeek + 1)}")) : $"{((int)startDate.DayOfWeek + 1)}")}", cron => { if (startDate.Kind == DateTimeKind.Utc) cron.InTimeZone(TimeZoneInfo.Utc); });
                        break;
                    case FrequencyType.Monthly:
                        // A start on the 14th at 08:00:00 gives "0 0 8 14 * ?".
                        builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} {startDate.Day} * ?", cron => { if (startDate.Kind == DateTimeKind.Utc) cron.InTimeZone(TimeZoneInfo.Utc); });
                        break;
                    case FrequencyType.Yearly:
                        // A start on 14 February at 09:30:00 gives "0 30 9 14 2 ?".
                        builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} {startDate.Day} {startDate.Month} ?", cron => { if (startDate.Kind == DateTimeKind.Utc) cron.InTimeZone(TimeZoneInfo.Utc); });
                        break;
                }

                // Until is null when the rule has no UNTIL, which leaves the trigger
                // open-ended.
                if (pattern.Until != null) builder.EndAt(pattern.Until.Value);
            }            
            else            
                builder.WithSimpleSchedule(x => x.WithMisfireHandlingInstructionFireNow());
            
            // With no rule, the trigger fires once, at startDate or now, and a misfired run fires
            // as soon as Quartz notices it.
            return builder.Build();
        }
        /// <summary>
        /// SpecifyKind relabels without converting, so 12:00 marked Utc is read as 12:00 local
        /// time.
        /// </summary>
        private ITrigger BuildTrigger(DateTime startDate, TimeSpan timeSpan)
        {
            var builder = TriggerBuilder.Create();
            builder.StartAt(DateTime.SpecifyKind(startDate, DateTimeKind.Local));
            builder.WithSimpleSchedule(x => x.WithInterval(timeSpan).RepeatForever());
            return builder.Build();
        }
        /// <summary>
        /// With no schedule given, Quartz fires the trigger once at the relabelled local time.
        /// </summary>
        private ITrigger BuildTrigger(DateTime runDate)
        {
            var builder = TriggerBuilder.Create();
            builder.StartAt(DateTime.SpecifyKind(runDate, DateTimeKind.Local));
            return builder.Build();
        }

        /// <summary>
        /// The matches are copied with ToList first, because a Dictionary cannot be changed while
        /// it is being enumerated.
        /// </summary>
        public void RemoveCommandById(long id)
        {
            lock (_CommandsList)
            {
                foreach (var kvp in _CommandsList.Where(p => p.Key.Id == id).ToList())
                {
                    _Scheduler.DeleteJob(kvp.Value.Key);
                    _CommandsList.Remove(kvp.Key);
                }
            }
        }

        private bool _Register(ITrigger trigger, IDictionary<string, object> dictionary)
        {
            var job = CreateJob(dictionary);
            return _Register(trigger, job);
        }
        /// <summary>
        /// Waits for Quartz to store the job, so a trigger it refuses, such as one that would never
        /// fire, returns false and Register returns no key.
        /// </summary>
        private bool _Register(ITrigger trigger, IJobDetail job)
        {
            // Logs the first fire time before the job is stored; the returned value is not needed
            // here.
            _LogNextRun(trigger, logger, job.JobDataMap);
            try
            {
                // Blocking on the task lets any SchedulerException reach the catch below before
                // Register returns.
                _Scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                return true;
            }
            catch (SchedulerException e)
            {
                logger.LogWarning(e, "Failed to register event");
                return false;
            }
        }

        /// <summary>
        /// Returns null without logging when DoLog is present and false. Otherwise it returns the
        /// next fire time after now, or null when none remains, and logs a time it finds.
        /// </summary>
        protected static DateTimeOffset? _LogNextRun(ITrigger trigger, ILogger _Logger, IDictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey(DoLog) && !((bool)dictionary[DoLog])) return null;

            var next = trigger.GetFireTimeAfter(DateTimeOffset.Now);

            if (next.HasValue)
                _Logger.LogDebug("{EventType}.{EventSubType} has been scheduled, next run at {Next}", dictionary[EventType], dictionary[EventSubType], next.Value.ToLocalTime());

            return next;
        }

        /// <summary>
        /// Disposes the listener first, then shuts the scheduler down; nulling both fields makes a
        /// second call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_EventsListener != null)
            {
                _EventsListener.Dispose();
                _EventsListener = null;
            }

            if (_Scheduler != null)
            {
                _Scheduler.Shutdown();
                _Scheduler = null;
            }
        }
    }
}
