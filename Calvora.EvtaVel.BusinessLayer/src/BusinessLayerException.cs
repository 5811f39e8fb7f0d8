/*
 * Defines an exception for business-layer errors that carries a CanRetry flag along with the
 * message and an optional inner exception.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer
{
    public class BusinessLayerException: Exception
    {
      /// <summary>
      /// This is true only when true is passed explicitly, because calls that leave out the flag
      /// bind to the constructors without it, which leave CanRetry false.
      /// </summary>
      public bool CanRetry { get; }
      public BusinessLayerException(string message) : base(message) { }
      public BusinessLayerException(string message, Exception innerException):base(message, innerException) { }
      public BusinessLayerException(string message, bool canRetry = true) : base(message) {
        CanRetry = canRetry;
      }
      public BusinessLayerException(string message, Exception innerException, bool canRetry = true) : base(message, innerException) {
        CanRetry = canRetry;
      }   
    }
}
