using System;

namespace Calvora.EvtaVel.Iwatch
{
    public static class EnumIntExtensions
    {
        /// <summary>
        /// The member's underlying number, the value a cast to an integer gives.
        /// </summary>
        public static int ToIntRepresentation(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }
}
