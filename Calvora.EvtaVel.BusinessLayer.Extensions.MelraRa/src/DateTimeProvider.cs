/*
 * A replaceable static clock; GetStartAndEnd reads Now to place its schedule window.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.MelraRa
{
    public static class DateTimeProvider
    {
        public static Func<DateTime> Now = () => DateTime.Now;
    }
}
