/*
 * Links a job definition to job class T: the scheduler instantiates JobType, copies JobValues into
 * the job's data map and uses the type name as its description.
 */
using Calvora.Common.Scheduler;
using System;
using System.Collections.Generic;

namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job
{
    public abstract class BaseJobDefinition<T> : IJobDefinition
    {
        public IDictionary<string, object> JobValues { get; protected set; }
        public Type JobType => typeof(T);
        public override string ToString() => JobType.Name;
    }
}
