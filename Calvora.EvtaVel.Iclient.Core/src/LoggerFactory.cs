/*
 * Adapts one ILogger to the ILoggerFactory interface, so category names have no effect on where
 * output goes.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;

namespace Calvora.EvtaVel.Iclient.Core
{
    /// <summary>
    ///  Returns the given logger for every category. Providers are ignored.
    /// </summary>
    public class LoggerFactory : ILoggerFactory
    {
        private ILogger _logger;

        public LoggerFactory(ILogger logger)
        {
            _logger = logger;
        }

        public void AddProvider(ILoggerProvider provider)
        {
            return;
        }

        public ILogger CreateLogger(string categoryName)
        {
            return _logger;
        }

        /// <summary>
        /// Disposing the factory leaves the wrapped logger undisposed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
