/*
 * Wraps a Quartz scheduler behind the common scheduler interface: each Register overload turns a
 * start date plus an RRULE string or a TimeSpan into a Quartz trigger, builds a job detail from an
 * IJobDefinition and schedules both. The returned trigger key string is what UnRegister later
 * parses to remove that trigger. When a logger is supplied, a nested job listener reuses the
 * static _LogNextRun after each execution, so the next fire time is logged both when a job is
 * scheduled and after every run. The DoLog entry in a job's data can switch this logging off.
 */
using Ical.Net.DataTypes;
using Calvora.Common;
using Calvora.Common.Scheduler;
using Microsoft.Extensions.Logging;
using Quartz;
using Quartz.Impl.Matchers;
using Quartz.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler
{
    public class EvvavioScheduler : Calvora.Common.Scheduler.IScheduler, IDisposable
    {
        /// <summary>
        /// JobDataMap key; when present its value must be a bool, and false suppresses the next-run
        /// log messages.
        /// </summary>
        public const string DoLog = nameof(DoLog);
        /// <summary>
        /// JobDataMap key under which _CreateJob stores the definition's ToString, which the log
        /// message reads back.
        /// </summary>
        public const string JobDescription = "Description";

        private Quartz.IScheduler scheduler;
        private ILogger logger;
        private JobLoggerListener jobListener;

        public EvvavioScheduler(Quartz.IScheduler scheduler, ILogger logger = null)
        {
            this.scheduler = scheduler;
            this.logger = logger;
            if (logger != null)
                jobListener = new JobLoggerListener(logger);
            // Start runs on a task the constructor does not wait for, so the listener is attached
            // only once Start completes.
            Task.Run(async () =>
            {
                await RunAsync().ConfigureAwait(false);
            });
        }

        private async Task RunAsync()
        {
            await scheduler.Start().ConfigureAwait(false);
            if (jobListener != null)
            {
                scheduler.ListenerManager.AddJobListener(jobListener, GroupMatcher<JobKey>.AnyGroup());
            }
        }

        /// <summary>
        /// Returns the trigger key as "group.name". An ArgumentException raised while building or
        /// scheduling is logged as a warning and gives null; an unsupported job type still throws
        /// InvalidOperationException.
        /// </summary>
        public string Register(IJobDefinition job, DateTime startDate, string recurrence)
        {
            try
            {
                var trigger = BuildTrigger(startDate, recurrence);
                _Register(job, trigger);
                return trigger.Key.ToString();
            }
            catch (ArgumentException ex)
            {
                logger?.LogWarning(ex, $"Failed to register event: {ex.Message}");
            }
            return null;
        }

        /// <summary>
        /// Unlike the recurrence overload, every exception propagates to the caller.
        /// </summary>
        public string Register(IJobDefinition job, DateTime startDate, TimeSpan timeSpan)
        {
            var trigger = BuildTrigger(startDate, timeSpan);
            _Register(job, trigger);
            return trigger.Key.ToString();
        }

        public string Register(IJobDefinition job, string recurrence)
        {
            // With DateTime.Now as the start, BuildTrigger sets no StartAt, but cron fields still
            // come from this moment: called at 09:15:42 with FREQ=DAILY it gives "42 15 9 ? * *
            // *".
            return Register(job, DateTime.Now, recurrence);
        }

        public string Register(IJobDefinition job, TimeSpan timeSpan)
        {
            return Register(job, DateTime.Now, timeSpan);
        }

        public void UnRegister(string key)
        {
            if (string.IsNullOrEmpty(key)) return;
            var triggerKey = RetriveTriggerKeyByStringKey(key);
            if (triggerKey != null)
            {
                scheduler.UnscheduleJob(triggerKey);
            }
        }

        /// <summary>
        /// Splits "group.name" on the dot, so "DEFAULT.abc" gives group DEFAULT and name abc; a key
        /// without a dot becomes a name in the empty group.
        /// </summary>
        private TriggerKey RetriveTriggerKeyByStringKey(string triggerKey)
        {
            var name = triggerKey;
            var group = "";
            if (triggerKey.Contains("."))
            {
                group = triggerKey.Split('.')[0];
                name = triggerKey.Split('.')[1];
            }
            return new TriggerKey(name, group);
        }

        private void _Register(IJobDefinition job, ITrigger trigger)
        {
            // GetInterfaces includes inherited interfaces, so subclasses of a class implementing
            // IJob pass this check.
            if (job.JobType.GetInterfaces().Contains(typeof(IJob)))
            {
                var jobDetail = _CreateJob(job);
                _Register(trigger, jobDetail);
            }
            else
            {
                throw new InvalidOperationException("Job not supported");
            }
        }

        private void _Register(ITrigger trigger, IJobDetail job)
        {
            // Logs before scheduling; ScheduleJob is then waited on synchronously.
            _LogNextRun(trigger, logger, job, job.JobDataMap);
            scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
        }

        private IJobDetail _CreateJob(IJobDefinition jobDefinition)
        {
            var job = JobBuilder.Create(jobDefinition.JobType).Build();

            if (jobDefinition.JobValues != null)
            {
                foreach (var item in jobDefinition.JobValues)
                {
                    job.JobDataMap[item.Key] = item.Value;
                }
            }

            // Added after the copied JobValues, under the JobDescription key.
            job.JobDataMap.Add(JobDescription, jobDefinition.ToString());
            return job;
        }

        /// <summary>
        /// Returns the trigger's next fire time after now, or null when DoLog is false. Scheduling
        /// passes the job's own JobDataMap; the listener passes the merged map, so DoLog may sit on
        /// the job or the trigger.
        /// </summary>
        protected static DateTimeOffset? _LogNextRun(ITrigger trigger, ILogger logger, IJobDetail job, IDictionary<string, object> dictionary)
        {
            if (dictionary.ContainsKey(DoLog) && !(bool)dictionary[DoLog])
            {
                return null;
            }
            var next = trigger.GetFireTimeAfter(DateTimeOffset.Now);
            if (next != null && logger != null)
                logger.LogDebug($"{job.JobDataMap.GetString(EvvavioScheduler.JobDescription)} has been scheduled, next run at {next.Value.ToLocalTime()}");
            return next;
        }

        private ITrigger BuildTrigger(DateTime startDate, TimeSpan timeSpan)
        {
            // Fires at startDate, read as local time, and then every timeSpan with no end.
            return TriggerBuilder
                .Create()
                .StartAt(DateTime.SpecifyKind(startDate, DateTimeKind.Local))
                .WithSimpleSchedule(x => x.WithInterval(timeSpan).RepeatForever())
                .Build();
        }

        /// <summary>
        /// Parses recurrence as an iCalendar RRULE via Ical.Net. A past or present startDate is not
        /// applied, leaving Quartz's default start at build time.
        /// </summary>
        private ITrigger BuildTrigger(DateTime startDate, string recurrence)
        {
            var builder = TriggerBuilder.Create();
            if (startDate > DateTime.Now)
            {
                builder.StartAt(DateTime.SpecifyKind(startDate, DateTimeKind.Local));
            }
            if (!string.IsNullOrEmpty(recurrence))
            {
                var pattern = new RecurrencePattern(recurrence);
                // Quartz treats -1 as repeating indefinitely; its repeat count excludes the first
                // firing, so COUNT=3 gives the first run plus 3 repeats.
                var count = pattern.Count > 0 ? pattern.Count.Value : -1;
                switch (pattern.Frequency)
                {
                    case Ical.Net.FrequencyType.Secondly:
                        // FREQ=SECONDLY;INTERVAL=10 fires every 10 seconds.
                        builder.WithSimpleSchedule(x => x
                            .WithIntervalInSeconds(pattern.Interval)
                            .WithRepeatCount(count)
                        );
                        break;
                    case Ical.Net.FrequencyType.Minutely:
                        // Minutely to Yearly ignore Count and fire on startDate's own fields. For
                        // example, a start of 14:05:30 with Daily gives "30 5 14 ? * * *". With an
                        // Interval above 1, which cron fields cannot express, minutely, hourly and
                        // daily rules repeat every Interval units from the start instead.
                        if (pattern.Interval > 1) builder.WithCalendarIntervalSchedule(x => x.WithIntervalInMinutes(pattern.Interval));
                        else builder.WithCronSchedule($"{startDate.Second} * * ? * * *");
                        break;
                    case Ical.Net.FrequencyType.Hourly:
                        if (pattern.Interval > 1) builder.WithCalendarIntervalSchedule(x => x.WithIntervalInHours(pattern.Interval));
                        else builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} * ? * * *");
                        break;
                    case Ical.Net.FrequencyType.Daily:
                        if (pattern.Interval > 1) builder.WithCalendarIntervalSchedule(x => x.WithIntervalInDays(pattern.Interval).PreserveHourOfDayAcrossDaylightSavings(true));
                        else builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} ? * * *");
                        break;
                    case Ical.Net.FrequencyType.Weekly:
                        // Quartz numbers days 1 (Sunday) to 7, while DayOfWeek runs 0 to 6, hence
                        // the +1; Monday 1 becomes 2. With no ByDay entries it fires on startDate's
                        // weekday.
                        builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} ? * {(pattern.ByDay.Count > 0 ? string.Join(",", pattern.ByDay.Select(w => ((int)w.DayOfWeek + 1).ToString())) : ((int)startDate.DayOfWeek + 1).ToString())}");
                        break;
                    case Ical.Net.FrequencyType.Monthly:
                        // Six cron fields with the day of month from startDate; a start on the
                        // 31st fires only in months that have a 31st.
                        builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} {startDate.Day} * ?");
                        break;
                    case Ical.Net.FrequencyType.Yearly:
                        // Fires once a year at startDate's month, day and time.
                        builder.WithCronSchedule($"{startDate.Second} {startDate.Minute} {startDate.Hour} {startDate.Day} {startDate.Month} ?");
                        break;
                    default:
                        break;
                }
                // Null means the pattern has no UNTIL.
                if (pattern.Until != null)
                {
                    // UNTIL is applied as a UTC end time after which the trigger stops.
                    builder.EndAt(pattern.Until.AsUtc);
                }
            }
            else
            {
                // No recurrence gives a single firing, run at once if it is missed.
                builder.WithSimpleSchedule(x => x.WithMisfireHandlingInstructionFireNow());
            }
            return builder.Build();
        }

        public void Dispose()
        {
            // Clears the listener's logger first, so any later listener callback still computes
            // the next fire time but logs nothing.
            jobListener?.Dispose();
            scheduler.Shutdown();
        }

        /// <summary>
        /// Ignores vetoes and pre-execution calls; after each execution it logs the trigger's next
        /// fire time through _LogNextRun.
        /// </summary>
        private sealed class JobLoggerListener : IJobListener, IDisposable
        {
            private ILogger _Logger;

            public JobLoggerListener(ILogger logger)
            {
                _Logger = logger;
            }

            /// <summary>
            /// Quartz identifies listeners by this fixed name.
            /// </summary>
            public string Name => "JobLoggerListener";

            public Task JobExecutionVetoed(IJobExecutionContext context, System.Threading.CancellationToken cancellationToken = default)
            {
                return Task.CompletedTask;
            }

            public Task JobToBeExecuted(IJobExecutionContext context, System.Threading.CancellationToken cancellationToken = default)
            {
                return Task.CompletedTask;
            }

            public Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, System.Threading.CancellationToken cancellationToken = default)
            {
                _LogNextRun(context.Trigger, _Logger, context.JobDetail, context.MergedJobDataMap);
                return Task.CompletedTask;
            }

            public void Dispose()
            {
                _Logger = null;
            }
        }

    }
}
