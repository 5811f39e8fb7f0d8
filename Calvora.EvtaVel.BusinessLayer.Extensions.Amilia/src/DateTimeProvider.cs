/*
 * Assignable clock delegate that GetStartAndEnd reads instead of the system time.
 */
using System;

namespace Calvora.EvtaVel.BusinessLayer.Extensions.Amilia
{
    public static class DateTimeProvider
    {
        public static Func<DateTimeOffset> Now = () => DateTimeOffset.Now;
    }
}
