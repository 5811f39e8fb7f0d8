/*
 * Adapts one ILogger to ILoggerFactory: every category name gets that same logger, and AddProvider
 * and Dispose do nothing.
 */
using Microsoft.Extensions.Logging;

namespace Calvora.EvtaVel.Iclient.Extensions.RealEstate
{
    public class LoggerFactory(ILogger logger) : ILoggerFactory
    {
        private ILogger _logger = logger;

        public void AddProvider(ILoggerProvider provider)
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return _logger;
        }

        public void Dispose()
        {
        }
    }
}
