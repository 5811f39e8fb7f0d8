/*
 * Exception type whose only member is a constructor that forwards a message and an optional inner
 * exception to the base class.
 */
using System;

namespace Calvora.Common.DataHandler
{
    public class EntitiesCrawlerException : Exception
    {
        /// <summary>
        /// The inner exception defaults to null, so a message alone is enough.
        /// </summary>
        public EntitiesCrawlerException(string message, Exception? innerException = null) 
            : base(message, innerException)
        {
        }
    }
}
