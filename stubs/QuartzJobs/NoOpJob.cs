// Stand-in for Quartz.Job.NoOpJob from the Quartz.Jobs package: a job that does nothing when run,
// for schedules whose work is done by job listeners.
using System.Threading.Tasks;

namespace Quartz.Job
{
    public class NoOpJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            return Task.CompletedTask;
        }
    }
}
