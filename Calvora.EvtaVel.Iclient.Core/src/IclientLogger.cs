/*
 * Queues log entries through the base logger and sends each batch over the internal pipe to the
 * process on the other end. Every batch carries a default session that describes this client: one
 * Guid fixed for the logger's lifetime, the player id from IclientCore, and the player definition
 * type as the source entity.
 */
using Calvora.Common.Logging;
using Calvora.EvtaVel.Products.Player;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Calvora.EvtaVel.Iclient.Core
{
    class IclientLogger : LoggerWithQueue
    {
        private readonly Guid applicationSessionGuid = Guid.NewGuid();
        private readonly InternalCommunicationClient internalCommunicationClient;

        public IclientLogger(ILogger logger, InternalCommunicationClient internalCommunicationClient) : base(logger)
        {
            this.internalCommunicationClient = internalCommunicationClient;
        }

        protected override ApplicationSession GetDefaultSession()
        {
            // SourceStartDate is read on each call, so it marks when the session object is built,
            // not when the logger was created.
            return new ApplicationSession()
            {
                Guid = applicationSessionGuid,
                OwnerType = OwnerType.IClient,
                SourceStartDate = DateTimeOffset.Now,
                SourceEntityId = IclientCore.PlayerId,
                SourceEntityType = new Calvora.Common.Logging.EntityType()
                {
                    ClassName = typeof(PlayerDefinition).FullName
                }
            };
        }

        protected override async Task SendLogs(IEnumerable<Calvora.Common.Logging.Log> logs)
        {
            // An empty batch sends nothing.
            if (logs.Any())
            {
                using var cancellationTokenSource = new CancellationTokenSource();
                // A write that has not finished after 15 seconds is cancelled through this token.
                cancellationTokenSource.CancelAfter(15000);
                await internalCommunicationClient.SendAsync(new SendLogsInternalCommunicationMessage(logs), cancellationTokenSource.Token).ConfigureAwait(false);
            }
        }
    }
}
