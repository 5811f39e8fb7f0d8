/*
 * Carries a read-only authorization outcome and a separate stop-processing flag, both fixed at
 * construction.
 */
namespace Calvora.EvtaVel.BusinessLayer.Identities
{
    public class AuthorizationResult
    {
        /// <summary>
        /// Omitting stopProcessing leaves it false.
        /// </summary>
        public AuthorizationResult(bool result, bool stopProcessing = false) 
        {
            Result = result;
            StopProcessing = stopProcessing;
        }

        public bool StopProcessing { get; }
        public bool Result { get; }

    }
}
