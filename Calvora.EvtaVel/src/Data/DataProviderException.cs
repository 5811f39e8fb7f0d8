using System;

namespace Calvora.EvtaVel.Data
{
    // Important: Use this exception only on data providers processes.
    // Then, in the calling service, dont forget to check the CanBeLogged property for loggin.
    // Also consider that the exception can be handled on the data providers process, depending
    // if there is an InnerException
    public class DataProviderException : Exception
    {
        /// <summary>
        /// Defaults to true. Only the constructors taking canBeLogged can turn logging off.
        /// </summary>
        public bool CanBeLogged { get; set; } = true;

        public DataProviderException() { }

        public DataProviderException(string message) : base(message) { }

        public DataProviderException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Use with canBeLogged false for failures the caller should not log.
        /// </summary>
        public DataProviderException(string message, bool canBeLogged) : base(message)
        {
            this.CanBeLogged = canBeLogged;
        }

        public DataProviderException(string message, Exception innerException, bool canBeLogged) : base(message, innerException)
        {
            this.CanBeLogged = canBeLogged;
        }
    }
}
