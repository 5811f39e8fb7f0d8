using System.Collections.Generic;
using System.Threading.Tasks;
using Calvora.Common.Logging;
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.BusinessLayer.Logs
{
    public class DefaultLogger : LoggerWithQueue
    {
        private readonly LogsServices logsServices;

        public DefaultLogger(ILogger logger, LogsServices logsServices) : base(logger)
        {
            this.logsServices = logsServices;
        }

        /// <summary>
        /// Each log's details are serialized before the batch goes to the log service, so saving
        /// always sees the serialized form.
        /// </summary>
        protected override async Task SendLogs(IEnumerable<Log> logs)
        {
            foreach (var item in logs)
            {
                item.SerializeDetails();
            }
            
            await logsServices.SaveLogs(logs).ConfigureAwait(false);
        }

        /// <summary>
        /// The server has no session of its own: logs without one are saved without a session.
        /// </summary>
        protected override ApplicationSession GetDefaultSession() => null;
    }
}
