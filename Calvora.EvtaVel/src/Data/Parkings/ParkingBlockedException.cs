using System;

namespace Calvora.EvtaVel.Data.Parkings
{
    /// <summary>
    /// Exception raised when parking is blocked from receiving updates
    /// </summary>
    /// <seealso cref="Exception" />
    public class ParkingBlockedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingBlockedException"/> class.
        /// </summary>
        public ParkingBlockedException()
            : base("the parking is blocked from receiving updates")
        {
        }
    }
}
