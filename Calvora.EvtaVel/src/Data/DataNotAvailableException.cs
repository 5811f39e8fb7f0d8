/*
 * Exception subclass with the usual three constructors (none, message, message plus inner
 * exception) and no members of its own.
 */
using System;

namespace Calvora.EvtaVel.Data
{
    public class DataNotAvailableException : Exception
    {
        public DataNotAvailableException()
        {
        }

        public DataNotAvailableException(string message) : base(message)
        {
        }

        public DataNotAvailableException(string message, Exception e) : base(message, e)
        {
        }
    }
}
