/*
 * A job definition supplies a job Type and named values. Register schedules it by a recurrence
 * string or a TimeSpan, optionally from a start date, and returns a key that UnRegister accepts.
 */
using System;
using System.Collections.Generic;

namespace Calvora.Common.Scheduler
{
    public interface IJobDefinition
    {
        IDictionary<string, object> JobValues { get; }
        Type JobType { get; }
    }

    public interface IScheduler : IDisposable
    {
        string Register(IJobDefinition job, string recurrence);
        string Register(IJobDefinition job, TimeSpan timeSpan);

        string Register(IJobDefinition job, DateTime startDate, string recurrence);
        string Register(IJobDefinition job, DateTime startDate, TimeSpan timeSpan);

        void UnRegister(string key);
    }
}
