/*
 * Exception for repository failures that carries a MustRetry flag, false unless the caller passes
 * true, set by either constructor with or without an inner exception.
 */
using System;

namespace Calvora.Common.DataHandler
{
    public class RepositoryException : Exception
    {
        public bool MustRetry { get;  }
        public RepositoryException(string message, bool mustRetry = false) : base(message)
        {
            MustRetry = mustRetry;
        }


        public RepositoryException(string message, Exception exception, bool mustRetry = false) : base(message, exception)
        {
            MustRetry = mustRetry;
        }
    }
}
