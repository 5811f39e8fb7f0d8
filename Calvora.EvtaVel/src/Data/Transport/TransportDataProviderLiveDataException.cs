/*
 * Data provider exception for transport live-data failures, offering empty, message-only and
 * message-with-inner-exception constructors that pass straight to the base exception.
 */
using Calvora.Common;
using Calvora.EvtaVel.Data;
using Calvora.EvtaVel.Data.Transport;
using System;

namespace Calvora.EvtaVel.Data.Transport
{
   public class TransportDataProviderLiveDataException : DataProviderException
   {
      public TransportDataProviderLiveDataException()
      {
      }

      public TransportDataProviderLiveDataException(string message)
         : base(message)
      {
      }

      public TransportDataProviderLiveDataException(string message, Exception innerException)
         : base(message, innerException)
      {
      }
   }
}
