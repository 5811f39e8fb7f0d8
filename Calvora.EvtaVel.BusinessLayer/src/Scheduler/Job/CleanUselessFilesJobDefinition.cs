/*
 * Definition without job values that schedules CleanUselessFilesJob.
 */
namespace Calvora.EvtaVel.BusinessLayer.Scheduler.Job
{
    public class CleanUselessFilesJobDefinition : BaseJobDefinition<CleanUselessFilesJob>
    {
    }
}
